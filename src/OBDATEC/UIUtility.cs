/*
 * Static helpers for NGUI screens: they enable or disable widgets, colliders and buttons under a
 * root, set alpha, toggle active state, set label text, label color and sprite names, build a
 * hierarchy path and turn integers into full-width digit strings. A null target is logged as a
 * warning and the call returns without throwing. The bulk helpers activate the root, change every
 * matching component on the root and all its descendants, then restore the root's activeSelf. The
 * optional mono argument labels the warning with the caller in ObjectSetActive and the label and
 * sprite setters; the Turn and SetAlpha helpers ignore it.
 */
using UnityEngine;
using OBDATEC.Common;
using OBDATEC.ClientPlugin;
using Zenlebex.Framework;

namespace OBDATEC
{
	public static class UIUtility
	{
		public const string CurrentPrefabPath = "ResourcesAB/CommonUINew/";
		public delegate bool ForLoopCondition();

		/// <summary>
		/// 关闭特定UI下的所有显示控制项目，包含有："NGUI 对象" "碰撞对象" "UIButton"
		/// </summary>
		/// <param name="parentObject">此参数的直属子集将会被纳入管理范围</param>
		/// <param name="isOpen">是否开启</param>
		public static void TurnAll(GameObject parentObject, bool isOpen, MonoBehaviour mono = null)
		{
			if(parentObject != null)
			{
				// Runs three separate passes, and each pass activates and then restores the root.
				TurnWidget(parentObject, isOpen, mono);
				TurnCollider(parentObject, isOpen, mono);
				TurnUIButton(parentObject, isOpen, mono);
			}else{
				Debug.LogWarning("[UIUtility.TurnAll] parentObject is null");
			}
		}

		/// <summary>
		/// 关闭特定UI下的所有NGUI 对象的显示控制项目，包含有：
		/// UIWidget
		/// UITable
		/// UIPanel
		/// </summary>
		/// <param name="parentObject">此参数的直属子集将会被纳入管理范围</param>
		/// <param name="isOpen">是否开启</param>
		public static void TurnWidget(GameObject parentObject, bool isOpen, MonoBehaviour mono = null)
		{
			if(parentObject != null)
			{
				// The root's activeSelf is recorded and restored, so a hidden panel ends hidden
				// again after the change.
				bool originValue = parentObject.gameObject.activeSelf;
				parentObject.gameObject.SetActive(true);
				// Passing true includes inactive descendants, and the root's own UIWidget is part
				// of the result too.
				UIWidget[] widgets = parentObject.GetComponentsInChildren<UIWidget>(true);

				for(int i = 0; i < widgets.Length; i++)
				{
					// A disabled widget stops drawing, but its GameObject stays active.
					widgets[i].enabled = isOpen;
				}
				parentObject.gameObject.SetActive(originValue);
			}else{
				Debug.LogWarning("[UIUtility.TurnWidget] parentObject is null");
			}
		}

		/// <summary>
		/// 设定特定UI下所有NGUI 对象(UIWidget)的透明度
		/// </summary>
		/// <param name="parentObject">此参数的直属子集将会被纳入管理范围</param>
		/// <param name="AlphaValue">透明度</param>
		public static void SetAlpha(GameObject parentObject, float AlphaValue, MonoBehaviour mono = null)
		{
			if(parentObject != null)
			{
				bool originValue = parentObject.gameObject.activeSelf;
				parentObject.gameObject.SetActive(true);
				UIWidget[] widgets = parentObject.GetComponentsInChildren<UIWidget>(true);
				
				for(int i = 0; i < widgets.Length; i++)
				{
					// The value is written to each widget one by one.
					widgets[i].alpha = AlphaValue;
				}
				parentObject.gameObject.SetActive(originValue);
			}else{
				Debug.LogWarning("[UIUtility.TurnWidget] parentObject is null");
			}
		}
		/// <summary>
		/// 关闭特定UI下的所有碰撞的显示控制项目，包含有：
		/// BoxCollider
		/// BoxCollider2D
		/// </summary>
		/// <param name="parentObject">此参数的直属子集将会被纳入管理范围</param>
		/// <param name="isOpen">是否开启</param>
		public static void TurnCollider(GameObject parentObject, bool isOpen, MonoBehaviour mono = null)
		{
			if(parentObject != null)
			{
				bool originValue = parentObject.gameObject.activeSelf;
				parentObject.gameObject.SetActive(true);
				// Matches every 3D Collider subclass such as BoxCollider; 2D colliders derive from
				// Collider2D and are not matched by this query.
				Collider[] colliders = parentObject.GetComponentsInChildren<Collider>(true);
				
				for(int i = 0; i < colliders.Length; i++)
				{
					colliders[i].enabled = isOpen;
				}
				parentObject.gameObject.SetActive(originValue);
			}else{
				Debug.LogWarning("[UIUtility.TurnCollider] parentObject is null");
			}
		}
		/// <summary>
		/// 关闭特定UI下的所有按钮的显示控制项目，包含有
		/// UIButton
		/// </summary>
		/// <param name="parentObject">此参数的直属子集将会被纳入管理范围</param>
		/// <param name="isOpen">是否开启</param>
		public static void TurnUIButton(GameObject parentObject, bool isOpen, MonoBehaviour mono = null)
		{
			if(parentObject != null)
			{
				bool originValue = parentObject.gameObject.activeSelf;
				parentObject.gameObject.SetActive(true);
				UIButton[] btn = parentObject.GetComponentsInChildren<UIButton>(true);
				
				for(int i = 0; i < btn.Length; i++)
				{
					btn[i].enabled = isOpen;
				}
				parentObject.gameObject.SetActive(originValue);
			}else{
				Debug.LogWarning("[UIUtility.TurnUIButton] parentObject is null");
			}
		}

		/// <summary>
		/// 直接执行gameObject.Active
		/// </summary>
		/// <param name="parentObject">此参数的直属子集将会被纳入管理范围</param>
		/// <param name="isOpen">是否开启</param>
		public static void ObjectSetActive(GameObject parentObject, bool isOpen, MonoBehaviour mono = null)
		{
			if(parentObject != null)
			{
				// Changes only the root's own active flag; the children keep their own flags.
				parentObject.SetActive(isOpen);
			}else{
				if(mono != null)
				{
					// The caller's ToString becomes the log prefix, so the warning shows which
					// component passed the null.
					Debug.LogWarning("["+mono+"] parentObject is null");
				}else{
					Debug.LogWarning("[UIUtility.ObjectSetActive] parentObject is null");
				}
			}
		}
		
		public static void ObjectSetActive(MonoBehaviour parentObject, bool isOpen, MonoBehaviour mono = null)
		{
			if(parentObject != null)
			{
				parentObject.gameObject.SetActive(isOpen);
			}else{
				if(mono != null)
				{
					Debug.LogWarning("["+mono+"] parentObject is null");
				}else{
					Debug.LogWarning("[UIUtility.ObjectSetActive] parentObject is null");
				}
			}
		}

		/// <summary>
		/// 添加及更新UILabel的显示
		/// </summary>
		/// <param name="gameObject">添加UILabel的gameObject</param>
		/// <param name="text">显示的文字</param>
		public static void SetLabelText(MonoBehaviour gameObject, object text, MonoBehaviour mono = null)
		{
			if(gameObject == null)
			{
				Debug.LogWarning("[UIUtility.SetLabelText] gameObject is null");
				return;
			}

			// Looks only on this GameObject, not on its children.
			UILabel label = gameObject.GetComponent<UILabel>();

			if(label != null)
			{
				// Any object is shown through its ToString, so 42 displays as "42".
				label.text = text.ToString();
			}else{
				if(mono != null)
				{
					Debug.LogWarning("["+mono+"] label is null");
				}else{
					Debug.LogWarning("[UIUtility.SetLabelText] label is null");
				}
			}
		}

		/// <summary>
		/// 添加及更新UILabel的颜色
		/// </summary>
		/// <param name="gameObject">添加UILabel的gameObject</param>
		/// <param name="color">设定颜色</param>
		public static void SetLabelColor(MonoBehaviour gameObject, Color color, MonoBehaviour mono = null)
		{
			if(gameObject == null)
			{
				Debug.LogWarning("[UIUtility.SetLabelText] gameObject is null");
				return;
			}
			
			UILabel label = gameObject.GetComponent<UILabel>();
			
			if(label != null)
			{
				label.color = color;
			}else{
				if(mono != null)
				{
					Debug.LogWarning("["+mono+"] label is null");
				}else{
					Debug.LogWarning("[UIUtility.SetLabelColor] label is null");
				}
			}
		}

		/// <summary>
		/// 添加及更新UISprite的显示内容
		/// </summary>
		/// <param name="gameObject">添加UISprite的gameObject</param>
		/// <param name="spriteName">显示内容</param>
		/// <param name="mono">来源</param>
		public static void SetSprite(MonoBehaviour gameObject, string spriteName, MonoBehaviour mono = null)
		{
			if(gameObject == null)
			{
				Debug.LogWarning("[UIUtility.SetLabelText] gameObject is null");
				return;
			}
			
			// Looks only on this GameObject, not on its children.
			UISprite sprite = gameObject.GetComponent<UISprite>();
			
			if(sprite != null)
			{
				sprite.spriteName = spriteName;
			}else{
				if(mono != null)
				{
					Debug.LogWarning("["+mono+"] sprite is null");
				}else{
					Debug.LogWarning("[UIUtility.SetLabelText] sprite is null");
				}
			}
		}

		/// <summary>
		/// 取得物件的完整路径
		/// </summary>
		/// <param name="transfrom">Transfrom</param>
		/// <returns>完整路径</returns>
		public static string GetPath(Transform transfrom)
		{
			// Builds the path from the root down; for example Root, then Panel, then Button gives
			// "Root/Panel/Button".
			string path = transfrom.gameObject.name;
			
			Transform parent = transfrom.parent;
			
			while(parent != null)
			{
				path = parent.name + "/" + path;
				parent = parent.parent;
			}
			return path;
		}

		/// <summary>
		/// 把數字轉成全形數字字串
		/// </summary>
		/// <param name="inputData">待轉換的數字</param>
		/// <returns>代表數字的字串</returns>
		public static string ToFullWidthNumberString(object inputData)
		{
			// Stays empty for input that is neither an int nor a string that parses as an int,
			// such as 3.5 or "abc".
			string result = string.Empty;
			
			string[] FULL_WIDTH_NUMBER_INDEXS = new string[]
			{
				"０", "１", "２", "３", "４", 
				"５", "６", "７", "８", "９",
			};
			
			if(inputData is int)
			{
				int intData = (int)inputData;
				
				if(intData == 0)
				{
					result += FULL_WIDTH_NUMBER_INDEXS[0];
					return result;
				}
				else
				{
					// Digits come out least significant first; for example -120 gives 0, 2, 1, so
					// result becomes "０２１", then "－" is appended and reversing gives "－１２０".
					// Mathf.Abs turns the negative remainders into valid indexes 0 to 9.
					for(int i = intData; i != 0; i = i / 10)
					{
						int digit = Mathf.Abs(i % 10);
						result += FULL_WIDTH_NUMBER_INDEXS[digit];
					}
					if(intData < 0)
					{
						result += "－";
					}
					// 反轉字串...
					char[] fullWidthNumberChars = result.ToCharArray();
					// Reversing by char works because each full-width digit and the minus sign is
					// a single UTF-16 char.
					System.Array.Reverse(fullWidthNumberChars);
					result = new string(fullWidthNumberChars);
				}
			}
			else
			{
				int parsedValue;
				
				// A numeric string is parsed and converted again, so "42" gives "４２"; a boxed long
				// or float is not an int and yields an empty string.
				if((inputData is string) && int.TryParse((string)inputData, out parsedValue))
				{
					return ToFullWidthNumberString(parsedValue);
				}
			}
			return result;
		}
	}
}
