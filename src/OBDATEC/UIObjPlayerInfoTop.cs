/*
 * Top bar shared by the main UI's sub-pages. It titles the page from its group name, chooses where
 * the return button goes, and shows either the bag fill or the money. It also offers a paid
 * baggage expansion. On turn-on it subscribes to container or money events depending on the group
 * and fills the labels once; on turn-off it removes all of them. The plus button checks capacity
 * and opens a purchase prompt built from mall entry 20900403. On confirm, ExpandBaggage checks
 * diamonds again, then either sends the purchase RPC or opens the diamond menu.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using static OBDATEC.Common.Const;

namespace OBDATEC
{
    public class UIObjPlayerInfoTop : UIObject
    {

        /// <summary>
        /// These two group names use the money display instead of the bag count. They are also keys
        /// in the title and return tables.
        /// </summary>
        private const string _upagradeTopNew = "UpagradeTopNew";
        private const string _maxUpTopNew = "MaxUpTopNew";
        /// <summary>
        /// Row key in the Constant table. Its Value02 is the limit checked in OnClickPlus.
        /// </summary>
        private const string _backpackNum = "Baggagenumber";
 
        public UILabel InfoLabel;
        public UILabel BagItemCountLabel;
        public GameObject ExpBoxObject;
        public GameObject TopRightSet;

        /// <summary>
        /// Both labels are found by child name in SetUpCoinPointNum and cached there.
        /// </summary>
        private UILabel _expLabel;
        private UILabel _cplabel;

        /// <summary>
        /// 设置左上icon和文字显示对应的key值.
        /// </summary>
        private static readonly Dictionary<string, string> _groupNameToLocalizeIDDict =
            new Dictionary<string, string>
            {
                {"BagPage","290"},//道具
                {"JewelryPage","291"},//宝玉
                {"JewelryItemPage","291"},
                {"AvatarPosPage","292"},//装备
                {"AvatarEquipPage","292"},
                {"SubAvatarCheckEquipPage","292"},
                {"SubAvatarEmptyCheckEquipPage","292"},
                {"SubAvatarEquipSelectPage","292"},
                {"SubAvatarEquipPage","292"},
                {"ItemSlotPage1","293"},
                {"ItemSlotPage2","293"},
                {"AwakePage","236"},//觉醒
                {"Exmemory","236"},//专属装备打造
                {"PlayerInfoPage","233"},//角色
                {"SkillInfoPage","234"},//技能
                {"SkillSlotPage1","235"},
                {"SkillSlotPage2","235"},
                {_upagradeTopNew, "297"},//升级硬币、宝石（大）
                {_maxUpTopNew,"299"},//升级硬币、宝石（最大）
                {"CommunityPage","221"},//社群
            };

        /// <summary>
        /// 设置返回按钮返回页面.
        /// </summary>
        private static readonly Dictionary<string, string> _groupNameToNextPageNameDict =
            new Dictionary<string, string>
            {
                {"AvatarEquipPage","AvatarPosPage"},
                {"JewelryItemPage","JewelryPage"},
                {"ItemSlotPage2","ItemSlotPage1"},
                {_upagradeTopNew, "EnhaneMenu"},//强化主菜单
                {_maxUpTopNew,"EnhaneMenu"},//强化主菜单
                {"SubAvatarCheckEquipPage","AvatarPosPage"},
                {"SubAvatarEmptyCheckEquipPage","AvatarPosPage"},
                {"SubAvatarEquipPage","AvatarPosPage"},
                {"SubAvatarEquipSelectPage","SubAvatarEquipPage"},
            };

        /// <summary>
        ///不需要打开右上角的页面 
        /// </summary>
        private static readonly HashSet<string> _notOpenTopRightDict =
            new HashSet<string>
            {
                "CommunityPage",
                "PlayerInfoPage",
            };
  
        public void OnReturnBtnPressed()
        {
            // The lists of the page left go first (as the tab buttons do), so a list the next page
            // opens at once stays.
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMainUIReturn();
            //销毁Item列表
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnBaseItemListDestroy();
            // Groups without an entry return to MainPage. For example, ItemSlotPage2 goes to
            // ItemSlotPage1, and BagPage goes to MainPage.
            Manager.Change(_groupNameToNextPageNameDict.ContainsKey(Manager.NowGroup)? _groupNameToNextPageNameDict[Manager.NowGroup]:"MainPage");
        }

        public void OnClosedBtnClicked()
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMainUIClose();
            //销毁Item列表
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnBaseItemListDestroy();
            Manager.Close();
        }
        public void OnClickPlus()
        {
            // At or above the limit, the player gets only a system message and no purchase prompt.
            if (BasePlayerInfoMediator<ContainerMediator>.Instance.BaggageNum >=
                BaseData<string, Constant>.Data[_backpackNum].Value02)
            {
                MessageManager.Instance.SendMessage(SystemMessageType.BaggageCanNotExpand);//背包已满
                return;
            }

            // The title, message, cost and owned diamonds shown in the prompt all come from the
            // same mall entry the purchase uses.
            InputKakinInfo popInfo = new InputKakinInfo
            {
                Title = Localization.Get("666"),
                Context =
                    string.Format(Localization.Get("SYS000956"),
                        BaseData<int, OBDATEC.Common.MallTable>.Data[20900403].GoodsCount),
                KakinData =
                    new MallTableList(BaseData<int, MallTable>.Data[20900403]),
                OwnValue = BasePlayerInfoMediator<MainUIMediator>.Instance.Diamond,
                CostValue = BaseData<int, MallTable>.Data[20900403].CurrencyValue
            };

            // ExpandBaggage runs when the player confirms the prompt.
            InputBaseController.Init(this, popInfo,
                ExpandBaggage, null,
                InputBaseController.ControllerType.KakinCheck);
        }

        /// <summary>
        /// Container callbacks are removed in OnTurnOff. OnMoneyUpdated is removed in OnTurnOff
        /// and OnDestroy.
        /// </summary>
        protected override void OnTurnOn()
        {
            // GroupName comes from the container group, so the same component behaves differently
            // per page. The two upgrade groups follow money; every other group follows item adds
            // and removals.
            switch (GroupName)
            {
                case _maxUpTopNew:
                case _upagradeTopNew:
                    {
                        BasePlayerInfoMediator<MainUIMediator>.Instance.OnMoneyUpdated += SetUpCoinPointNum;
                        SetUpCoinPointNum();
                        break;
                    }
                default:
                    {
                        // The label is filled before subscribing, so it is correct even if no item
                        // event ever arrives.
                        OnItemCountChanged();
                        BasePlayerInfoMediator<ContainerMediator>.Instance.AddItemCallback += OnItemCountChanged;
                        BasePlayerInfoMediator<ContainerMediator>.Instance.RemoveItemCallback += OnItemCountChanged;
                        break;
                    }
            }
            // Added for every group, so a baggage expansion refreshes the count on the upgrade
            // pages as well.
            BasePlayerInfoMediator<ContainerMediator>.Instance.OnExpandBaggageCallback += OnItemCountChanged;

            // Hidden only for CommunityPage and PlayerInfoPage.
            TopRightSet.SetActive(_notOpenTopRightDict.Contains(GroupName) ? false : true);
            // Groups missing from the title table get an empty title.
            InfoLabel.text = _groupNameToLocalizeIDDict.ContainsKey(GroupName) ?
                Localization.Get(_groupNameToLocalizeIDDict[GroupName]) : string.Empty;

        }

        protected override void OnTurnOff()
        {
            // All four handlers are removed whatever the group subscribed to. Removing a delegate
            // that was never added leaves the list unchanged.
            BasePlayerInfoMediator<ContainerMediator>.Instance.AddItemCallback -= OnItemCountChanged;
            BasePlayerInfoMediator<ContainerMediator>.Instance.RemoveItemCallback -= OnItemCountChanged;
            BasePlayerInfoMediator<ContainerMediator>.Instance.OnExpandBaggageCallback -= OnItemCountChanged;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMoneyUpdated -= SetUpCoinPointNum;
        }

        private void OnDestroy()
        {
            // Covers destruction without a prior turn-off, which would otherwise leave the money
            // handler on the mediator.
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMoneyUpdated -= SetUpCoinPointNum;
        }

        /// <summary>
        /// 当容器物件变化时
        /// </summary>
        private void OnItemCountChanged()
        {
            // Pages without a count label skip the update.
            if (BagItemCountLabel == null)
            {
                return;
            }
            // Shows used slots over capacity. For example, 35 items in a 50-slot bag reads 35/50.
            BagItemCountLabel.text = BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemCount(_backPackName).ToString()
                + "/" + BasePlayerInfoMediator<ContainerMediator>.Instance.BaggageNum;
        }

        private void SetUpCoinPointNum()
        {
            // The child search repeats on each call until a label named CPLabel has been found.
            if (_cplabel == null)
            {
                UILabel[] labels = GetComponentsInChildren<UILabel>();
                for (int i = 0; i < labels.Length; i++)
                {
                    if (labels[i].name == "ExpLabel")
                    {
                        _expLabel = labels[i];
                    }
                    if (labels[i].name == "CPLabel")
                    {
                        _cplabel = labels[i];
                    }
                }
            }

            _cplabel.text = BasePlayerInfoMediator<MainUIMediator>.Instance.Money.ToString();
        }

        private void ExpandBaggage(string msg)
        {
            // Checked again at confirm time, against the same cost the prompt showed.
            if (BasePlayerInfoMediator<MainUIMediator>.Instance.Diamond >=
                BaseData<int, MallTable>.Data[20900403].CurrencyValue)
            {
                // Metaps数据回传
                MetapsController.Instance.AddTrackSpend(MetapsController.SpendCategory.Service,
                    ((KakinService) 20900403).ToString(),
                    BaseData<int, MallTable>.Data[20900403].CurrencyValue);
                // 回传结束

                long[] param = new long[1];
                // The RPC's single parameter is the BaggageSize service value, widened to long.
                param[0] = (int) KakinService.BaggageSize;
                JsonData BuyTime = new JsonData();
                MainPlayerInfoComponent.Current.PlayerInfo.SendRPC((byte) RPCName.ServerGetItemKakinScroll,
                    ((int)GameChargeCmd.Cmd), param, BuyTime.ToJson());
            }
            else
            {
                // If the player is short of diamonds, the diamond menu opens instead of the
                // purchase.
                BasePlayerInfoMediator<MainUIMediator>.Instance.OpenDiamondMenu();
            }
        }


    }
}
