/*
 * Forwards calls from C# to an Android authentication plugin object through Unity's Java bridge.
 * All methods share the static Plugin field. Only Initialize or InitializeForDebug create Plugin,
 * so one of them must run before any other method; otherwise Plugin is null and the call throws
 * NullReferenceException. The string getters read values through static Java methods. The other
 * methods call instance methods by name and pass their arguments through unchanged. None of these
 * methods returns a result from the plugin except the getters.
 */
using UnityEngine;

namespace com.garnorex.auth
{
	public class GarnorexAuthBinding_Android
	{
		//Android用Pluginオブジェクト
		private static AndroidJavaObject Plugin = null;

		/// <summary>
		/// GarnorexIDの取得を行います、認証前やセッションがALIVEしていない場合は
		/// NULLが戻ってきますので、アプリ課金等の認証に依存する仕様がある場合は
		/// AuthenticationStateを確認して下さい。
		/// </summary>
		/// <returns>The garnorex ID.</returns>
		public static string GetGarnorexId() {
			// CallStatic calls a static Java method on the plugin object's class, so the instance
			// only supplies that class, but it still has to exist.
			return Plugin.CallStatic<string>("getGarnorexID");

		}

		/// <summary>
		/// GarnorexTokenの取得を行います、認証前やセッションがALIVEしていない場合は
		/// NULLが戻ってきますので、アプリ課金等の認証に依存する仕様がある場合は
		/// AuthenticationStateを確認して下さい。
		/// </summary>
		/// <returns>The garnorex token.</returns>
		public static string GetGarnorexToken() {
			return Plugin.CallStatic<string>("getGarnorexToken");
		}
		
		/// <summary>
		/// 認証状態の取得を行います。
		/// iOSの場合は文字列、AndroidはStringでは取得出来ない場合があります。
		/// </summary>
		/// <returns>The authentication state.</returns>
		public static string GetAuthenticationState() {
			return Plugin.CallStatic<string>("getAuthenticationState");
		}

		/// <summary>
		/// 認証に利用した方法を返却する。
		/// iOSの場合は文字列、Androidの場合はStringでは取得出来ません。
		/// </summary>
		/// <returns>The authentication type.</returns>
		public static string GetAuthenticationType() {
			return Plugin.CallStatic<string>("getAuthenticationType");
		}
		
		
		/// <summary>
		/// 認証SDKのライブラリの初期化を行います。
		/// </summary>
		public static void Initialize(string langCode, string objName, string url, string resoucePath)
		{
			// The current Unity activity is looked up here because the plugin's initialize call
			// takes it as its first argument.
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
			
			
			// Only the first initialization creates the plugin object. Later calls to either
			// initializer reuse that instance and run its setup calls again.
			if(Plugin == null) {
				Plugin = new AndroidJavaObject("com.garnorex.GarnorexAuthPlugin.GarnorexAuthForUnity");
			}

			//ライブラリの初期化
			Plugin.Call("initialize", currentActivity, langCode, url, resoucePath);
			// Here initialize runs first and the cross-platform, callback-target and error-dialog
			// settings follow it, the reverse of the debug variant's order.
			Plugin.Call("enableCrossPlatform");
			// objName is handed to the plugin as the name of the callback target object.
			Plugin.Call("setCallbackTargetObjectName", objName);
			Plugin.Call("enableGarnorexAuthErrorDialog");
		}
		
		//アプリ単体デバック用
		public static void InitializeForDebug(string langCode, string objName, string url, string resoucePath)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
			
			
			if(Plugin == null) {
				Plugin = new AndroidJavaObject("com.garnorex.GarnorexAuthPlugin.GarnorexAuthForUnity");
			}

			// The debug variant turns on debug output and the test server before anything else, so
			// both are already set when initialize runs at the end.
			Plugin.Call("enableDebugOutput");
			Plugin.Call("setTestServer");
			Plugin.Call("enableCrossPlatform");

			Plugin.Call("setCallbackTargetObjectName", objName);
			Plugin.Call("enableGarnorexAuthErrorDialog");
			// initialize comes last here, after every setting has been applied.
			Plugin.Call("initialize", currentActivity, langCode, url, resoucePath);
		}

		/// <summary>
		/// メンテナンス中のバイパスレスポンスをスルーする。（サーバ側でのバイパスレスポンス生成確認テスト用）
		/// </summary>
		public static void EnableIgnoreMaintecheck()
		{
			// Like the other forwarders below, this needs Plugin to have been created by an
			// initializer.
			Plugin.Call("enableIgnoreMaintecheck");
		}
		
		
		/// <summary>
		/// A26の正常な公式サイトURLへ変更する為のもの
		/// </summary>
		public static void SetOfficialSiteUrl(string offcialSiteUrl)
		{
			Plugin.Call("setOfficialSiteUrl", offcialSiteUrl);
		}
		
		
		/// <summary>
		/// A26の正常なお問い合わせサイトURLへ変更する為のもの
		/// </summary>
		public static void SetContactSiteUrl(string contactSiteUrl)
		{
			Plugin.Call("setContactSiteUrl",contactSiteUrl);
		}


		/// <summary>
		/// ログイン処理を行います。
		/// ログインが必要かどうかは内部で判断をするため
		/// 直近でログインしている場合はセッション情報を利用しそれ以外の場合は
		/// ログイン画面を表示を行います。
		/// </summary>
		public static void Login()
		{
			// The call returns nothing to C#, so any login outcome is not visible from this
			// method.
			Plugin.Call("login");
		}

		/// <summary>
		/// facebookのaccessTokenとappIDを使ってログインを行います。
		/// 存在しない場合に取り込むことはできません。
		/// </summary>
		public static void LoginWithFacebook(string accessToken, string appId)
		{
			// The token and app id are passed to the plugin as given, with no checks on the C#
			// side.
			Plugin.Call("loginWithFacebook", accessToken, appId);
		}

		//認証補助メニューでのfacebook_logout処理中にFACEBOOK_ACCOUNT_ERRORが発生した場合に呼び出す
		public static void LogoutByFacebookAccountError()
		{
			Plugin.Call("logoutByFacebookAccountError");
		}

		//facebookログアウト用
		public static void LogoutWithFacebook()
		{
			Plugin.Call("logoutWithFacebook");
		}
		
		/// <summary>
		/// 認証補助メニュを表示する
		/// </summary>
		public static void ShowMenu()
		{
			Plugin.Call("showMenu");
		}

		/// <summary>
		/// 認証補助画面を表示中にアプリのHomeボタン等でバックグラウンドに落とした場合、
		/// 認証補助画面のアクティビティ・インスタンスを強制的に取り出す必要があります。
		/// アプリのユニティー画面復帰時など、画面表示状態が認証補助画面からアプリに
		/// 切り替わるタイミングで呼び出して下さい。
		/// </summary>
		public static void CheckToken()
		{
			Plugin.Call("checkToken");
		}
		
		/// <summary>
		/// 認証補助画面を表示中にアプリのHomeボタン等でバックグラウンドに落とした場合、
		/// 認証補助画面のアクティビティ・インスタンスを強制的に取り出す必要があります。
		/// アプリのユニティー画面復帰時など、画面表示状態が認証補助画面からアプリに
		/// 切り替わるタイミングで呼び出して下さい。
		/// </summary>
		public static void RefreshToken()
		{
			Plugin.Call("refreshToken");
		}
		
		/// <summary>
		/// DisplayActivityが思わぬタイミングで切り替わる場合、プラグインプロセスのPIDが変わり
		/// 正しく処理が出来ない場合がある為、Activityを強制的に切り替える必要があります。
		/// ※ DisplayActivityのトリガを特定できる場合は利用しないで下さい。
		/// </summary>
		public static void ReSetActivity(AndroidJavaObject activity)
		{
			// The supplied Java activity object is passed straight to the plugin in place of the
			// one captured at initialization.
			Plugin.Call("reSetActivity",activity);
		}

		/// <summary>
		/// 認証SDKのアクティビティを閉じる。<br/>
		/// 強制的に認証補助アクティビティを消す為、インストールやパスワード入力など認証に必要不可欠なアクティビティを
		/// 消すと認証処理が失敗して処理が戻ってこない可能性がある。
		/// </summary>
		public static void ForceCloseMenu()
		{
			// Forwards directly and, like the other forwarders, gives no indication of whether the
			// close succeeded.
			Plugin.Call("forceCloseMenu");
		}
	}
}
