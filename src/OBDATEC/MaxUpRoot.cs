/*
 * Serves as the hub of the max-up screen and links its panels: source selection, source check,
 * confirm, material select and result. Panels call into it to hand items on, for example from the
 * source check to the confirm panel, or a picked material from the material list to the confirm
 * cell. When the container mediator reports an item removed, the root loads a work animation and,
 * once that ends, shows the result and rebuilds the confirm panel. The root subscribes to mediator
 * events in Start and unsubscribes in OnDestroy. It also registers with UIStateRecorder under its
 * object name, so a leave from outside destroys the whole prefab.
 */
using Zenlebex.Framework;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
    public class MaxUpRoot : MonoBehaviour
    {
        public MaxUpSourceSelect SourceSelect;

        public MaxUpSourceCheck SourceCheck;

        public MaxUpSourceConfrim SourceConfrim;

        public MaxUpMaterialSelect MaterialSelect;

        public MaxUpResult Result;

        /// <summary>
        /// The item passed to the result panel when the work animation ends.
        /// </summary>
        [HideInInspector]
        public ItemBase BaseItem;

        /// <summary>
        /// Instantiated work-animation object, destroyed when the animation finishes.
        /// </summary>
        private GameObject _workAnimation;

        /// <summary>
        /// Destroys the root prefab object, which holds every max-up panel.
        /// </summary>
        public void DestroyAllRoot()
        {
            Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(base.gameObject, false);
        }

        public void SourceSelectListTurnOff()
        {
            SourceSelect.TurnOffList();
        }

        public void SetUpMaxUpSource(ItemBase item)
        {
            SourceCheck.Init(item);
        }

        public void SetUpMaxUpConfrim(ItemBase item)
        {
            SourceConfrim.Init(item);
        }

        public void SourceListReTurnOn()
        {
            SourceSelect.TurnOnList();
        }

        public void MaterialSelectListTurnOn()
        {
            MaterialSelect.Init();
        }

        public void SetUpCellSet(ItemBase item)
        {
            SourceConfrim.SetUpCellSet(item);
        }

        /// <summary>
        /// The first parameter, 0, is read back in WorkAnimationCallback as the work type.
        /// </summary>
        public void SetMaxUpResult()
        {
            System.Collections.Generic.List<object> animationParams = new System.Collections.Generic.List<object>();
            animationParams.Add(0);
            StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(base.gameObject, WorkAnimationCallback, animationParams, "ResourcesAB/AnimationUI/WorkAnimation", base.gameObject.name, true));
        }

        private void Start()
        {
            // An item removal from the container is treated as the end of a max-up and starts the
            // result sequence.
            BasePlayerInfoMediator<ContainerMediator>.Instance.RemoveItemCallback += SetMaxUpResult;
            // The top bar's close and return leave the page from any panel (the source list,
            // which also takes the root down, is gone once the confirm panel opens).
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMainUIClose += DestroyAllRoot;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMainUIReturn += DestroyAllRoot;
            // Registered under this object's name; OnDestroy removes the entry by the same name.
            UIStateRecorder.Instance.Add(new UIStateRecord(base.gameObject.name, DestroyAllRoot));
        }

        /// <summary>
        /// Each subscription made in Start is removed here, so a destroyed root receives no later
        /// events.
        /// </summary>
        private void OnDestroy()
        {
            BasePlayerInfoMediator<ContainerMediator>.Instance.RemoveItemCallback -= SetMaxUpResult;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMainUIClose -= DestroyAllRoot;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMainUIReturn -= DestroyAllRoot;
            UIStateRecorder.Instance.Remove(base.gameObject.name);
        }

        private void WorkAnimationCallback(GameObject downloadedGameObject, System.Collections.Generic.List<object> paraObj)
        {
            if (downloadedGameObject != null)
            {
                // paraObj is the list built in SetMaxUpResult, so index 0 holds the boxed work
                // type.
                int workType = (int)paraObj[0];
                _workAnimation = downloadedGameObject;
                _workAnimation.GetComponent<WorkScript>().Init(workType, WorkAnimationEndaction);
            }
            else
            {
                // When the animation fails to load, the end action runs at once, so the result is
                // still shown.
                WorkAnimationEndaction();
            }
        }

        /// <summary>
        /// The material selection is cleared before the result opens. The confirm panel is then
        /// rebuilt from the mediator's selected item, so it reflects the changed equip.
        /// </summary>
        private void WorkAnimationEndaction()
        {
            if (_workAnimation != null)
            {
                Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(_workAnimation, false);
            }
            BasePlayerInfoMediator<MainUIMediator>.Instance.CleanMaterialItem();
            Result.Init(BaseItem);
            SetUpMaxUpConfrim(BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem);
        }
    }
}
