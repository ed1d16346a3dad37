/*
 * Loads a background texture into the UITexture on the same object when it starts. The path comes
 * from the forced name if one is set, otherwise from NPCDeploy's TaskMenuBackground. The load runs
 * as a coroutine through UIPrefabManager, and GetBackgroundFromAssest assigns the result. If Awake
 * finds no UITexture it disables the component, so Start, and with it the load, does not run.
 */
using UnityEngine;
using Zenlebex.Framework;
using System.Collections.Generic;
using Object = UnityEngine.Object;

namespace OBDATEC
{
    public class BackgroundLoader : MonoBehaviour
    {
        private UITexture _displayTexture;

        [SerializeField] // Debug用に、上から指定がしたいのため
        private string _forceBackground = string.Empty;

        /// <summary>
        /// Only stores the name; it takes effect the next time LoadTexture runs.
        /// </summary>
        public void SetTexture(string textureName) // Debug入力用が呼ばれる
        {
            _forceBackground = textureName;
        }

        public void LoadTexture()
        {
            string path;
            if (!string.IsNullOrEmpty(_forceBackground))
            {
                path = "ResourcesAB/UI/" + _forceBackground;
            }
            else if (NPCDeploy.Instance && !string.IsNullOrEmpty(NPCDeploy.Instance.TaskMenuBackground))
            {
                path = "ResourcesAB/UI/" + NPCDeploy.Instance.TaskMenuBackground;
            }
            else
            {
                path = string.Empty;
            }    

            // When neither source gives a name, the current texture is left unchanged.
            if (!string.IsNullOrEmpty(path))
            {
                // Cleared before the asynchronous load, so the old background does not stay
                // visible while the new one arrives.
                _displayTexture.mainTexture = null;
                StartCoroutine(Singleton<UIPrefabManager>.Instance.GetAssetObjectAsync(gameObject, GetBackgroundFromAssest, path, true));
            }
        }

        private void GetBackgroundFromAssest(UnityEngine.Object downloadedObj, List<object> paraObj)
        {
            // Returns if the reference has already been cleared, for example by OnDestroy.
            if (_displayTexture == null)
            {
                return;
            }

            if (downloadedObj != null)
            {
                // The as cast yields null for an asset that is not a Texture2D, which leaves the
                // texture empty.
                _displayTexture.mainTexture = downloadedObj as Texture2D;
                downloadedObj = null;
            }
        }

        protected void Awake()
        {
            _displayTexture = GetComponent<UITexture>();
            if (!_displayTexture)
                enabled = false;
        }

        protected void Start()
        {
            LoadTexture();
        }
        protected void OnDestroy()
        {
            _displayTexture.mainTexture = null;
            _displayTexture = null;
        }
    }
}
