/*
 * Drives the item-selection page of the enchant screen. TurnOnList loads the item page prefab
 * under this object, and BegPageCallback attaches and configures an EnchantSourceSelectList on the
 * result. Start wires the money label to the mediator and adds a close handler to Root.CloseAct.
 * Both close and return play the tween backwards and tear down the item list, then destroy the
 * root when the tween finishes. Return also switches the group manager to its return group.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using OBDATEC.Common;

namespace OBDATEC {
  public class EnchantSourceSelect : MonoBehaviour {
    private const string _begPrefabLocal = "ResourcesAB/CommonUINew/BaseItemPage";
    public EnchantRoot Root;
    public UILabel OwnMoney;

    private EnchantSourceSelectList _sourceList;
    public PlayTweenController TweenController;

    public void TurnOnList() {
      StartCoroutine(Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(
                       gameObject, BegPageCallback, _begPrefabLocal, gameObject.name, true));
      SetUpCoinPointNum();
      Zenlebex.Framework.Singleton<Zenlebex.Framework.UserInputManager>.Instance.UIEvent.UIVisiable((int)UIVisibleUtility.TYPE.TopUI, false, "[EnchantRoot.OnDestroy]");
    }

    public void SetAction() {
      // EnchantRoot.SetUpConfrim clears this handler, so it lasts only until an item is picked for
      // confirmation.
      Root.ReturnAct = ReturnAct;
    }

    public void TurnOffList() {
      BasePlayerInfoMediator<MainUIMediator>.Instance.OnBaseItemListDestroy();
    }

    void Start() {
      TurnOnList();
      SetAction();

      if (TweenController != null) {
        TweenController.PlayTweeners(true);
      }

      BasePlayerInfoMediator<MainUIMediator>.Instance.OnMoneyUpdated += SetUpCoinPointNum;
      // Added with +=, so any CloseAct already on the root still runs. When TweenController is
      // null, closing neither plays a tween nor destroys the root.
      Root.CloseAct += delegate() {
        if (TweenController != null) {
          // Deactivation and destruction wait for the reverse tween to finish so the closing
          // animation can play to its end.
          TweenController.SetOnFinishedEvent(delegate() {
            gameObject.SetActive(false);
            Root.DestorySelf();
            if (BasePlayerInfoMediator<MainUIMediator>.Instance.GroupManager != null) {
              BasePlayerInfoMediator<MainUIMediator>.Instance.GroupManager.Close();
            }
          });
          BasePlayerInfoMediator<MainUIMediator>.Instance.OnBaseItemListDestroy();
          TweenController.PlayTweeners(false);
        }
      };
    }

    void OnDestroy() {
      BasePlayerInfoMediator<MainUIMediator>.Instance.OnMoneyUpdated -= SetUpCoinPointNum;
    }

    void ReturnAct() {
      if (TweenController != null) {
        // Unlike close, return switches to GroupManager.ReturnGroup before the root is destroyed.
        TweenController.SetOnFinishedEvent(delegate() {
          gameObject.SetActive(false);
          if (BasePlayerInfoMediator<MainUIMediator>.Instance.GroupManager != null) {
            BasePlayerInfoMediator<MainUIMediator>.Instance.GroupManager.Change(BasePlayerInfoMediator<MainUIMediator>.Instance.GroupManager.ReturnGroup);
          }
          Root.DestorySelf();
        });
        BasePlayerInfoMediator<MainUIMediator>.Instance.OnBaseItemListDestroy();
        TweenController.PlayTweeners(false);
      }
    }

    void BegPageCallback(GameObject downloadedGameObject, List<object> paraObj) {
      if (downloadedGameObject != null) {
        // The list is configured before it turns on: decoration items from the bag page,
        // single-choice filter, and a link back to Root for the selection callbacks.
        _sourceList = downloadedGameObject.AddComponent<EnchantSourceSelectList>();
        _sourceList.ListFilterUIType = FilterUIType.EnhanceSelectList;
        _sourceList.ListType = ItemFilterType.Decoration;
        _sourceList.CurPageType = PageType.BegPage;
        _sourceList.CurFilterClickType = FilterClickType.Single;
        _sourceList.Root = Root;
      } else {
        Debug.LogError("[MaxUpSourceSelect.BegPageCallback] downloadedGameObject is null. GameObject : " + gameObject.name);
      }
    }

    void SetUpCoinPointNum() { OwnMoney.text = BasePlayerInfoMediator<MainUIMediator>.Instance.Money.ToString(); }
  }
}
