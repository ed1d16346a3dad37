/*
 * Top bar of the main page. It shows the player's level, name, guild and class icon, and opens the
 * option menu. Each turn-on refreshes the labels from the current player info. The option button
 * builds a MenuPage on a new GameObject and moves the manager to its empty group. Further opens
 * stay blocked until the menu reports closing through CloseOptionEvent.
 */
using Zenlebex.Framework.Logging;
using UnityEngine;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;

namespace OBDATEC
{
    public class UIObjMainPageTopInfo : UIObject
    {
        /// <summary>玩家姓名Label</summary>
        public UILabel NameLabel;
        /// <summary>玩家工会Label</summary>
        public UILabel ClassLabel;
        /// <summary>玩家等级Label</summary>
        public UILabel LevelLabel;
        /// <summary>主页右上职业相关的Icon</summary>
        public UISprite CareerSprite;

        /// <summary>是否开启设置按钮</summary>
        private bool _isCanOpenOption = true;

      
        //关闭按钮调用
        public void OnClosePressed()
        {
            Manager.Close();
        }

        /// <summary>
        /// 开启设置页面调用事件
        /// </summary>
        public void OnClickOptionBtn()
        {
            // The flag stays false from the open until CloseOptionEvent receives true, so repeated
            // clicks create only one menu.
            if (_isCanOpenOption)
            {
                GameObject optionGameObj = new GameObject();
                MenuPage menuPageCtrl = optionGameObj.AddComponent<MenuPage>();
                Manager.ReturnGroup = Manager.StartGroup;
                Manager.Change(Manager.EmptyGroup);
                // The state controller is given this page's manager, so the menu works on the same
                // groups the bar just left.
                menuPageCtrl.StateController = new UIStateController(BillboardEntryPoint.UIGroupManager
                    , null, Manager, null, null);
                _isCanOpenOption = false;
                menuPageCtrl.Evt += CloseOptionEvent;
                menuPageCtrl.ChangeTo("OptionMainMenu", "OptionMainMenu", null);
            }
        }

        protected override void OnTurnOn()
        {
            RefreshPlayerInfo();
        }
        protected override void OnTurnOff()
        {

        }

        /// <summary>刷新右上冒险者等级、姓名</summary>
        private void RefreshPlayerInfo()
        {
            if (MainPlayerInfoComponent.IsCurrentNull())
            {
                CommonLogger.Error("[UIObjMainPageTopInfo.RefreshPlayerInfo] MainPlayerInfoComponent is null");
            }
            var playerInfo = MainPlayerInfoComponent.Current.Info as PlayerInfo;
            // A null Info, or an Info of another type, stops the refresh before any label changes.
            if (playerInfo == null)
            {
                CommonLogger.Error("[UIObjMainPageTopInfo.RefreshPlayerInfo] PlayerInfo is null");
                return;
            }
            
            
            // Each display field is optional, and unassigned ones are skipped.
            if (LevelLabel != null)
            {
                LevelLabel.text = playerInfo.PlayerLevel.ToString();
            }

            if (NameLabel != null)
            {
                NameLabel.text = playerInfo.PlayerName;
            }
            if (ClassLabel != null)
            {
                // An empty or null guild name shows localized text 1032 instead.
                ClassLabel.text = string.IsNullOrEmpty(playerInfo.GuildName) ? Localization.Get("1032") : playerInfo.GuildName;
            }
            if (CareerSprite != null)
            {
                // Only Mage and Warrior set an icon. Any other class keeps whichever sprite was
                // last shown.
                var playerClass = (PlayerClass) playerInfo.PlayerClass;
                if (playerClass == PlayerClass.Mage)
                {
                    CareerSprite.spriteName = _careerIconNameDark;
                }
                else if (playerClass == PlayerClass.Warrior)
                {
                    CareerSprite.spriteName = _careerIconNameLight;
                }  
            }
        }
        /// <summary>调用回调</summary>
        private void CloseOptionEvent(bool isClose)
        {
            // Only a true close re-enables the option button. A false value leaves it locked.
            if (isClose)
            {
                _isCanOpenOption = true;
            }
        }

    }
}
