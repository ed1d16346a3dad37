/*
 * Gives global access to the main page button set and web view toggle through a static instance
 * that only a Classroom scene registers. In a battle map the component destroys its own object on
 * Awake, and in other scenes it neither registers nor destroys itself.
 */
using UnityEngine;
using Zenlebex.Framework;

namespace OBDATEC {
    public class MainUIButtonController : MonoBehaviour {
        [SerializeField] private UIObjMainPageButtons _mainPageButtons;
        [SerializeField] private WebViewToggle _webView;

        private static MainUIButtonController _instance;

        public UIObjMainPageButtons MainPageButtons {
            get {
                if (_mainPageButtons != null) {
                    return _mainPageButtons;
                } else {
                    Debug.LogWarning("[MainUIButtonController.MainPageButtons] _mainPageButtons is null");
                    return null;
                }
            }
        }

        public WebViewToggle WebView {
            get {
                if (_webView != null) {
                    return _webView;
                } else {
                    Debug.LogWarning("[MainUIButtonController.WebView] _webView is null");
                    return null;
                }
            }
        }

        public static MainUIButtonController Instance {
            get {
                if (_instance == null) {
                    // When nothing is registered, a new GameObject with this component is created;
                    // AddComponent runs its Awake at once, and since its serialized fields are
                    // empty both properties then return null with a warning.
                    _instance = new GameObject("FakeMainUIButtonController").AddComponent<MainUIButtonController>();
                }
                return _instance;
            }
        }

        private void Awake() {
            if (Singleton<SceneManager>.Instance.CurrentSceneType == SceneType.Classroom) {
                _instance = this;
            } else if (Singleton<SceneManager>.Instance.IsBattleMap()) {
                Object.Destroy(gameObject);
            }
        }
    }
}
