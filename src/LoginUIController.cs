/*
 * Runs the login screen. A start-button click launches two coroutines side by side: PingConnect
 * checks that the configured server answers, and loginBtnClick waits for PingConnect's flag, sends
 * the credentials, waits for resources and then switches scenes. Market builds take credentials
 * from the input boxes, while other builds go through an Android auth binding whose success
 * handler sends the same account fields plus a token. Update works as a one-shot timer: a
 * non-negative _loginTime makes it call Login once that time runs out, and both the restart path
 * in Start and the click path use this. PlayerPrefs keep the typed values, a restart flag and a
 * bundle version key between runs.
 */
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using OBDATEC.Protocol;

public class LoginUIController : MonoBehaviour
{
    public UIInput InputID;                         // ユーザーネーム入力ボックス
    public UIInput InputPassword;                   // パスワード入力ボックス
    public UISprite Background;                     // 背景
    public UISprite Logo;                           // Logo
    public GameObject StartButton;                  // ログインボタン
    public GameObject IsforceCheckToggle;           // の強制チェックトグルマーク
    public Animator Animator;                       // アニメーター

    public bool IsCleanCache;                       // クリアキャッシュを開きんどうか

    private Transform _inputBox;                    // 入力ボックス
    /// <summary>
    /// A negative value means no login is pending. Update counts a non-negative value down and
    /// calls Login once, when it drops below zero.
    /// </summary>
    private float _loginTime = -1f;                 // ログインする時間
    /// <summary>
    /// PlayerPrefs key whose stored text bundleVersionCheck compares with the current
    /// "VersionID.FixVersionID" string.
    /// </summary>
    private string _bundleVersionKey = "BundleVersionKey";
    /// <summary>
    /// Set by OnLoginBtnClick and cleared by loginBtnClick after the ping, so clicks in between
    /// return at once.
    /// </summary>
    private bool _isloginClick = false;

    private bool _isforceCheckAssetBundle = false;  // 強制チェックバンドルのバージョン

    public float BtnClickWaitingTime = 0.5f;        // ボタンをクリックしてから反応する時間
    /// <summary>
    /// Set only by PingConnect when the ping completes. loginBtnClick polls it once a second.
    /// </summary>
    private bool _isPingToServer = false;           // サーバにPING
    private bool isLogin = false;

    /// <summary>
    /// pcLogin passes the encoded account string and the password here. The default handler does
    /// nothing, so pcLogin sends nothing until a handler is assigned.
    /// </summary>
    public static Action<string, string> OnLoginInput = (a, b) =>
    {   
    };

    /// <summary>
    /// Setting this also shows or hides the toggle mark, so the mark follows the flag.
    /// bundleVersionCheck reads it to override the version match.
    /// </summary>
    public bool IsForceCheckAssetBundle
    {
        get
        {
            return _isforceCheckAssetBundle;
        }
        set
        {
            _isforceCheckAssetBundle = value;
            if (null != IsforceCheckToggle)
            {
                IsforceCheckToggle.gameObject.SetActive(_isforceCheckAssetBundle);
            }
        }
    }

    // Clickでログインインターフェースです
    public void OnLoginBtnClick()
    {
        // Guards against re-entry while a login is still running.
        if (_isloginClick)
        {
            return;
        }

        _isloginClick = true;
        OBDATEC.BlockingPanel.Instance.TurnOn(OBDATEC.BlockingPanel.BlockingType.Login, 50);
        if (IsCleanCache)
        {
            // After the cache is cleared, forcing the check stops bundleVersionCheck from skipping
            // bundle loading just because the saved version matches.
            Caching.CleanCache();
            IsForceCheckAssetBundle = true;
        }

        //Kill click event
        StartButton.collider.enabled = false;
        if (null != Animator)
        {
            Animator.SetBool("AnimationUI_open_04", true);
        }
        // Both coroutines start in the same frame and run concurrently, linked only by
        // _isPingToServer.
        StartCoroutine(PingConnect());
        StartCoroutine(loginBtnClick());
    }
    // login process
    public void Login()
    {
        Dictionary<string, object> accountArgs = new Dictionary<string, object>();
        // Market builds send the typed credentials at once. Other builds hand off to the Android
        // binding, whose result is handled in OnAuthFinish.
        if (bool.Parse(OBDATEC.ConfigManager.IsMarketVersion))
        {
            pcLogin(accountArgs);
        }
       else
        {
            //with android---
            Debug.Log("GarnorexID.Android1: OnLoginBtnClick");
            com.garnorex.auth.GarnorexAuthBinding_Android.Initialize("ja", gameObject.name, "http://account.authservice.example/other/ja/", "Auth/");
            com.garnorex.auth.GarnorexAuthBinding_Android.Login();
        }        
        // Clears the restart flag so the next Start does not refill the inputs and log in by
        // itself again.
        PlayerPrefs.SetInt("ReStart", 0);
    }

    // Recommend button
    public void OnClickRecommendButton()
    {
        Application.OpenURL("http://promo.example/m/promotion/jp/android_app");
    }

    // Initialization functions

    void Start()
    {        
        Singleton<GameSystem>.Instance.TimeRecorder[GameSystem.TimeRecordType.GameTitleTime.ToString()] = DateTime.Now;

        // Restart path: the main camera is hidden, the saved values are put back in the boxes, and
        // a 0.5 s timer lets Update call Login without a click.
        if (PlayerPrefs.GetInt("ReStart", 0) == 1)
        {
            Camera.main.gameObject.SetActive(false);

            InputID.value = PlayerPrefs.GetString("InputID", string.Empty);
            InputPassword.value = PlayerPrefs.GetString("InputPW", string.Empty);

            _loginTime = 0.5f;
        }

        // Expects a child path Center/InputBox. The box stays hidden unless this is a market
        // build, where the typed ID and password are used.
        _inputBox = this.gameObject.GetComponent<Transform>().Find("Center").Find("InputBox");
        _inputBox.gameObject.SetActive(false);

        if (bool.Parse(OBDATEC.ConfigManager.IsMarketVersion))
        {
            _inputBox.gameObject.SetActive(true);
        }
    }
    // Login timer ( especially after new login fail)
    void Update()
    {
        // Example: with _loginTime at 0.5 and frames of 0.1 s, the value drops below zero on the
        // sixth frame (to about -0.1). Login runs once, and later frames skip the block because
        // the value stays negative.
        if (0f <= _loginTime)
        {
            _loginTime -= Time.deltaTime;
            if (0f > _loginTime)
            {
                Login();
            }
        }
    }
    private void pcLogin(Dictionary<string, object> accountArgs)
    {
        // The same five fields are built in LoginByTypeID, and in OnAuthFinish with a token added.
        accountArgs.Add("device", "pc");
        accountArgs.Add("account", InputID.value);
        accountArgs.Add("verID", OBDATEC.ConfigManager.VersionID);
        accountArgs.Add("subverID", OBDATEC.ConfigManager.FixVersionID);          
        accountArgs.Add("isreconnect", LoginController.Instance.IsReConnect.ToString());

        string accountInfo = NormalDictCodec.Encode(accountArgs);
       
        if(null != InputID && null != InputPassword)
        {
            // The values are saved after the send, so Start can refill the boxes on a restart.
            OnLoginInput(accountInfo, InputPassword.value);

            PlayerPrefs.SetString("InputID", InputID.value);
            PlayerPrefs.SetString("InputPW", InputPassword.value);
        }
    }

    private void OnConnectResult(bool result)
    {
    }
    void OnConnected()
    {
    }
    
    private void OnAuthFinish(string result)
    {        
        Dictionary<string, object> accountArgs = new Dictionary<string, object>();
        // Only the exact text "SUCCESS" counts as success. It sends the id and token through
        // SetLoginData and starts resource loading, which loginBtnClick waits for.
        if (result == "SUCCESS")
        {
            string garnorexID = com.garnorex.auth.GarnorexAuthBinding_Android.GetGarnorexId();
            string garnorextoken = com.garnorex.auth.GarnorexAuthBinding_Android.GetGarnorexToken();

            accountArgs.Add("device", "android");
            accountArgs.Add("account", garnorexID);
            accountArgs.Add("verID", OBDATEC.ConfigManager.VersionID);
            accountArgs.Add("subverID", OBDATEC.ConfigManager.FixVersionID);
            accountArgs.Add("isreconnect", LoginController.Instance.IsReConnect.ToString());
            accountArgs.Add("token", garnorextoken);            

            string accountInfo = NormalDictCodec.Encode(accountArgs);
            Debug.Log("GarnorexID:" + garnorexID);
            LoginController.Instance.SetLoginData(accountInfo, InputPassword.value);

            SceneManager.Instance.StartResourceManagerLoad = true;
        }
        else
        {
            // A failed result is shown only in debug builds and is otherwise dropped.
            if (bool.Parse(OBDATEC.ConfigManager.IsDebugVersion))
            {
                OBDATEC.UIWarningInfo.Instance.Show(result, "188", () =>
                {
                }, null);
            }
        }

        isLogin = true;
    }  
    private IEnumerator loginBtnClick()
    {
        // waiting for button animation finish;
       OBDATEC.ConfigManager.ReloadConfigData();

        // Config is reloaded first so the version check and the ping use fresh values. The wait
        // gives the button animation time to finish.
        yield return new WaitForSeconds(BtnClickWaitingTime);

        bundleVersionCheck();

        var watingGap = new WaitForSeconds(1f);
        
        // Blocks until PingConnect succeeds. Each of PingConnect's failure paths instead shows a
        // warning whose button quits the application.
        while (_isPingToServer == false) 
        { 
            yield return watingGap;
        }

        if (bool.Parse(OBDATEC.ConfigManager.IsMarketVersion))
        {
           // In market builds the login data is handed to LoginController right away. The timer
           // set below then also leads to Login, and so to pcLogin.
           LoginByTypeID();
        }

        // wait 1 second for server receive information

        _loginTime = 1.0f;

        // Clearing the guard lets OnLoginBtnClick run again, but the start button's collider is
        // left disabled.
        _isloginClick = false;

        // waiting for preloading resource finished        
        while (false == OBDATEC.ResourceManager.Instance.Ready)
        {
            // Resource loading is started by StartResourceManagerLoad in LoginByTypeID or
            // OnAuthFinish.
            yield return watingGap;
        }

        // The scene changes only if the target differs from the current scene.
        if (SceneManager.Instance.CurrentSceneName
            != SceneSwitcher.Instance.NextSceneName)
        {
            SceneSwitcher.CheckPreloadedAndChangeScene(SceneSwitcher.Instance.NextSceneController,
                SceneSwitcher.Instance.NextSceneName,
                SceneSwitcher.Instance.LoadingScene);
        }
        
    }

    private void LoginByTypeID()
    {
        Dictionary<string, object> accountArgs = new Dictionary<string, object>();

        accountArgs.Add("device", "pc");
        accountArgs.Add("account", InputID.value);
        accountArgs.Add("verID", OBDATEC.ConfigManager.VersionID);
        accountArgs.Add("subverID", OBDATEC.ConfigManager.FixVersionID);
        accountArgs.Add("isreconnect", LoginController.Instance.IsReConnect.ToString());

        string accountInfo = OBDATEC.Protocol.NormalDictCodec.Encode(accountArgs);

        if (null != InputID && null != InputPassword)
        {            
            // Unlike pcLogin, this calls LoginController directly instead of going through
            // OnLoginInput.
            LoginController.Instance.SetLoginData(accountInfo, InputPassword.value);

            PlayerPrefs.SetString("InputID", InputID.value);
            PlayerPrefs.SetString("InputPW", InputPassword.value);

            SceneManager.Instance.StartResourceManagerLoad = true;
        }
    }

    private void bundleVersionCheck()
    {
        string key = this._bundleVersionKey;
        // Example: VersionID "3" and FixVersionID "2" give "3.2".
        string bundleVersion = OBDATEC.ConfigManager.VersionID + "." + OBDATEC.ConfigManager.FixVersionID;
        string bundleInfo = PlayerPrefs.GetString(key, string.Empty);

        // A match sets the skip flag, but a mismatch leaves it as it was instead of clearing it.
        if (bundleInfo == bundleVersion)
        {
            AvatarHelper.Instance.IsSkipAssetBundleLoading = true;
        }

        // The force flag wins over a version match.
        if (IsForceCheckAssetBundle)
        {
            AvatarHelper.Instance.IsSkipAssetBundleLoading = false;
        }
    }

    // connect to server
    private IEnumerator PingConnect()
    {
        var ipString = string.Concat(OBDATEC.ConfigManager.ServerIP, ":", OBDATEC.ConfigManager.Port);
        int nTime = 0;
        Uri url;
        if (Uri.TryCreate(string.Format("http://{0}", ipString), UriKind.Absolute, out url))
        {
            IPAddress ip;
            // A host that is not a literal IP is resolved by DNS, and its first address is taken.
            if (!IPAddress.TryParse(url.Host, out ip))
            {
                try
                {
                    ip = Dns.GetHostEntry(url.Host).AddressList[0];
                }
                catch
                {
                    OBDATEC.UIWarningInfo.Instance.Show("ネット環境を確認して、もう一度接続してください\nplease check network environment then try again later."
                       , "確認", () =>
                    {
                        Application.Quit();
                    }, null);
                    yield break;
                }
            }
            var validatedIP = ip.ToString();
            // Only completion is checked. The measured time is ignored, so any finished ping
            // counts as reachable.
            Ping pingControl = new Ping(validatedIP);
            while (pingControl.isDone == false)
            {
                yield return new WaitForSeconds(0.1f);
                // The count is checked after each 0.1 s wait and then increased. It exceeds 20 on
                // the 22nd wait, so the ping times out after about 2.2 s.
                if (nTime > 20)
                {
                    nTime = 0;
                    OBDATEC.UIWarningInfo.Instance.Show("ネット環境を確認して、もう一度接続してください\nplease check network environment then try again later."
                        , "確認", () =>
                    {
                        Application.Quit();
                    }, null);
                    yield break;
                }
                nTime += 1;
            }
            _isPingToServer = true;
        }
        else
        {
            // Reached when ServerIP and Port don't form a valid absolute URI.
            OBDATEC.UIWarningInfo.Instance.Show("Invalid strings that are neither IPs nor domains.", "188", () =>
            {
                Application.Quit();
            }, null);
            yield break;
        }

    }
}
