/*
 * Runs the options menu. Open fills the version label, connects the buttons, and prepares the
 * "others" sub-page. The camera switches change AvatarHelper flags and save them in PlayerPrefs.
 * Other buttons ask to change channel, open the serial code page, or confirm a return to character
 * select. Each button in OthersPageBtns that has a matching entry in OtherButtonSettings gets a
 * UIOptionAnnounceButton, which opens its own announcement page.
 */
using UnityEngine;
using System.Collections.Generic;

using System;
using OBDATEC.Common;

using OBDATEC.Protocol;
using Zenlebex.Framework.SyncEntityFramework;

namespace OBDATEC
{
    public class OptionMainMenu : MenuPage
    {
        /// <summary>
        /// These are the PlayerPrefs keys for the two camera switches. They are saved as 1 for on
        /// and 0 for off.
        /// </summary>
        private const string IsCameraAutoTarget = "IsCameraAutoTarget";
        private const string IsCameraAutoAdjust = "IsCameraAutoAdjust";

        public UIVolumnTuner BGM;
        public UIVolumnTuner SE;
        public UIVolumnTuner Voice;

        public UILabel CameraAutoTargetLabel;
        public UILabel CameraAutoAjustLabel;
        public UIButton CameraAutoTargetBtn;
        public UIButton CameraAutoAjustBtn;

        public UIButton SwitchChannelBtn;
        public UIButton SerialCodeBtn;
        public UIButton OthersBtn;
        public UIButton BackToCharactersBtn;
        public UIButton OthersPageCloseBtn;
        public GameObject OthersPage;
        public UIPlayTween OthersPageTween;    

        private GameObject AutoTargetOn;
        private GameObject AutoTargetOff;
        private GameObject AutoAdjustOn;
        private GameObject AutoAdjustOff;

        public List<UIButton> OthersPageBtns = new List<UIButton>();
        /// <summary>
        /// Each setting is matched by index to the button at the same index in OthersPageBtns.
        /// </summary>
        public List<UIOptionAnnounceButton.ButtonSetting> OtherButtonSettings = new List<UIOptionAnnounceButton.ButtonSetting>();

        public override void Open(int depth, OnReturn evt)
        {
            base.Open(depth, evt);
            
            InitLabels();
            InitButtons();
            InitOthersPage();
        }
        
        public void OnReturn()
        {
            OnClickReturn();
        }
        
        protected override void OnClickReturn()
        {
            // Any StateController still held is played, released and cleared before the base
            // return runs.
            if (null != StateController)
            {
                StateController.Play(true);
                StateController.Release();
                StateController = null;
            }
            base.OnClickReturn();
        }
        
        private void ReturnResult(bool isReturn)
        {
            // Called by the confirmation dialog from BackToCharSelect. Only a confirmed choice
            // goes back to avatar creation.
            if (isReturn)
            {
                LoginController.Instance.OnReturnCreateAvatar();
            }
        }
        
        private void ChangeServerFlow()
        {
            // Does nothing while the page is animating or while no current player exists.
            if(IsAnimationing ||
            MainPlayerInfoComponent.Current == null || MainPlayerInfoComponent.Current.Info == null)  return;
            OBDATEC.ClientPlugin.PlayerInfo pi = MainPlayerInfoComponent.Current.Info as OBDATEC.ClientPlugin.PlayerInfo;
            
            // A channel change is refused during a match or on a battle map, and the player sees a
            // message.
            if(pi.CurMatchData != null || Zenlebex.Framework.SceneManager.Instance.IsBattleMap())
            {
                MessageManager.Instance.SendMessage(SystemMessageType.CannotTelePortInQuestState);
                return;
            }

            pi.SendRPCRequestTeleportMenu();
        }
        
        private void OpenSerialCode()
        {
            if(IsAnimationing) return;

            ChangeTo("SerialNumber", "OptionSerial", null);
        }

        private void OpenFAQ()
        {
            if (IsAnimationing) return;
            ChangeTo("FAQ", "OptionFAQ", null);
        }
        
        private void BackToCharSelect()
        {
            if(IsAnimationing) return;

            // Asks for confirmation first. ReturnResult acts on the answer.
            Message2ButtonManager.Instance.Init("976", "704", ReturnResult ,string.Empty);
        }
        
        private void SwitchOthersPage()
        {
            // When the page closes, hiding is put off until the reverse tween finishes. When it
            // opens, the pending handlers are cleared so an old close cannot hide it again, then
            // the page is shown before the forward tween plays.
            if(OthersPage.activeSelf)
            {
                OthersPageTween.onFinished.Add(new EventDelegate(SetOthersPageActive));
                OthersPageTween.Play(false);
            }
            else
            {
                OthersPageTween.onFinished.Clear();
                SetOthersPageActive();
                OthersPageTween.Play(true);
            }
        }
        
        private void SetOthersPageActive()
        {
            OthersPage.SetActive(!OthersPage.activeSelf);
        }
        
        private void SwitchAutoTarget()
        {
            // Flips the current flag, stores the new value, and updates the ON and OFF markers to
            // match.
            bool isAutoTarget = !AvatarHelper.Instance.IsLookNextMob;
            AvatarHelper.Instance.IsLookNextMob = isAutoTarget;
            PlayerPrefs.SetInt(IsCameraAutoTarget, isAutoTarget ? 1 : 0);
            UpdateAutoTargetBtns(isAutoTarget);        
        }

        private void SwitchAutoAdjust()
        {
            bool isAutoAdjust = !AvatarHelper.Instance.IsFollowCameraBattle;
            AvatarHelper.Instance.IsFollowCameraBattle = isAutoAdjust;
            PlayerPrefs.SetInt(IsCameraAutoAdjust, isAutoAdjust ? 1 : 0);
            UpdateAutoAdjustBtns(isAutoAdjust);        
        }

        private void UpdateAutoTargetBtns(bool isAutoTarget)
        {
            AutoTargetOn.SetActive(isAutoTarget);
            AutoTargetOff.SetActive(!isAutoTarget);
        }

        private void UpdateAutoAdjustBtns(bool isAutoAdjust)
        {
            AutoAdjustOn.SetActive(isAutoAdjust);
            AutoAdjustOff.SetActive(!isAutoAdjust);
        }

        private void InitLabels()
        {
            UILabel[] LablesInChild = GetComponentsInChildren<UILabel>(true);
            for(int i=0;i<LablesInChild.Length;i++)
            {
                if(LablesInChild[i].name == "Label706")
                {
                    // Fills the localized "706" format with the version written as
                    // "VersionID.FixVersionID".
                    LablesInChild[i].text = string.Format(Localization.Get("706"), ConfigManager.VersionID + "." + ConfigManager.FixVersionID);
                }
            }
        }

        private void InitButtons()
        {
            EventDelegate.Add(CameraAutoTargetBtn.onClick, SwitchAutoTarget);
            EventDelegate.Add(CameraAutoAjustBtn.onClick, SwitchAutoAdjust);
            EventDelegate.Add(SwitchChannelBtn.onClick, ChangeServerFlow);
            EventDelegate.Add(SerialCodeBtn.onClick, OpenSerialCode);
            EventDelegate.Add(OthersBtn.onClick, SwitchOthersPage);
            EventDelegate.Add(BackToCharactersBtn.onClick, BackToCharSelect);
            EventDelegate.Add(OthersPageCloseBtn.onClick, SwitchOthersPage);
            
            // Each camera button must have "ON" and "OFF" children. The one that is shown follows
            // the live AvatarHelper flags.
            AutoTargetOn  = CameraAutoTargetBtn.transform.Find("ON").gameObject;
            AutoTargetOff  = CameraAutoTargetBtn.transform.Find("OFF").gameObject;
            AutoAdjustOn  = CameraAutoAjustBtn.transform.Find("ON").gameObject;
            AutoAdjustOff  = CameraAutoAjustBtn.transform.Find("OFF").gameObject;
            
            UpdateAutoTargetBtns(AvatarHelper.Instance.IsLookNextMob);
            UpdateAutoAdjustBtns(AvatarHelper.Instance.IsFollowCameraBattle);
        }

        private void InitOthersPage()
        {
            if (!OthersPage)
            {
                Debug.LogError("OthersPage NOT set!");
                return;
            }
            // The others page starts hidden, so the first SwitchOthersPage call takes the opening
            // branch.
            OthersPage.SetActive(false);

            for (int i = 0; i < OthersPageBtns.Count; i++)
            {
                // Buttons beyond the number of settings get no announce component and do nothing.
                if (i < OtherButtonSettings.Count)
                {
                    // The new component's Start finds its own label and button, and that completes
                    // the setup that SetData begins.
                    UIOptionAnnounceButton annouceBtn = OthersPageBtns[i].gameObject.AddComponent<UIOptionAnnounceButton>();
                    annouceBtn.SetData(this, OtherButtonSettings[i]);
                }
            }
        }
    }
}
