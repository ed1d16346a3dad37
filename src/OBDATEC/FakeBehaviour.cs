using System.Collections;
using UnityEngine;

namespace OBDATEC
{
    /// <summary>
    /// Base for a placeholder screen that is later swapped for a downloaded prefab. FakeInstance
    /// holds the object on the other side of the swap.
    /// </summary>
    public abstract class FakeBehaviour : MonoBehaviour
    {
        public const string DownloadDirectionPath = "ResourcesAB/CommonUINew/";
        public const string DownloadParent = "UI Root";
        /// <summary>
        /// 持有 fake 物件與真實的界面物件做交換
        /// </summary>
        public abstract MonoBehaviour FakeInstance { get; set; }
        /// <summary>
        /// 執行進入點，MonoBehaviour 具有 Awake 或 Start 方法的功能
        /// </summary>
        public abstract void ExecuteEntryPoint(Queue funParams);
        /// <summary>
        /// 是否真正再下載中
        /// </summary>
        public bool IsDownloadingFake { get; protected set; }
        /// <summary>
        /// 是否下載正確的 Prefab 界面
        /// </summary>
        public bool IsDownloadCorrectPrefab { get; set; }
        /// <summary>
        /// 當 IsDownloadCorrectPrefab 為 true 時將正確物件解構
        /// </summary>
        protected virtual void ReleaseCorrectInstance()
        {
            Debug.Log("[FakeBehaviour.OnDestroy] ReleaseCorrectInstance [" + gameObject.name + "]");
        }
        /// <summary>
        /// 當 IsDownloadingFake 為 true 時將正確物件解構
        /// </summary>
        protected virtual void ReleaseFakeInstance()
        {
            Debug.Log("[FakeBehaviour.OnDestroy] ReleaseCorrectInstance [" + gameObject.name + "]");
        }
        void OnDestroy()
        {
            // Release runs only on the downloaded instance. A placeholder destroyed during the
            // swap has IsDownloadingFake set and skips it.
            if (!IsDownloadingFake && IsDownloadCorrectPrefab)
            {
                ReleaseCorrectInstance();
            }
        }
    }
}
