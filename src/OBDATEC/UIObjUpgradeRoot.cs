/*
 * Runs an upgrade screen built from a list panel, a source panel, a confirm panel, a material
 * selection panel and a result panel. CreateRoot handles two cases. If the confirm panel does not
 * exist yet, it loads a second prefab asynchronously and CreateRootTwo wires that prefab's three
 * panels back to this root. Otherwise it shows the selected item at once. In both cases the item
 * list is then turned off. When the container mediator raises its item-added callback,
 * SetUpUpgradeResult clears the selection, resets the confirm panel and plays a work animation;
 * when that animation ends, the result, confirm and source panels are refreshed. Start registers
 * the callback and a UI state record that destroys the whole root, and OnDestroy removes both.
 */
using System.Collections.Generic;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using OBDATEC.Protocol;
using UnityEngine;
using OBDATEC.Common;

namespace OBDATEC
{
    public class UIObjUpgradeRoot : MonoBehaviour
    {
        /// <summary>
        /// Set in the inspector; EnhanceListReTurnOn and EnhanceListReTurnOff forward to its list.
        /// </summary>
        public UpgradeBeg               UpgradeBeg;
        public UIObjEnhanceItemList     EnhanceList;
        public UIObjUpgardeSource       UpgradeSource;
        public UIObjUpgradeConfirm      UpgradeConfirm;
        public UIObjMaterialSelect      MaterialSelect;
        public UIObjUpgradeResult       UpgradeResult;

        /// <summary>
        /// Folder prefix joined to the second root prefab name in CreateRoot.
        /// </summary>
        private const string            _curPrefabPath = "ResourcesAB/CommonUINew/";
        /// <summary>
        /// Item passed to CreateRoot, kept so that CreateRootTwo can show it once the prefab has
        /// loaded.
        /// </summary>
        private ItemBase                _selectItem;
        private ItemBase                _finalItem;
        /// <summary>
        /// Loaded work animation instance, destroyed by WorkAnimationEndaction.
        /// </summary>
        private GameObject              _workAnimation;
        /// <summary>
        /// Work animations pending; SetUpUpgradeResult starts a new one only while this is zero or
        /// less.
        /// </summary>
        private int                     _workAnimationCount;

        #region Public Object

        /// <summary>
        /// Shown by the result panel when the work animation ends; nothing in this class assigns
        /// it.
        /// </summary>
        [HideInInspector]
        public ItemBase OriginalItem;

        /// <summary>
        /// ClearUpSelectDic empties this together with CurrentPosList.
        /// </summary>
        [HideInInspector]
        public Dictionary<ItemBase, int> CurrentItemDic = new Dictionary<ItemBase, int>();

        [HideInInspector]
        public Dictionary<int, int> CurrentPosList = new Dictionary<int, int>();

        #endregion

        #region Public Method

        /// <summary>
        /// 销毁该预制体
        /// </summary>
        public void DestroyAllRoot()
        {
            UIPrefabManager.Instance.DestroyPrefabObj(this.gameObject);
        }

        public void SetUpUpgradeSource(ItemBase item)
        {
            UpgradeSource.Init(item);
        }

        public void EnhanceListReTurnOn()
        {
            UpgradeBeg.TurnOnList();
        }

        public void EnhanceListReTurnOff()
        {
            UpgradeBeg.TurnOffList();
        }

        public void SetUpUpgradeConfirm(ItemBase item)
        {
            UpgradeConfirm.Init(item);
        }

        public void SetUpSelectedMaterialList()
        {
            UpgradeConfirm.RefreshSelectList();
        }

        public void SetUpMaterialSelect(ItemBase item)
        {
            MaterialSelect.Init(item);
        }

        public void ClearUpSelectDic()
        {
            CurrentItemDic.Clear();
            CurrentPosList.Clear();
            // After both dictionaries are emptied, the material panel cancels its own selection.
            MaterialSelect.OnCancelSelectClick();
        }

        public void SetUpUpgradeResult()
        {
            // Only one work animation may be pending. The count goes back down once the
            // animation ends or fails to load.
            if(_workAnimationCount <= 0)
            {
                var paraObj = new List<object>();
                // The single value 0 reaches WorkScript.Init as its first argument through
                // WorkAnimationCallback.
                paraObj.Add(0);

                // Raised before the load starts, so a second callback that arrives during the load
                // is ignored.
                _workAnimationCount++;
                ClearUpSelectDic();
                // The confirm panel is reset to the mediator's current selection before the
                // animation plays.
                SetUpUpgradeConfirm(BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem);
                var gameObject = this.gameObject;
                // WorkAnimationCallback runs when the load finishes, whether or not an object came
                // back.
                StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(gameObject, WorkAnimationCallback, paraObj, "ResourcesAB/AnimationUI/WorkAnimation", gameObject.name));
            }
        }

        public void ReturnToBase()
        {
            UpgradeResult.gameObject.SetActive(false);
        }

        /// <summary>
        /// 创建根实例
        /// </summary>
        public void CreateRoot(ItemBase selectItem)
        {
            _selectItem = selectItem;

            // A null confirm panel means the second root prefab is not loaded yet, so
            // CreateRootTwo finishes the setup once it arrives.
            if (UpgradeConfirm == null)
            {
                StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(this.gameObject,
                CreateRootTwo, _curPrefabPath + "UpgradeUIRoot2", transform.name));
            }
            else
            {
                SetUpUpgradeConfirm(selectItem);
                EnhanceListReTurnOff();
            }
        }
        #endregion

        void Start()
        {
            // Each item-added callback from the container mediator goes through SetUpUpgradeResult
            // until OnDestroy removes the handler.
            BasePlayerInfoMediator<ContainerMediator>.Instance.AddItemCallback += SetUpUpgradeResult;
            // Registers this root under its object name so that the recorder can close it through
            // DestroyAllRoot.
            UIStateRecorder.Instance.Add(new UIStateRecord(this.gameObject.name, DestroyAllRoot));
        }

        void OnDestroy()
        {
            BasePlayerInfoMediator<ContainerMediator>.Instance.AddItemCallback -= SetUpUpgradeResult;
            UIStateRecorder.Instance.Remove(this.gameObject.name);
        }

        private void WorkAnimationCallback(GameObject downloadedGameObject, List<object> paraObj)
        {
            // A failed load goes straight to the end action, so the counter is still lowered and
            // the panels are still refreshed.
            if (downloadedGameObject != null)
            {
                var beg = (int)paraObj[0];
                _workAnimation = downloadedGameObject;
                _workAnimation.GetComponent<WorkScript>().Init(beg, WorkAnimationEndaction);
            }
            else
            {
                WorkAnimationEndaction();
            }
        }

        /// <summary>
        /// Called when the animation ends or fails to load. It lowers the pending count and cleans
        /// the mediator's material items. It then gives the result panel OriginalItem and gives the
        /// confirm and source panels the mediator's current selection.
        /// </summary>
        private void WorkAnimationEndaction()
        {
            if (_workAnimation != null)
            {
                UIPrefabManager.Instance.DestroyPrefabObj(_workAnimation);
            }
            _workAnimationCount--;
            BasePlayerInfoMediator<MainUIMediator>.Instance.CleanMaterialItem();

            UpgradeResult.Init(OriginalItem);
            _finalItem = BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem;
            SetUpUpgradeConfirm(_finalItem);
            SetUpUpgradeSource(_finalItem);
        }

        /// <summary>
        /// Finds the three panels in the loaded prefab by child name and gives each a back
        /// reference to this root. On a null object it logs and returns, leaving UpgradeConfirm
        /// null, so the next CreateRoot loads the prefab again.
        /// </summary>
        private void CreateRootTwo(GameObject downloadedGameObject, List<object> paraObj)
        {
            if (downloadedGameObject == null)
            {
                Debug.LogError("[UIObjEnhaneTop.UpgradeUIRootCallback] downloadedGameObject is null. GameObject : " + this.gameObject.name);
                return;
            }
            else
            {
                MaterialSelect = downloadedGameObject.transform.Find("UpgradeUIMaterialSelect").GetComponent<UIObjMaterialSelect>();
                MaterialSelect.UpgradeRoot = this;
                UpgradeConfirm = downloadedGameObject.transform.Find("UpgradeUIUpgradeConfirm").GetComponent<UIObjUpgradeConfirm>();
                UpgradeConfirm.UpgradeRoot = this;
                UpgradeResult = downloadedGameObject.transform.Find("UpgradeResultCheck").GetComponent<UIObjUpgradeResult>();
                UpgradeResult.UpgradeRoot = this;
            }

            SetUpUpgradeConfirm(_selectItem);
            EnhanceListReTurnOff();
        }
    }
}
