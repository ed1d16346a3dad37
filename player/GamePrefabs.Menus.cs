// The menus' prefabs as their prefab files would hold them: the option menu and its pages (serial
// code, FAQ, GM report, announcements), the news web view, the premium shop page and the debug
// command window. Objects are named as the pages' code finds them.
using System.Collections.Generic;
using System.Reflection;
using OBDATEC;
using UnityEngine;
using Zenlebex.Framework;

namespace Player
{
    public static partial class GamePrefabs
    {
        private const string CommonUINew = "ResourcesAB/CommonUINew/";

        private static void RegisterMenus()
        {
            // The option menu (OptionMainMenu): volume sliders, the two camera switches with their
            // ON/OFF marks, the buttons, and the "others" page whose buttons open the FAQ and an
            // announcement.
            Resources.AddPrefab(CommonUINew + "OptionMainMenu", root =>
            {
                OptionMainMenu menu = root.AddComponent<OptionMainMenu>();
                menu.BGM = MenusVolume(root, "BGM", UIVolumnTuner.SoundType.BGM);
                menu.SE = MenusVolume(root, "SE", UIVolumnTuner.SoundType.SE);
                menu.Voice = MenusVolume(root, "Voice", UIVolumnTuner.SoundType.Voice);
                menu.CameraAutoTargetBtn = MenusButton(root, "CameraAutoTarget");
                menu.CameraAutoAjustBtn = MenusButton(root, "CameraAutoAdjust");
                foreach (UIButton button in new[] { menu.CameraAutoTargetBtn, menu.CameraAutoAjustBtn })
                {
                    Child(button.gameObject, "ON");
                    Child(button.gameObject, "OFF");
                }
                menu.CameraAutoTargetLabel = Child(menu.CameraAutoTargetBtn.gameObject, "Title").AddComponent<UILabel>();
                menu.CameraAutoAjustLabel = Child(menu.CameraAutoAjustBtn.gameObject, "Title").AddComponent<UILabel>();
                menu.SwitchChannelBtn = MenusButton(root, "SwitchChannel");
                menu.SerialCodeBtn = MenusButton(root, "SerialCode");
                menu.OthersBtn = MenusButton(root, "Others");
                menu.BackToCharactersBtn = MenusButton(root, "BackToCharacters");
                MenusButton(root, "ReturnButton");
                menu.OthersPage = Child(root, "OthersPage");
                menu.OthersPageTween = menu.OthersPage.AddComponent<UIPlayTween>();
                menu.OthersPageCloseBtn = MenusButton(menu.OthersPage, "OthersPageClose");
                menu.OthersPageBtns = new List<UIButton> { MenusButton(menu.OthersPage, "FAQ"), MenusButton(menu.OthersPage, "Notice") };
                menu.OtherButtonSettings = new List<UIOptionAnnounceButton.ButtonSetting>
                {
                    new UIOptionAnnounceButton.ButtonSetting("1151", "FAQ", "OptionFAQ", null),
                    new UIOptionAnnounceButton.ButtonSetting("1152", "AnnouncementCommonPage", "OptionAnnouncement", new[] { "1153-1" }),
                };
                foreach (UIButton button in menu.OthersPageBtns)
                {
                    Child(button.gameObject, "Title").AddComponent<UILabel>();
                }
            });

            // The serial code page: the typed code in "Label625", the decision button.
            Resources.AddPrefab(CommonUINew + "SerialNumber", root =>
            {
                root.AddComponent<OptionSerial>();
                Child(root, "Label625").AddComponent<UILabel>();
                MenusButton(root, "DecisionButton");
                MenusButton(root, "PrePageButton");
            });

            // The FAQ page: its decision button leads to the GM report form.
            Resources.AddPrefab(CommonUINew + "FAQ", root =>
            {
                root.AddComponent<OptionFAQ>();
                MenusButton(root, "DecisionButton");
                MenusButton(root, "PrePageButton");
            });

            // The GM report form: the player's name, the category list, mail/title/content inputs,
            // check and revise, send and rules buttons.
            Resources.AddPrefab(CommonUINew + "GMReport", root =>
            {
                root.AddComponent<OptionGMReport>();
                Child(root, "PlayerName").AddComponent<UILabel>();
                Child(root, "Popup List").AddComponent<UIPopupList>();
                foreach (string name in new[] { "Input1", "Input2", "Input3" })
                {
                    Child(root, name).AddComponent<UIInput>();
                }
                foreach (string name in new[] { "Checkbutton", "Infobutton", "Revisebutton", "Sendbutton", "PrePageButton" })
                {
                    MenusButton(root, name);
                }
            });

            // An announcement page: a title and a table of text copied from a hidden label.
            Resources.AddPrefab(CommonUINew + "AnnouncementCommonPage", root =>
            {
                OptionAnnouncement page = root.AddComponent<OptionAnnouncement>();
                UITable table = Child(root, "Table").AddComponent<UITable>();
                UILabel content = Child(root, "Content").AddComponent<UILabel>();
                content.gameObject.SetActive(false);
                MenusField(page, "_title", Child(root, "Title").AddComponent<UILabel>());
                MenusField(page, "_scrollView", root.AddComponent<UIScrollView>());
                MenusField(page, "_table", table);
                MenusField(page, "_contentPrefab", content);
                MenusButton(root, "PrePageButton");
            });

            // The news page's web view, with its frame.
            Resources.AddPrefab(CommonUINew + "WebViewController", root =>
            {
                WebViewController view = root.AddComponent<WebViewController>();
                view.InfoBK = Child(root, "InfoBK").AddComponent<UISprite>();
                view.Title = Child(root, "Title").AddComponent<UILabel>();
            });
        }

        /// <summary>A named child with a button and its collider.</summary>
        private static UIButton MenusButton(GameObject parent, string name)
        {
            GameObject go = Child(parent, name);
            go.AddComponent<BoxCollider>();
            return go.AddComponent<UIButton>();
        }

        /// <summary>A volume slider: title, max label, the slider and its thumb, both listening for presses.</summary>
        private static UIVolumnTuner MenusVolume(GameObject parent, string name, UIVolumnTuner.SoundType type)
        {
            GameObject go = Child(parent, name);
            UIVolumnTuner tuner = go.AddComponent<UIVolumnTuner>();
            UISlider slider = Child(go, "Slider").AddComponent<UISlider>();
            slider.gameObject.AddComponent<UIEventListener>();
            slider.thumb = Child(slider.gameObject, "Thumb").transform;
            slider.thumb.gameObject.AddComponent<UIEventListener>();
            MenusField(tuner, "_title", Child(go, "Title").AddComponent<UILabel>());
            MenusField(tuner, "_max", Child(go, "Max").AddComponent<UILabel>());
            MenusField(tuner, "slideBar", slider);
            MenusField(tuner, "_soundType", type);
            return tuner;
        }

        /// <summary>Sets a serialized (non-public) inspector field.</summary>
        private static void MenusField(object component, string name, object value)
        {
            component.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
        }
    }
}
