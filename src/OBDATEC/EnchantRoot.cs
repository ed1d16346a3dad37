/*
 * Runs the enchant screen as a lazily loaded singleton. Callers reach it through Instance, which
 * hands out a placeholder until Init has asynchronously loaded the real UI prefab; the load
 * callback then promotes the loaded component to _instance, passes the placeholder's CloseAct
 * across and destroys the placeholder. Once started, the root listens to the container mediator's
 * pick and enchant callbacks. Each result plays a work animation, and the chosen follow-up
 * (workEndAct) runs when the animation ends, using the mediator's SelectItem and NewEnchantID. The
 * Confrim, Change, Check and SourceSelect panels are driven only through the small forwarding
 * methods.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using OBDATEC.Protocol;

namespace OBDATEC {
  public class EnchantRoot : MonoBehaviour {
    public EnchantSourceSelect SourceSelect;
    public EnchantConfrim Confrim;
    public EnchantChange Change;
    public EnchantCheck Check;
    public bool IsNeedChangeUIVisibleWhenClose = true;
    public bool IsReEnchantDone;
    [HideInInspector] public Action ReOpenEndAct;
    [HideInInspector] public Action ReturnAct;
    [HideInInspector] public Action CloseAct;
    [HideInInspector] public bool IsEnchantEnd = true;
    [HideInInspector] public int NewEnchantID;
    [HideInInspector] public int SelectSkillNumber;
    [HideInInspector] public bool IsEnchantChange;
    [HideInInspector] public bool IsEnchantPick;

    private Action _initCallback;
    private GameObject _workAnimation;

    /// <summary>
    /// Follow-up run once the work animation ends; it starts as a no-op and is put back to one
    /// after each run.
    /// </summary>
    private Action<ItemBase, int> workEndAct = (ItemBase a, int b) => { return; };

    private static EnchantRoot _instance = null;
    private static EnchantRoot _dummyInstance = null;

    public static EnchantRoot Instance {
      get {
        // Until the prefab has loaded, every caller gets the same placeholder, so anything set on
        // it before loading (such as CloseAct) must be carried over in EnchantUICallback.
        if (_instance == null) {
          if (_dummyInstance == null) {
            var go = new GameObject("EventList_dummyInstance");
            _dummyInstance = go.AddComponent<EnchantRoot>();
          }

          _dummyInstance.gameObject.SetActive(true);
          return _dummyInstance;
        } else {
          return _instance;
        }
      }
    }

    /// <summary>
    /// On the placeholder this starts the prefab load and defers the callback to EnchantUICallback.
    /// On the loaded instance it resets IsNeedChangeUIVisibleWhenClose to true and runs the
    /// callback at once, so a callback that clears the flag wins.
    /// </summary>
    public void Init(Action callback = null) {
      _initCallback = callback;
      if (_instance == null) {
        StartCoroutine(Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(gameObject, EnchantUICallback, "ResourcesAB/CommonUINew/EnchantUI", "UI Root", true));
      } else {
        IsNeedChangeUIVisibleWhenClose = true;
        if (_initCallback != null) {
          _initCallback();
        }

        // Only the loaded root hides the top UI; the placeholder never touches it.
        if (this == _instance) {
          Zenlebex.Framework.Singleton<Zenlebex.Framework.UserInputManager>.Instance.UIEvent.UIVisiable((int)UIVisibleUtility.TYPE.TopUI, false, "[EnchantRoot.Start]");
        }
      }
    }

    public void DestorySelf() {
      Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(gameObject);
    }

    public void OnReturnClick() {
      if (ReturnAct != null) {
        ReturnAct();
      }
    }

    /// <summary>
    /// The top UI is shown again only while IsNeedChangeUIVisibleWhenClose is true, so callers that
    /// restore it themselves clear this flag.
    /// </summary>
    public void OnCloseClick() {
      if (CloseAct != null) {
        CloseAct();
      }

      if (IsNeedChangeUIVisibleWhenClose) {
        Zenlebex.Framework.Singleton<Zenlebex.Framework.UserInputManager>.Instance.UIEvent.UIVisiable((int)UIVisibleUtility.TYPE.TopUI, true, "[EnchantRoot.OnDestroy]");
      }
    }

    public void ClearReturnAct() {
      ReturnAct = null;
    }

    public void SetSourceSelectAction() {
      SourceSelect.SetAction();
    }

    public void SetUpConfrim(ItemBase item) {
      // Choosing an item for confirmation drops any pending return handler, such as the one
      // EnchantSourceSelect.SetAction installed.
      ClearReturnAct();
      Confrim.Init(item);
    }

    public void TurnOnSelectList() {
      SourceSelect.TurnOnList();
    }

    public void TurnOffSelectList() {
      SourceSelect.TurnOffList();
    }

    public void SetUpSourceSelect(ItemBase item) {
      Check.Init(item);
    }

    public void EnchantReOpen(ItemBase itemBase, int enchantID) {
      Confrim.Init(itemBase);
      Change.Init(itemBase, enchantID);
    }

    #region Common

    void Start() {
      BasePlayerInfoMediator<ContainerMediator>.Instance.PickCallback += EnchantFull;
      BasePlayerInfoMediator<ContainerMediator>.Instance.PickFinishCallback += EnchantChangeFinish;
      BasePlayerInfoMediator<ContainerMediator>.Instance.EnchanCallback += EnchantSuccess;

      if (this == _instance) {
        Zenlebex.Framework.Singleton<Zenlebex.Framework.UserInputManager>.Instance.UIEvent.UIVisiable((int)UIVisibleUtility.TYPE.TopUI, false, "[EnchantRoot.Start]");
      }
      // Registered under the object's name with OnCloseClick as its close handler; OnDestroy
      // removes it by the same name.
      UIStateRecorder.Instance.Add(new UIStateRecord(gameObject.name, OnCloseClick));
    }

    /// <summary>
    /// Unsubscribes the same three handlers Start added, so a destroyed root gets no further
    /// mediator callbacks.
    /// </summary>
    void OnDestroy() {
      BasePlayerInfoMediator<ContainerMediator>.Instance.PickCallback -= EnchantFull;
      BasePlayerInfoMediator<ContainerMediator>.Instance.PickFinishCallback -= EnchantChangeFinish;
      BasePlayerInfoMediator<ContainerMediator>.Instance.EnchanCallback -= EnchantSuccess;
      UIStateRecorder.Instance.Remove(gameObject.name);
      if (this == _instance) {
        Zenlebex.Framework.Singleton<Zenlebex.Framework.UserInputManager>.Instance.UIEvent.UIVisiable((int)UIVisibleUtility.TYPE.TopUI, true, "[EnchantRoot.OnDestroy]");
      }

      if (ReOpenEndAct != null) {
        ReOpenEndAct();
      }
    }

    void EnchantSuccess(int enchantID) {
      NewEnchantID = enchantID;
      // The follow-up is chosen only when a Change panel is assigned; otherwise the no-op stays
      // and the animation still plays.
      if (Change != null) {
        workEndAct = new Action<ItemBase, int>(Confrim.InitNewItem);
      }

      PlayWorkAnimation();
    }

    void EnchantFull(int enchantID) {
      NewEnchantID = enchantID;
      if (Change != null) {
        workEndAct = new Action<ItemBase, int>(Change.Init);
      }

      PlayWorkAnimation();
    }

    void EnchantChangeFinish() {
      Confrim.InitNewItem(BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem, NewEnchantID);
    }
    #endregion

    #region Display
    private void PlayWorkAnimation() {
      // Element 0 is the animation type that WorkAnimationCallback reads back and passes to
      // WorkScript.Init.
      var paraObj = new List<System.Object>();
      paraObj.Add(0);
      StartCoroutine(Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(
                       gameObject, WorkAnimationCallback, paraObj, "ResourcesAB/AnimationUI/WorkAnimation", gameObject.name, true));
    }

    void WorkAnimationCallback(GameObject downloadedGameObject, List<object> paraObj) {
      if (downloadedGameObject != null) {
        var type = (int)paraObj[0];
        _workAnimation = downloadedGameObject;
        _workAnimation.GetComponent<WorkScript>().Init(type, WorkAnimationEndAction);
      } else {
        // If the animation prefab fails to load, the end action runs straight away so the
        // follow-up and IsEnchantEnd are still applied.
        WorkAnimationEndAction();
      }
    }

    void WorkAnimationEndAction() {
      if (_workAnimation != null) {
        Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(_workAnimation);
      }

      if (workEndAct != null) {
        workEndAct(BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem, NewEnchantID);
      }

      IsEnchantEnd = true;
      // Resetting to a no-op keeps a later animation from replaying this result's follow-up.
      workEndAct = (ItemBase itemBase, int newEnchantID) => { return; };
    }
    #endregion

    void EnchantUICallback(GameObject downloadedGameObject, List<object> paraObj) {
      if (downloadedGameObject == null) {
        Debug.LogError("[UIObjEnhaneTop.RecastUIRootCallback] downloadedGameObject is null. GameObject : " + gameObject.name);
      } else {
        _instance = downloadedGameObject.GetComponent<EnchantRoot>();
        // The close action set on the placeholder while loading goes with the callback.
        _instance.CloseAct = CloseAct;
        // _instance is now set, so this call takes Init's loaded-instance branch and hides the top
        // UI. The loaded root's own _initCallback stays null, so the placeholder's callback below
        // runs only once.
        _instance.Init();
        if (_initCallback != null) {
          _initCallback();
        }

        Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(_dummyInstance.gameObject);
      }
    }
  }
}
