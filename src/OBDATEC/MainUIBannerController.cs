/*
 * Loads the right-side banner prefab asynchronously under this object's UI path and keeps the
 * created object so it can later be released through the same prefab manager.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Framework;

namespace OBDATEC {
    public class MainUIBannerController : MonoBehaviour {
        private GameObject _downloadedGameObject;

        public void Init() {
            // Skips the load once a banner has been received; the field is set only by the
            // callback.
            if (_downloadedGameObject == null) {
                StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(
                    gameObject, InitBannerCallback,
                    "ResourcesAB/CommonUINew/Right_BannerAD",
                    UIUtility.GetPath(transform), false));
            }
        }
        public void SelfDestroy() {
            if (_downloadedGameObject != null) {
                Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(_downloadedGameObject, false);
            }
        }

        /// <summary>
        /// On a null result the field stays unset, so a later Init tries the load again.
        /// </summary>
        private void InitBannerCallback(GameObject downloadedGameObject, List<object> paraObj) {
            if (downloadedGameObject != null) {
                _downloadedGameObject = downloadedGameObject;
            } else {
                Debug.LogError("[MainUIBannerController.InitBannerCallback] downloadedGameObject is null.");
            }
        }
    }
}
