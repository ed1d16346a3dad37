/*
 * Exposes the UI root's skill, item, weapon-state, main-button and web-view components through a
 * static Instance, which each Awake overwrites with the waking controller. ActionUI and ItemUI log
 * an error and return null when unassigned, and WeaponState returns null silently. WebView adds a
 * WebViewToggle to this GameObject on first access if none is assigned, and RemoveWebView destroys
 * it.
 */
using Zenlebex.WB;
using Zenlebex.WB.ClientMain;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Protocol;
using UnityEngine;

namespace OBDATEC
{
	public class UIRootUISkillController : MonoBehaviour
	{
		#region Serialized variable
		[SerializeField]
		private UISkills _actionUI;
		[SerializeField]
		private UISkills _itemUI;
		[SerializeField]
		private UIObjMainPageButtons _uirootMainPageButtons;
        [SerializeField]
        private WeaponStateController _weaponState;
        [SerializeField]
        private WebViewToggle _webView;
		#endregion

		#region Normal variable
        /// <summary>
        /// Null until an Awake runs; it is never cleared in the shown code.
        /// </summary>
        private static UIRootUISkillController _instance = null;
        #endregion

        #region public
	    public UISkills ActionUI
	    {
            get
            {
                if (this._actionUI != null)
                {
                    return this._actionUI;
                }
                else
                {
                    Debug.LogError("[UIRootUISkillController.ActionUI] _actionUI is null");
                    return null;
                }
            }
	    }

        public UISkills ItemUI
        {
            get
            {
                if (this._itemUI != null)
                {
                    return this._itemUI;
                }
                else
                {
                    Debug.LogError("[UIRootUISkillController.ActionUI] _itemUI is null");
                    return null;
                }
            }
	    }

        public WeaponStateController WeaponState
        {
            get
            {
                if (this._weaponState != null)
                {
                    return this._weaponState;
                }
                else
                {
                    return null;
                }
            }
        }

        public GameObject UIRootGameObject
        {
            get
            {
                return this.gameObject;
            }
        }

        public UIObjMainPageButtons UIRootMainPageButtons
        {
            get
            {
                return this._uirootMainPageButtons;
            }
        }

        public WebViewToggle WebView
        {
            get
            {
                if (this._webView != null)
                {
                    return this._webView;
                }
                else
                {
                    // The created component is stored, so later accesses reuse it.
                    this._webView = this.gameObject.AddComponent<WebViewToggle>();
                    return this._webView;
                }
            }
        }

        public static UIRootUISkillController Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Once Unity completes the destruction at the end of the frame, the field compares equal
        /// to null, and the next WebView access adds a fresh component.
        /// </summary>
        public void RemoveWebView()
        {
            Destroy(this._webView);
        }
        #endregion

        // Method
        #region Private
        private void Awake()
        {
            UIRootUISkillController._instance = this;
        }
        #endregion
	}
}
