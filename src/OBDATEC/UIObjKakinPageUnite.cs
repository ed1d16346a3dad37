/*
 * Root of the Kakin page. On Start it checks its four child panels, plays its opening tweens and
 * registers itself with UIStateRecorder under its GameObject name. It then switches the group
 * manager to its empty group and calls SetUp on each child, which subscribes them to mediator
 * events. Every exit goes through DestroyAllRoot, which unsubscribes the children, removes the
 * recorder entry and destroys the prefab, after the closing tweens if a tween controller is set.
 */
using UnityEngine;

namespace OBDATEC
{
    public class UIObjKakinPageUnite : MonoBehaviour
    {
        /// <summary>
        /// These numeric values double as MallTable.Page values, compared in UIObjKakinLeft.Refresh
        /// and UIObjKakinRight.SetInfoPage.
        /// </summary>
        public enum MachineType
        {
            None = 0,
            Gacha = 1,
            Item = 2,
        }

        #region Public

        /// <summary>
        /// Kakin左上角物件
        /// </summary>
        public UIObjKakinTopLeft TopLeftObj;

        /// <summary>
        /// Kakin右上角物件
        /// </summary>
        public UIObjKakinTopRight TopRightObj;

        /// <summary>
        /// Kakin左侧物件
        /// </summary>
        public UIObjKakinLeft LeftObj;

        /// <summary>
        /// Kakin右侧物件
        /// </summary>
        public UIObjKakinRight RightObj;

        public PlayTweenController TweenController;

        [HideInInspector]
        public UIGroupManager CurUIManager;

        #endregion

        void Start()
        {
            // A true result means a child reference was missing and DestroyAllRoot has already
            // run, so setup stops here.
            if (CheckPublicAvailability())
            {
                return;
            }

            if (TweenController != null)
            {
                TweenController.PlayTweeners(true);
            }

            // UIStateRecorder
            UIStateRecorder.Instance.Add(new UIStateRecord(this.gameObject.name, DestroyAllRoot));

            // Until this runs, ReturnToMain and CloseKakinPage skip the group change and only
            // destroy the page.
            CurUIManager = BasePlayerInfoMediator<MainUIMediator>.Instance.GroupManager;
            if (CurUIManager != null)
            {
                CurUIManager.Change(CurUIManager.EmptyGroup);
            }
            // The children are set up last, after the group switch.
            SetUpKakinPage();
        }

        bool CheckPublicAvailability()
        {
            if (TopLeftObj == null)
            {
                Debug.LogError("[UIObjKakinPageUnite.CheckPublicAvailability] TopLeftObj is null. gameObject.name: " + this.gameObject.name);
                DestroyAllRoot();
                return true;
            }
            if (TopRightObj == null)
            {
                Debug.LogError("[UIObjKakinPageUnite.CheckPublicAvailability] TopRightObj is null. gameObject.name: " + this.gameObject.name);
                DestroyAllRoot();
                return true;
            }
            if (LeftObj == null)
            {
                Debug.LogError("[UIObjKakinPageUnite.CheckPublicAvailability] LeftObj is null. gameObject.name: " + this.gameObject.name);
                DestroyAllRoot();
                return true;
            }
            if (RightObj == null)
            {
                Debug.LogError("[UIObjKakinPageUnite.CheckPublicAvailability] RightObj is null. gameObject.name: " + this.gameObject.name);
                DestroyAllRoot();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 初始化頁面
        /// </summary>
        void SetUpKakinPage()
        {
            TopLeftObj.SetUp();
            TopRightObj.SetUp();
            LeftObj.SetUp();
            RightObj.SetUp();
        }

        #region ACMethod

        public void SetGroupManagerAndMainPageTop(UIGroupManager curManager, UIObjMainPageTopInfo mainPageTop)
        {
        }

        /// <summary>
        /// 回到主頁面
        /// </summary>
        public void ReturnToMain()
        {
            // Returns to the start group before teardown, whereas CloseKakinPage closes the
            // manager instead.
            if (CurUIManager != null)
            {
                CurUIManager.Change(CurUIManager.StartGroup);
            }
            DestroyAllRoot();
        }

        /// <summary>
        /// 關閉Kakin頁面
        /// </summary>
        public void CloseKakinPage()
        {
            if (CurUIManager != null)
            {
                CurUIManager.Close();
            }
            DestroyAllRoot();
        }

        /// <summary>
        /// 銷毀整個Kakin UI
        /// </summary>
        public void DestroyAllRoot()
        {
            // The children stop listening before the object is destroyed, so mediator events no
            // longer reach them.
            TopLeftObj.TurnOff();
            TopRightObj.TurnOff();
            LeftObj.TurnOff();
            RightObj.TurnOff();
            // Removed by GameObject name, the same key used when the entry was added in Start.
            UIStateRecorder.Instance.Remove(this.gameObject.name);

            if (TweenController != null)
            {
                // The finished callback is set before the reverse play starts, so destruction
                // waits for the closing tweens.
                TweenController.SetOnFinishedEvent(() =>
                {
                    UIPrefabManager.Instance.DestroyPrefabObj(gameObject, false);
                });
                TweenController.PlayTweeners(false);
            }
            else
            {
                UIPrefabManager.Instance.DestroyPrefabObj(gameObject, false);
            }
        }

        public void SetMallNum(int machineNum)
        {
            // Forwards to the left panel, which stores the ID on the main UI mediator.
            LeftObj.SetMallNum(machineNum);
        }

        #endregion

        #region ACStated

        /// <summary>
        /// 選擇商品時，
        /// Start後頁面重整完畢執行
        /// </summary>
        /// <param name="machineNum"></param>
        public void OpenWithSelectMall(int machineNum)
        {
            // Only records the ID and hooks SelectMall; the actual selection happens after the
            // list is rebuilt and finishes initialising.
            LeftObj.SetUpSelectMallInfo(machineNum);
        }

        #endregion
    }
}
