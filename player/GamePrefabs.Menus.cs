// The menus' prefabs as their prefab files would hold them: the option menu and its pages (serial
// code, FAQ, GM report, announcements), the news web view, the debug command window, the premium
// shop (page, list row, confirm dialog, gacha draw and its clips, gift box), an NPC's store
// (talker, goods list, item page, count dialog, result), and the server and channel picker.
// Objects are named as the pages' code finds them.
using System.Collections.Generic;
using OBDATEC;
using UnityEngine;
using Zenlebex.Framework;

namespace Player
{
    public static partial class GamePrefabs
    {
        /// <summary>
        /// The path ends in a slash, so a prefab name joins straight on: CommonUINew + "FAQ" gives
        /// "ResourcesAB/CommonUINew/FAQ". The debug window, the gacha draw and its clips are
        /// registered under other roots, spelled out in full at their calls.
        /// </summary>
        private const string CommonUINew = "ResourcesAB/CommonUINew/";

        /// <summary>
        /// Registers the shop, store and server picker prefabs first, then the option menu and its
        /// pages. Each registration pairs a path with a builder that adds components and fills
        /// fields. Several strings in the option menu equal prefab names and component types
        /// registered here, so those names have to change together.
        /// </summary>
        private static void RegisterMenus()
        {
            RegisterShops();
            RegisterStore();
            RegisterChangeServer();
            // The option menu (OptionMainMenu): volume sliders, the two camera switches with their
            // titles and ON/OFF marks, the buttons with their captions, and the "others" page whose
            // buttons open the FAQ and an announcement.
            Resources.AddPrefab(CommonUINew + "OptionMainMenu", root =>
            {
                // Every field the menu reads is assigned from an object built in this builder. The
                // menu itself sits on the root, so all children below are reached from the same
                // object.
                OptionMainMenu menu = root.AddComponent<OptionMainMenu>();
                // The child name also picks the slider's title key in MenusVolume: "BGM" is
                // captioned OPTION_BGM and "Voice" OPTION_VOICE. Renaming a child therefore
                // changes its caption key too.
                menu.BGM = MenusVolume(root, "BGM", UIVolumnTuner.SoundType.BGM);
                menu.SE = MenusVolume(root, "SE", UIVolumnTuner.SoundType.SE);
                menu.Voice = MenusVolume(root, "Voice", UIVolumnTuner.SoundType.Voice);
                menu.CameraAutoTargetBtn = Button(root, "CameraAutoTarget");
                menu.CameraAutoAjustBtn = Button(root, "CameraAutoAdjust");
                // Both camera switches get the same two state children, "ON" and "OFF", directly
                // under the button object. No field holds these children, so they exist only under
                // those names.
                foreach (UIButton button in new[] { menu.CameraAutoTargetBtn, menu.CameraAutoAjustBtn })
                {
                    Child(button.gameObject, "ON");
                    Child(button.gameObject, "OFF");
                }
                // The titles are children of the switch buttons, so they can only be built after
                // the buttons exist. Caption hands back the label it was given, which lets the
                // field be assigned in the same statement.
                menu.CameraAutoTargetLabel = Caption(Child(menu.CameraAutoTargetBtn.gameObject, "Title").AddComponent<UILabel>(), "OPTION_AUTO_TARGET");
                menu.CameraAutoAjustLabel = Caption(Child(menu.CameraAutoAjustBtn.gameObject, "Title").AddComponent<UILabel>(), "OPTION_AUTO_ADJUST");
                // Each captioned button gets its key on its own "Label" child. Plain numbers and
                // OPTION_ names are both passed through unchanged as keys.
                menu.SwitchChannelBtn = MenusCaptioned(root, "SwitchChannel", "605");
                menu.SerialCodeBtn = MenusCaptioned(root, "SerialCode", "OPTION_SERIAL_CODE");
                menu.OthersBtn = MenusCaptioned(root, "Others", "OPTION_OTHERS");
                menu.BackToCharactersBtn = MenusCaptioned(root, "BackToCharacters", "704");
                // The return button is built, but its result is dropped and no field holds it.
                Button(root, "ReturnButton");
                // The others page's close button and its two page buttons hang under the page
                // object rather than the root. They therefore show and hide with the page.
                menu.OthersPage = Child(root, "OthersPage");
                menu.OthersPageTween = menu.OthersPage.AddComponent<UIPlayTween>();
                menu.OthersPageCloseBtn = Button(menu.OthersPage, "OthersPageClose");
                // FAQ is first and Notice second. The settings list below holds its entries in the
                // same order, FAQ first and the announcement second.
                menu.OthersPageBtns = new List<UIButton> { Button(menu.OthersPage, "FAQ"), Button(menu.OthersPage, "Notice") };
                // In each setting, the second and third strings equal a prefab name and a page
                // component registered in this method: "FAQ" with OptionFAQ, and
                // "AnnouncementCommonPage" with OptionAnnouncement. Only the announcement entry
                // passes a key array; the FAQ entry passes null.
                menu.OtherButtonSettings = new List<UIOptionAnnounceButton.ButtonSetting>
                {
                    new UIOptionAnnounceButton.ButtonSetting("FAQ_TITLE", "FAQ", "OptionFAQ", null),
                    new UIOptionAnnounceButton.ButtonSetting("1152", "AnnouncementCommonPage", "OptionAnnouncement", new[] { "1153-1" }),
                };
                // Each page button gets an empty "Title" label. Unlike the option buttons above,
                // no caption key is given for these titles here.
                foreach (UIButton button in menu.OthersPageBtns)
                {
                    Child(button.gameObject, "Title").AddComponent<UILabel>();
                }
            });

            // The serial code page: the input box, which shows the typed code on its label
            // "Label625", the decision button.
            Resources.AddPrefab(CommonUINew + "SerialNumber", root =>
            {
                // No field of OptionSerial is assigned here, so its parts exist only under their
                // child names.
                root.AddComponent<OptionSerial>();
                GameObject input = Child(root, "Input");
                // NGUI delivers taps through colliders, so the input needs one to take focus and
                // receive typing.
                input.AddComponent<BoxCollider>();
                // The typed text lands on "Label625" because that label is set as the input's own
                // label.
                input.AddComponent<UIInput>().label = Child(input, "Label625").AddComponent<UILabel>();
                Button(root, "DecisionButton");
                Button(root, "PrePageButton");
            });

            // The FAQ page: its title and questions with their answers (labels named "<key>Label",
            // which the page fills); its decision button leads to the GM report form.
            Resources.AddPrefab(CommonUINew + "FAQ", root =>
            {
                root.AddComponent<OptionFAQ>();
                // Each key yields a child named the key plus "Label": "FAQ_Q1" gives
                // "FAQ_Q1Label". Seven keys make seven labels, the title and three question and
                // answer pairs.
                foreach (string key in new[] { "FAQ_TITLE", "FAQ_Q1", "FAQ_A1", "FAQ_Q2", "FAQ_A2", "FAQ_Q3", "FAQ_A3" })
                {
                    Child(root, key + "Label").AddComponent<UILabel>();
                }
                // The contact caption is nested under the decision button, so its path is
                // DecisionButton/FAQ_CONTACTLabel rather than sitting beside the other labels.
                Child(Button(root, "DecisionButton").gameObject, "FAQ_CONTACTLabel").AddComponent<UILabel>();
                Button(root, "PrePageButton");
            });

            // The GM report form: the player's name, the category list, mail/title/content inputs,
            // check and revise, send and rules buttons.
            Resources.AddPrefab(CommonUINew + "GMReport", root =>
            {
                root.AddComponent<OptionGMReport>();
                Child(root, "PlayerName").AddComponent<UILabel>();
                // The popup's own collider takes the tap that opens it. isLocalized makes NGUI
                // show its items as translated keys, and its chosen value appears on the "Label"
                // child. No category items are added here.
                UIPopupList categories = Child(root, "Popup List").AddComponent<UIPopupList>();
                categories.gameObject.AddComponent<BoxCollider>();
                categories.isLocalized = true;
                categories.textLabel = Child(categories.gameObject, "Label").AddComponent<UILabel>();
                // Each of the three inputs gets a collider so it can take focus. No field holds
                // them, so the form tells them apart by their names Input1 to Input3.
                foreach (string name in new[] { "Input1", "Input2", "Input3" })
                {
                    GameObject input = Child(root, name);
                    input.AddComponent<BoxCollider>();
                    input.AddComponent<UIInput>();
                }
                // Five buttons are created by name only; none is stored and none is given a
                // handler here.
                foreach (string name in new[] { "Checkbutton", "Infobutton", "Revisebutton", "Sendbutton", "PrePageButton" })
                {
                    Button(root, name);
                }
            });

            // An announcement page: a title and a table of text copied from a hidden label.
            Resources.AddPrefab(CommonUINew + "AnnouncementCommonPage", root =>
            {
                // The page's fields are filled through Set with their names as strings. Renaming a
                // field in OptionAnnouncement means changing the matching string here, because
                // nothing checks it when compiling.
                OptionAnnouncement page = root.AddComponent<OptionAnnouncement>();
                UITable table = Child(root, "Table").AddComponent<UITable>();
                UILabel content = Child(root, "Content").AddComponent<UILabel>();
                // The content label works as a template: it stays switched off so the original
                // never shows, and it is handed to the page as _contentPrefab for the table.
                content.gameObject.SetActive(false);
                Set(page, "_title", Child(root, "Title").AddComponent<UILabel>());
                // The scroll view goes on the root, beside the page component, not on the table.
                Set(page, "_scrollView", root.AddComponent<UIScrollView>());
                Set(page, "_table", table);
                Set(page, "_contentPrefab", content);
                Button(root, "PrePageButton");
            });

            // The debug command window (DebugCMDWindowController's CMDWindowPrefab): the command
            // line (Enter sends it) and the label listing the lines sent and received.
            Resources.AddPrefab("ResourcesAB/CommonUI/DebugCMDWindow", root =>
            {
                // The window and a UIWidget share the root. EventDelegate finds OnSendMessage on
                // the window by that name, so renaming the method would stop Enter from sending,
                // without any compile error.
                DebugCMDWindow window = root.AddComponent<DebugCMDWindow>();
                root.AddComponent<UIWidget>();
                GameObject input = Child(root, "Input");
                input.AddComponent<UIInput>().onSubmit.Add(new EventDelegate(window, "OnSendMessage"));
                // The collider lets the input take taps and focus, as NGUI routes touches through
                // colliders.
                input.AddComponent<BoxCollider>();
                GameObject lines = Child(root, "Lines");
                // The text list and the label it writes into share the one "Lines" object.
                lines.AddComponent<UITextList>().textLabel = lines.AddComponent<UILabel>();
            });

            // The news page's web view, with its frame and the frame's close button; its camera
            // takes the taps (UICamera) while the UI camera is off.
            Resources.AddPrefab(CommonUINew + "WebViewController", root =>
            {
                // The title and the frame's background are stored; the close button calls
                // TurnOffWebView on the view by name.
                WebViewController view = root.AddComponent<WebViewController>();
                view.InfoBK = Child(root, "InfoBK").AddComponent<UISprite>();
                view.Title = Child(root, "Title").AddComponent<UILabel>();
                Button(root, "CloseButton", view, "TurnOffWebView");
                // The root carries its own Camera with a UICamera, so this prefab brings the event
                // camera its taps go through.
                root.AddComponent<Camera>();
                root.AddComponent<UICamera>();
            });
        }

        /// <summary>
        /// Each row prefab is assigned to a local before the page builder that captures it is
        /// registered. The KakinPageRoot and Buy_Diamond builders therefore always see their row
        /// prefab, whenever they run.
        /// </summary>
        private static void RegisterShops()
        {
            // A row of the premium page's list (InfiniteKaKinBehavior finds its parts by name).
            GameObject kakinCell = Resources.AddPrefab(CommonUINew + "KakinListItem", root =>
            {
                // All list rows in this file carry the "ListItem" tag: the premium row, the
                // diamond row and the backpack row.
                root.tag = "ListItem";
                InfiniteKaKinBehavior cell = root.AddComponent<InfiniteKaKinBehavior>();
                // The row's display widget is the row root itself, so sizing or fading it covers
                // the whole row.
                cell.DisplaySet = root.AddComponent<UIWidget>();
                Tappable(root, cell, "OnClickKaKinBottom");
                Child(root, "KaKinName").AddComponent<UILabel>();
                Child(root, "Description").AddComponent<UILabel>();
                // These five sprites are found by name, with no field, so the names must stay as
                // written.
                foreach (string name in new[] { "IsNew", "IsHot", "IsTime", "Icon", "Toggle" })
                {
                    Child(root, name).AddComponent<UISprite>();
                }
                // The discount label is a child of the sale group, so hiding the group also hides
                // the discount.
                cell.SaleGroup = Child(root, "Sale");
                cell.DiscountLabel = Child(cell.SaleGroup, "Discount").AddComponent<UILabel>();
            });

            // The premium page: the return and close corners with the purse, the list of goods
            // (machine and item filters) and the right side with the selected good's buy buttons.
            Resources.AddPrefab(CommonUINew + "KakinPageRoot", root =>
            {
                // Each of the four sides is built on its own child and gets Owner set to the page,
                // which gives every side a link back to the page that holds the others.
                UIObjKakinPageUnite page = root.AddComponent<UIObjKakinPageUnite>();
                page.TopLeftObj = Child(root, "TopLeft").AddComponent<UIObjKakinTopLeft>();
                page.TopLeftObj.Owner = page;
                // Button returns the UIButton; only its GameObject is stored for the return, close
                // and diamond plus objects.
                page.TopLeftObj.ReturnbtnObj = Button(page.TopLeftObj.gameObject, "Return", page.TopLeftObj, "OnReturnClick").gameObject;
                page.TopRightObj = Child(root, "TopRight").AddComponent<UIObjKakinTopRight>();
                page.TopRightObj.Owner = page;
                page.TopRightObj.CloseObj = Button(page.TopRightObj.gameObject, "Close", page.TopRightObj, "OnCloseClick").gameObject;
                page.TopRightObj.CPLabel = Child(page.TopRightObj.gameObject, "CP").AddComponent<UILabel>();
                page.TopRightObj.DiamondLabel = Child(page.TopRightObj.gameObject, "Diamond").AddComponent<UILabel>();
                page.TopRightObj.DiamondPlusButtom = Button(page.TopRightObj.gameObject, "DiamondPlus", page.TopRightObj, "OnBuyDiamondClick").gameObject;

                page.LeftObj = Child(root, "Left").AddComponent<UIObjKakinLeft>();
                page.LeftObj.Owner = page;
                // The machine filter gets eight keys and the item filter four. Both start with the
                // key "129", so both open on the same first entry.
                page.LeftObj.GachaPopUpList = MenusFilter(page.LeftObj, "GachaFilter", "129", "873", "651", "874", "875", "876", "N20900200", "877");
                page.LeftObj.ItemPopUpList = MenusFilter(page.LeftObj, "ItemFilter", "129", "876", "878", "879");
                Button(page.LeftObj.gameObject, "GachaTab", page.LeftObj, "OnGachaClick");
                Button(page.LeftObj.gameObject, "ItemTab", page.LeftObj, "OnItemClick");
                GameObject list = Child(page.LeftObj.gameObject, "List");
                // The clip region is 400 wide and 600 high. 600 is five times the cell height of
                // 120 set below.
                list.AddComponent<UIPanel>().baseClipRegion = new Vector4(0, 0, 400, 600);
                page.LeftObj.ScrollView = list.AddComponent<InfiniteScrollView>();
                InfiniteListPopulator populator = list.AddComponent<InfiniteListPopulator>();
                populator.Table = Child(list, "Table").AddComponent<UITable>();
                // One column makes the rows stack in a single vertical line.
                populator.Table.columns = 1;
                populator.DraggablePanel = page.LeftObj.ScrollView;
                // kakinCell was assigned above, before this builder was registered, so the
                // populator always gets the row prefab.
                populator.ItemPrefab = kakinCell.transform;
                populator.CellHeight = 120;
                page.LeftObj.ItemPopulator = populator;

                page.RightObj = Child(root, "Right").AddComponent<UIObjKakinRight>();
                page.RightObj.Owner = page;
                // The right side holds three views: the pay and gift views come from helpers that
                // switch them off at the start, and the free view is only a component on its
                // child.
                page.RightObj.GachaPay = MenusGachaPay(page.RightObj);
                page.RightObj.GachaFree = Child(page.RightObj.gameObject, "GachaFree").AddComponent<UIGachaFree>();
                page.RightObj.GachaGift = MenusGachaGift(page.RightObj);
            });

            // The diamond shop (MainUIMediator.OpenDiamondMenu): one group, the store's diamond
            // products listed (a row a product, DiamondBehaviour; a tap on the row buys it), the
            // title, the purchase rules button and the close button.
            GameObject diamondCell = Resources.AddPrefab(CommonUINew + "DiamondListItem", root =>
            {
                root.tag = "ListItem";
                // Unlike the premium row, the diamond row's collider is on the row root, so a tap
                // anywhere on the row reaches it.
                root.AddComponent<BoxCollider>();
                DiamondBehaviour cell = root.AddComponent<DiamondBehaviour>();
                cell.DisplaySet = root.AddComponent<UIWidget>();
                cell.ItemName = Child(root, "Name").AddComponent<UILabel>();
                cell.Description = Child(root, "Description").AddComponent<UILabel>();
                cell.Price = Child(root, "Price").AddComponent<UILabel>();
                cell.Symbol = Child(root, "Symbol").AddComponent<UILabel>();
                cell.Icon = Child(root, "Icon").AddComponent<UISprite>();
                cell.RemainTimeLabel = Child(root, "Remain").AddComponent<UILabel>();
                cell.YellowBackGround = Child(root, "YellowBackGround");
                cell.GreenBackGround = Child(root, "GreenBackGround");
                cell.SaleGroupObject = Child(root, "Sale");
                // The discount price, its symbol and the discount text all sit under the sale
                // group and hide with it.
                cell.DiscountPrice = Child(cell.SaleGroupObject, "DiscountPrice").AddComponent<UILabel>();
                cell.DiscountSymbol = Child(cell.SaleGroupObject, "DiscountSymbol").AddComponent<UILabel>();
                cell.DiscountLabel = Child(cell.SaleGroupObject, "Discount").AddComponent<UILabel>();
            });
            Resources.AddPrefab(CommonUINew + "Buy_Diamond", root =>
            {
                UIMgrMenu menu = root.AddComponent<UIMgrMenu>();
                // "DiamondList" is used three times: as StartGroup, as the page's object name and
                // as the group's GroupName. The three uses are kept equal.
                menu.StartGroup = "DiamondList";
                menu.BackgroundTweener = Child(root, "Background").AddComponent<TweenAlpha>();
                UIObjKaKinDiamondList page = StorePage<UIObjKaKinDiamondList>(root, "DiamondList");
                page.Title = Child(page.gameObject, "Title").AddComponent<UILabel>();
                page.UseRule = Child(page.gameObject, "UseRule").AddComponent<UILabel>();
                page.AnnouncementButton = Button(page.gameObject, "Announcement");
                // The close button calls CloseClick on the page by name; no field keeps it.
                Button(page.gameObject, "Close", page, "CloseClick");
                page.ItemPopulator = List(page.gameObject, diamondCell);
                StoreGroup<UIGroup>(root, page).GroupName = "DiamondList";
            });

            // The banner slider on a machine's page: its clipping panel, its grid and the banner cell.
            Resources.AddPrefab(CommonUINew + "KakinpageFreeAD", root =>
            {
                // The panel on the root clips the banners the grid moves.
                root.AddComponent<UIPanel>();
                UISliderShow slider = root.AddComponent<UISliderShow>();
                // The slider and its grid are both set to the Kakinpage start type and point at
                // each other, grid.SliderView to the slider and slider.CurrentGrid to the grid.
                slider.CurGridStartType = SliderGridStartType.Kakinpage;
                // The banner group list starts empty, not null.
                slider.CurrentBannerGroupList = new List<int>();
                UISliderGrid grid = Child(root, "Grid").AddComponent<UISliderGrid>();
                grid.StartType = SliderGridStartType.Kakinpage;
                grid.SliderView = slider;
                slider.CurrentGrid = grid;
                // The banner cell is registered from inside this builder under its own fixed path,
                // and holds only a UITexture.
                slider.BannerTexture = Resources.AddPrefab(CommonUINew + "KakinpageBanner", cell => cell.AddComponent<UITexture>()).transform;
            });

            // The confirm dialog's frame (InputBaseController) and its purchase centre: what the
            // good costs and what the player has.
            Resources.AddPrefab(CommonUINew + "InputValueInfo", root =>
            {
                // The frame and its centres are separate prefabs. This one holds the title, the
                // next and back buttons and the Center transform; KakinCheckInfo and InputValueSet
                // hold only a centre's parts.
                InputBaseController frame = root.AddComponent<InputBaseController>();
                frame.PlayTween = root.AddComponent<UIPlayTween>();
                frame.Title = Child(root, "Title").AddComponent<UILabel>();
                frame.NextButton = Button(root, "NextButton");
                // Both buttons take their caption from a key on their "Label" child: "823" for
                // next and "1056" for back.
                Caption(Child(frame.NextButton.gameObject, "Label").AddComponent<UILabel>(), "823");
                frame.PrevButton = Button(root, "PrevButton");
                Caption(Child(frame.PrevButton.gameObject, "Label").AddComponent<UILabel>(), "1056");
                frame.CenterSetParent = Child(root, "Center").transform;
            });
            Resources.AddPrefab(CommonUINew + "KakinCheckInfo", root =>
            {
                // The cost and own amounts are built by MenusMoney with the same layout: caption,
                // value and currency icon.
                InputKakinController center = root.AddComponent<InputKakinController>();
                center.ContentLabel = Child(root, "Content").AddComponent<UILabel>();
                center.DetailInfo = Child(root, "Detail");
                center.CostWidget = MenusMoney(root, "Cost");
                center.OwnWidget = MenusMoney(root, "Own");
            });

            // The purchase check dialog (KakinCheckInfo, the top bar's AP plus): the parts its Start
            // finds by name (title, pages, labels, item notice); as inspector values the own unit's
            // label, the icons, OK and cancel (their controllers' sprites, labels and button, set
            // here as the dialog draws before their Start; a tap calls what their Refresh adds)
            // and the close button.
            Resources.AddPrefab(CommonUINew + "KakinDoubleButtonInfo", root =>
            {
                KakinCheckInfo dialog = root.AddComponent<KakinCheckInfo>();
                // The label sits three levels deep, at bk_01/Sprite/Label.
                Child(Child(Child(root, "bk_01"), "Sprite"), "Label").AddComponent<UILabel>();
                // Three page sprites, Info_01 to Info_03, are built straight under the root.
                foreach (string page in new[] { "Info_01", "Info_02", "Info_03" })
                {
                    Child(root, page).AddComponent<UISprite>();
                }
                Child(root, "Table_02");
                // These eight labels are built straight under the root with no field, so each must
                // keep its exact name.
                foreach (string label in new[] { "GachaName_Label", "Cost_Label", "Own_Label", "Cost_Number_Label", "Cost_Unit_Label", "Own_Number_Label", "Label", "info" })
                {
                    Child(root, label).AddComponent<UILabel>();
                }
                dialog.UIInfo01OwnUnit = Child(root, "Own_Unit_Label").AddComponent<UILabel>();
                dialog.Icon1 = Child(root, "Icon1").AddComponent<UISprite>();
                dialog.Icon2 = Child(root, "Icon2").AddComponent<UISprite>();
                GameObject ok = Child(root, "OKButton");
                // The chained assignment stores the controller on the dialog and keeps it in a
                // local for the lines that follow.
                KakinOKBtnController okButton = dialog.KakinOKBtnController = ok.AddComponent<KakinOKBtnController>();
                okButton.Button = Tappable(ok);
                // The OK button has an enabled and a disabled sprite and label. The cancel button
                // below has only an enabled sprite and a single label.
                okButton.EnableSprite = Child(ok, "button").AddComponent<UISprite>();
                okButton.DisableSprite = Child(ok, "disbutton").AddComponent<UISprite>();
                okButton.EnableLabel = Child(ok, "OK").AddComponent<UILabel>();
                okButton.DisableLabel = Child(ok, "disOK").AddComponent<UILabel>();
                GameObject cancel = Child(root, "CancelButton");
                KakinCancelBtnController cancelButton = dialog.KakinCancelBtnController = cancel.AddComponent<KakinCancelBtnController>();
                cancelButton.Button = Tappable(cancel);
                cancelButton.EnableSprite = Child(cancel, "button").AddComponent<UISprite>();
                cancelButton.Label = Child(cancel, "Cancel").AddComponent<UILabel>();
                // The close button calls CloseKakinInfo on the dialog by name.
                dialog.CloseButtonObject = Button(root, "Close", dialog, "CloseKakinInfo").gameObject;
            });

            // The gacha's draw: the ring the player turns, the full-screen tap button, skip, and the
            // result board with a cell (icon, name, count) for each of up to ten prizes.
            Resources.AddPrefab("ResourcesAB/GachaUI/GachaAnimation", root =>
            {
                // The draw script and the result control share the root; the reward board is their
                // child.
                GachaAnimationScript gacha = root.AddComponent<GachaAnimationScript>();
                gacha.ControlRing = Child(root, "ControlRing");
                gacha.InvisableBtn = Button(root, "InvisableBtn", gacha, "OnTapScreen").gameObject;
                gacha.SkipObj = Button(root, "Skip", gacha, "OnClickSkip").gameObject;
                GachaResultControl result = root.AddComponent<GachaResultControl>();
                result.GachaUIRewardObj = Child(root, "Reward");
                GachaUIRewardScript reward = result.GachaUIRewardObj.AddComponent<GachaUIRewardScript>();
                // The loop runs over the array's length, so this one 10 fixes both the slot count
                // and the names Item0 to Item9.
                reward.GachaItemList = new GameObject[10];
                for (int i = 0; i < reward.GachaItemList.Length; i++)
                {
                    GameObject cell = Button(result.GachaUIRewardObj, "Item" + i, reward, "OnItemClick").gameObject;
                    // A slot starts with its glow off, and the whole slot is switched off at the
                    // end of the loop too.
                    Child(cell, "Item_glow").SetActive(false);
                    Child(cell, "Item_Sprite").AddComponent<UISprite>();
                    Child(cell, "Item_Label").AddComponent<UILabel>();
                    Child(cell, "Quantity_Label").AddComponent<UILabel>();
                    Child(cell, "Light_Sprite").AddComponent<UISprite>();
                    cell.SetActive(false);
                    reward.GachaItemList[i] = cell;
                }
                // The decision button calls OnDecisionButtonClick on the reward script by name.
                Button(result.GachaUIRewardObj, "Decision", reward, "OnDecisionButtonClick");
                // The reward board itself starts switched off.
                result.GachaUIRewardObj.SetActive(false);
            });

            // A light ball of a multi-prize draw, its fade started as it flies in to the centre.
            Resources.AddPrefab("ResourcesAB/AnimationUI/Lightball_01", root => root.AddComponent<TweenAlpha>().enabled = false);

            // The draw's animation clips the gacha play table names (its empty slots name "0"),
            // each with the prize's two icons (GachaIntroScript shows them on the last two).
            foreach (string clip in new[] { "Open", "Spin", "Shine", "0" })
            {
                // Each of the four names gives its own prefab path: "Spin" gives
                // "ResourcesAB/GachaUI/Spin". The icon children are named Icon_00 and Icon_01.
                Resources.AddPrefab("ResourcesAB/GachaUI/" + clip, root =>
                {
                    // Each clip's root gets an Animator, but no controller is assigned here.
                    root.AddComponent<Animator>();
                    Child(root, "Icon_00").AddComponent<UISprite>();
                    Child(root, "Icon_01").AddComponent<UISprite>();
                });
            }

            // The gift box opening: the box's text and the prize icons, each popping in (a tap on
            // one shows its details), and the background whose tap closes it.
            Resources.AddPrefab(CommonUINew + "GiftboxUI", root =>
            {
                // The gift box and its background handler share the root.
                GiftBoxRoot box = root.AddComponent<GiftBoxRoot>();
                box.BoxText = Child(root, "BoxText").AddComponent<UILabel>();
                box.ItemIconBase = Child(root, "Items");
                // The icon base starts switched off, and each of its items is switched off as
                // well.
                box.ItemIconBase.SetActive(false);
                // Three slots, Item0 to Item2. Each gets a collider for taps, plus alpha and scale
                // tweens for its pop-in.
                box.Items = new UIMissionRewardIconController[3];
                for (int i = 0; i < box.Items.Length; i++)
                {
                    GameObject item = Child(box.ItemIconBase, "Item" + i);
                    item.AddComponent<BoxCollider>();
                    item.AddComponent<TweenAlpha>();
                    item.AddComponent<TweenScale>();
                    box.Items[i] = item.AddComponent<UIMissionRewardIconController>();
                    box.Items[i].IconSprite = Child(item, "Icon").AddComponent<UISprite>();
                    item.SetActive(false);
                }
                // The background calls OnClickBackGroundButton on the box by name.
                Button(root, "Background", box, "OnClickBackGroundButton");
            });
        }

        /// <summary>The store page an NPC's store toggle names (MenuToggle.PrefabName).</summary>
        public const string Store = "Store";

        /// <summary>A backpack row of a list of the bag's items (BackPackItemBehaviorNew).</summary>
        public const string BagCell = "BackPackItem";

        /// <summary>
        /// The backpack row is registered first, because the store's builder loads it by the same
        /// path, CommonUINew + BagCell.
        /// </summary>
        private static void RegisterStore()
        {
            // A backpack row: name, state, icon, marks, the pick's order and amount, and the
            // press button that reports the row.
            Resources.AddPrefab(CommonUINew + BagCell, root =>
            {
                root.tag = "ListItem";
                BackPackItemBehaviorNew cell = root.AddComponent<BackPackItemBehaviorNew>();
                cell.DisplaySet = root.AddComponent<UIWidget>();
                // The row root gets a collider; its press button, further down, has its own
                // collider on its own child.
                root.AddComponent<BoxCollider>();
                cell.Tweener = root.AddComponent<TweenPosition>();
                cell.PlayTween = root.AddComponent<UIPlayTween>();
                cell.ItemName = Child(root, "Name").AddComponent<UILabel>();
                cell.ItemDescription = Child(root, "Status").AddComponent<UILabel>();
                cell.ItemIcon = Child(root, "Icon").AddComponent<UISprite>();
                cell.TypeIcon = Child(root, "Type").AddComponent<UISprite>();
                // Five stars, named Star0 to Star4, in array order.
                cell.ItemStars = new UISprite[5];
                for (int i = 0; i < cell.ItemStars.Length; i++)
                {
                    cell.ItemStars[i] = Child(root, "Star" + i).AddComponent<UISprite>();
                }
                cell.NewIcon = Child(root, "New");
                cell.AvailableIcon = Child(root, "Available");
                cell.ItemEquipObject = Child(root, "Equip");
                cell.ItemSubEquipObject = Child(root, "SubEquip");
                cell.ItemSelectObject = Child(root, "Select");
                // The order and quantity labels sit under the select mark, so they show only with
                // it.
                cell.OrderNumber = Child(cell.ItemSelectObject, "Order").AddComponent<UILabel>();
                cell.ItemQuantity = Child(cell.ItemSelectObject, "Quantity").AddComponent<UILabel>();
                GameObject button = Child(root, "Button");
                button.AddComponent<BoxCollider>();
                // UIPressButton is on the "Button" child, which gets its own collider so presses
                // on it are told apart from the row.
                cell.ItemButton = button.AddComponent<UIPressButton>();
            });

            // An NPC's store (UIMgrStore): the talker (the store's NPC, name and greeting; buy,
            // sell, leave) and the buy group (header, six goods a page with page dots, the purse),
            // the item page over it and the result page after a buy.
            Resources.AddPrefab(CommonUINew + Store, root =>
            {
                UIMgrStore manager = root.AddComponent<UIMgrStore>();
                // StartGroup "Talker" matches the GroupName set on the talker group at the end of
                // this builder.
                manager.StartGroup = "Talker";
                manager.BackgroundTweener = Child(root, "Background").AddComponent<TweenAlpha>();

                UIObjStoreTalker talker = StorePage<UIObjStoreTalker>(root, "Talker");
                talker.StoreName = Child(talker.gameObject, "StoreName").AddComponent<UILabel>();
                talker.NPCNameLabel = Child(talker.gameObject, "NPCName").AddComponent<UILabel>();
                talker.DialogueContentLabel = Child(talker.gameObject, "Dialogue").AddComponent<UILabel>();
                // A single store is defined. Its keys contain the same number as StoreID, and its
                // NPC sprite is the child named after NPCNameKey.
                talker.Stores = new[]
                {
                    new StoreInfo { StoreID = 70000011, DialogueKey = "STORE_70000011_TALK", NPCNameKey = "NPC_50000001", StoreNameKey = "STORE_70000011", NPCSprite = Child(talker.gameObject, "NPC_50000001") },
                };
                Button(talker.gameObject, "Buy", talker, "OnBuyBtnClicked");
                Button(talker.gameObject, "Sell", talker, "OnSellBtnClicked");
                Button(talker.gameObject, "Cancel", talker, "OnCancelBtnClicked");

                // The top info belongs to both the Buy and Sell groups. It is given the goods list
                // here and the sell list further down.
                UIObjStoreTopInfo top = StorePage<UIObjStoreTopInfo>(root, "TopInfo");
                top.InfoLabel = Child(top.gameObject, "Info").AddComponent<UILabel>();
                Button(top.gameObject, "Close", top, "OnCloseBtnClicked");
                UIObjStoreList list = StorePage<UIObjStoreList>(root, "List");
                top.StoreList = list;
                list.FilterGrid = Child(list.gameObject, "Filters").AddComponent<UIGrid>();
                list.DotGrid = Child(list.gameObject, "Dots").AddComponent<UIGrid>();
                // The filter icon is a template, switched off and handed to the list as
                // _filterPrefab; the page dot below is handled the same way.
                GameObject filter = Child(list.gameObject, "Filter");
                filter.SetActive(false);
                UIObjStoreFilterIcon filterIcon = filter.AddComponent<UIObjStoreFilterIcon>();
                Set(filterIcon, "_button", filter.AddComponent<UIButton>());
                Set(filterIcon, "_iconSprite", Child(filter, "Icon").AddComponent<UISprite>());
                Set(filterIcon, "_all", Child(filter, "All").AddComponent<UILabel>());
                Set(filterIcon, "_glow", Child(filter, "Glow").AddComponent<UISprite>());
                Set(list, "_filterPrefab", filterIcon);
                GameObject dot = Child(list.gameObject, "Dot");
                dot.SetActive(false);
                // The dot gets a width of 20, and the PageDot on it links back to the list through
                // _storeList.
                dot.AddComponent<UISprite>().width = 20;
                PageDot pageDot = dot.AddComponent<PageDot>();
                Set(pageDot, "_glow", Child(dot, "Glow").AddComponent<UISprite>());
                Set(pageDot, "_storeList", list);
                Set(list, "_dotPrefab", pageDot);
                List<UIObjStoreItemCell> cells = new List<UIObjStoreItemCell>();
                // Six cells, Cell0 to Cell5, are added to _itemList in that order, which fixes how
                // many goods one page shows.
                for (int i = 0; i < 6; i++)
                {
                    GameObject go = Child(list.gameObject, "Cell" + i);
                    go.AddComponent<BoxCollider>();
                    UIObjStoreItemCell cell = go.AddComponent<UIObjStoreItemCell>();
                    cell.NewlyMark = Child(go, "New").AddComponent<UISprite>();
                    cell.QualityInfo = Child(go, "Quality").AddComponent<UILabel>();
                    cell.ItemName = Child(go, "Name").AddComponent<UILabel>();
                    cell.ItemCount = Child(go, "Count").AddComponent<UILabel>();
                    cell.ItemIcon = Child(go, "Icon").AddComponent<UISprite>();
                    cell.CoinMark = Child(go, "Coin").AddComponent<UISprite>();
                    cell.Price = Child(go, "Price").AddComponent<UILabel>();
                    cells.Add(cell);
                }
                Set(list, "_itemList", cells);
                UIObjStoreBottomInfo bottom = StorePage<UIObjStoreBottomInfo>(root, "Bottom");
                Set(bottom, "_moneyTitle", Child(bottom.gameObject, "MoneyTitle").AddComponent<UILabel>());
                Set(bottom, "_currentMoneyLabel", Child(bottom.gameObject, "Money").AddComponent<UILabel>());

                // The item page: the item's info (StackableItemInfo, as the bag shows it), the
                // buy and leave buttons and the store's vendor; the result page with its text.
                GameObject itemGo = Child(root, "ItemPage");
                itemGo.SetActive(false);
                // The item page's group is on ItemPage and has the "Panel" page as its only page;
                // ItemPage starts switched off.
                UIObjStoreItemPage itemPage = StoreGroup<UIObjStoreItemPage>(itemGo, StorePage<UIObject>(itemGo, "Panel"));
                list.ItemInfoPage = itemPage;
                GameObject infoGo = Child(itemGo, "ItemInfo");
                StackableItemInfo info = infoGo.AddComponent<StackableItemInfo>();
                info.ItemName = Child(infoGo, "Name").AddComponent<UILabel>();
                info.ItemIcon = Child(infoGo, "Icon").AddComponent<UISprite>();
                info.ItemTypeIcon = Child(infoGo, "TypeIcon").AddComponent<UISprite>();
                info.ItemStars = new UISprite[5];
                for (int i = 0; i < info.ItemStars.Length; i++)
                {
                    info.ItemStars[i] = Child(infoGo, "Star" + i).AddComponent<UISprite>();
                }
                info.ItemStack = Child(infoGo, "Stack").AddComponent<UILabel>();
                info.ItemDescription = Child(infoGo, "Description").AddComponent<UILabel>();
                info.ItemTransacation = Child(infoGo, "Transaction").AddComponent<UILabel>();
                info.ItemInShortCut = Child(infoGo, "ShortCut").AddComponent<UILabel>();
                info.BGSprite = Child(infoGo, "CoolDown").AddComponent<UISprite>();
                // The info's two buttons call Confirm and Abandon by name on the item page, not on
                // the info component.
                info.ButtonUse = Button(infoGo, "Confirm", itemPage, "Confirm");
                info.ButtonDrop = Button(infoGo, "Abandon", itemPage, "Abandon");
                Set(itemPage, "_info", info);
                GameObject confirmGo = Child(root, "ConfirmPage");
                confirmGo.SetActive(false);
                // The same confirm page is also given to the sell page further down, so a buy and
                // a sale share one result page.
                UIObjStoreConfirmPage confirm = StoreGroup<UIObjStoreConfirmPage>(confirmGo, StorePage<UIObject>(confirmGo, "Panel"));
                Set(itemPage, "_confirmPage", confirm);
                Set(confirm, "_backGround", StorePage<UIObject>(confirmGo, "Background"));
                GameObject area = Child(confirmGo, "Info");
                Set(confirm, "_infoArea", area);
                Set(confirm, "_infoLabel", Child(area, "Label").AddComponent<UILabel>());
                GameObject bottomArea = Child(confirmGo, "Bottom");
                Set(confirm, "_bottomArea", bottomArea);
                Set(confirm, "_confirmButton", Button(bottomArea, "OK", confirm, "CloseConfirmPage"));
                Set(confirm, "_buttonLabel", Child(bottomArea, "Label").AddComponent<UILabel>());
                // Substring(1) drops the leading underscore to get the child name: "_vender1"
                // becomes "vender1". The item page and the confirm page each get four textures
                // this way.
                foreach (UIGroup group in new UIGroup[] { itemPage, confirm })
                {
                    foreach (string name in new[] { "_vender1", "_vender2", "_preVender1", "_preVender2" })
                    {
                        Set(group, name, Child(group.gameObject, name.Substring(1)).AddComponent<UITexture>());
                    }
                }

                // The sell group: the backpack's stacks to pick (UISellItemList, as the bag lists
                // them), the purse and the picks, and the page that sums the picks up and sells.
                UIObject sellObject = StorePage<UIObject>(root, "SellList");
                // Off in the prefab: the list builds from the bag when the Sell group shows it.
                sellObject.gameObject.SetActive(false);
                // The sell list sits on the SellList page object, which the Sell group shows.
                UISellItemList sellList = sellObject.gameObject.AddComponent<UISellItemList>();
                top.SellList = sellList;
                sellList.ItemTweener = sellObject.gameObject.AddComponent<UIPlayTween>();
                // The tween group number 1 is set on the sell list's UIPlayTween.
                sellList.ItemTweener.tweenGroup = 1;
                GameObject filterGo = Child(sellObject.gameObject, "ItemFilter");
                sellList.ItemFilter = filterGo.AddComponent<UIItemFilterNew>();
                // The filter button and its popup list share one object. A tap calls
                // OnPoplistClicked on the filter, and the chosen value shows on its "Label".
                sellList.ItemFilter.PopList = Button(filterGo, "PopList", sellList.ItemFilter, "OnPoplistClicked").gameObject.AddComponent<UIPopupList>();
                sellList.ItemFilter.PopList.isLocalized = true;
                sellList.ItemFilter.PopList.textLabel = Child(sellList.ItemFilter.PopList.gameObject, "Label").AddComponent<UILabel>();
                sellList.ItemFilter.FilterBtnGrid = Child(filterGo, "Buttons").AddComponent<UIGrid>();
                GameObject bag = Child(sellObject.gameObject, "List");
                // The clip region and the cell height match the premium list: 400 by 600, with
                // 120-high rows.
                bag.AddComponent<UIPanel>().baseClipRegion = new Vector4(0, 0, 400, 600);
                InfiniteScrollView bagView = bag.AddComponent<InfiniteScrollView>();
                bagView.movement = UIScrollView.Movement.Vertical;
                bagView.verticalScrollBar = Child(bag, "ScrollBar").AddComponent<UIScrollBar>();
                sellList.ItemPopulator = bag.AddComponent<InfiniteListPopulator>();
                sellList.ItemPopulator.Table = Child(bag, "Table").AddComponent<UITable>();
                sellList.ItemPopulator.Table.columns = 1;
                sellList.ItemPopulator.DraggablePanel = bagView;
                // This load uses the same path the backpack row was registered under at the top of
                // this method.
                sellList.ItemPopulator.ItemPrefab = Resources.Load<GameObject>(CommonUINew + BagCell).transform;
                sellList.ItemPopulator.CellHeight = 120;
                UIObjSellBottomInfo sellBottom = StorePage<UIObjSellBottomInfo>(root, "SellBottom");
                // Each field name without its underscore gives the child name: "_soldTitle" is the
                // child "soldTitle".
                foreach (string name in new[] { "_soldTitle", "_moneyTitle", "_alreadySelectTitle", "_soldLabel", "_currentMoneyLabel", "_alreadySelectLabel", "_clearButtonLabel", "_sellButtonLabel" })
                {
                    Set(sellBottom, name, Child(sellBottom.gameObject, name.Substring(1)).AddComponent<UILabel>());
                }
                // The clear and sell buttons call their methods on the sell list, not on the
                // bottom info that stores them.
                Set(sellBottom, "_clearButton", Button(sellBottom.gameObject, "Clear", sellList, "ClearSelections"));
                Set(sellBottom, "_sellButton", Button(sellBottom.gameObject, "Sell", sellList, "ClickSelling"));

                // The sell page starts switched off; its group holds its centre and bottom pages.
                GameObject sellPageGo = Child(root, "SellPage");
                sellPageGo.SetActive(false);
                UISellItemPageCenter center = StorePage<UISellItemPageCenter>(sellPageGo, "Center");
                UISellItemPageBottom sellPageBottom = StorePage<UISellItemPageBottom>(sellPageGo, "Bottom");
                UISellItemPage sellPage = StoreGroup<UISellItemPage>(sellPageGo, center, sellPageBottom);
                Set(sellList, "_sellPage", sellPage);
                Set(sellPage, "_centerArea", center);
                Set(sellPage, "_bottomArea", sellPageBottom);
                Set(sellPage, "_confirmPage", confirm);
                Set(center, "_closeBtn", Button(center.gameObject, "Close", sellPage, "CloseUI"));
                Set(center, "_title", Child(center.gameObject, "Title").AddComponent<UILabel>());
                Set(center, "_warningInfo", Child(center.gameObject, "Warning").AddComponent<UILabel>());
                Set(center, "_grid", Child(center.gameObject, "Grid").AddComponent<UIGrid>());
                // The picked cell is a template, switched off and handed to the centre as
                // _itemPrefab.
                GameObject picked = Child(center.gameObject, "Cell");
                picked.SetActive(false);
                UISellItemSimpleCell pickedCell = picked.AddComponent<UISellItemSimpleCell>();
                Set(pickedCell, "_icon", Child(picked, "Icon").AddComponent<UISprite>());
                Set(pickedCell, "_itemName", Child(picked, "Name").AddComponent<UILabel>());
                Set(pickedCell, "_itemCount", Child(picked, "Count").AddComponent<UILabel>());
                Set(center, "_itemPrefab", pickedCell);
                // Confirm calls OnClickConfirm, and cancel calls CloseUI, the same method as the
                // centre's close button.
                Set(sellPageBottom, "_confirmBtn", Button(sellPageBottom.gameObject, "Confirm", sellPage, "OnClickConfirm"));
                Set(sellPageBottom, "_cancelBtn", Button(sellPageBottom.gameObject, "Cancel", sellPage, "CloseUI"));
                foreach (string name in new[] { "_confirmBtnLabel", "_cancelBtnLabel", "_sellingTitle", "_sellingValue" })
                {
                    Set(sellPageBottom, name, Child(sellPageBottom.gameObject, name.Substring(1)).AddComponent<UILabel>());
                }

                // The root holds three UIGroup components, Talker, Buy and Sell. The top info and
                // its page appear in both Buy and Sell.
                StoreGroup<UIGroup>(root, talker).GroupName = "Talker";
                StoreGroup<UIGroup>(root, top, list, bottom).GroupName = "Buy";
                StoreGroup<UIGroup>(root, top, sellObject, sellBottom).GroupName = "Sell";
            });

            // The count dialog's centre for a buy: the count with its steppers, the cost and the
            // player's money.
            Resources.AddPrefab(CommonUINew + "InputValueSet", root =>
            {
                // The count input, its four steppers and the content label are all under the
                // "Item" widget; the cost and the money are under "CP".
                InputValueController center = root.AddComponent<InputValueController>();
                center.ItemSet = Child(root, "Item").AddComponent<UIWidget>();
                center.CenterContent = Child(center.ItemSet.gameObject, "Content").AddComponent<UILabel>();
                center.InputController = Child(center.ItemSet.gameObject, "Input").AddComponent<UIInput>();
                center.InputController.label = Child(center.InputController.gameObject, "Label").AddComponent<UILabel>();
                // The steppers are Add1, Add10, Sub1 and Sub10. Nothing here gives them handlers.
                center.AddUnitButton = Button(center.ItemSet.gameObject, "Add1");
                center.AddMutiButton = Button(center.ItemSet.gameObject, "Add10");
                center.SubUnitButton = Button(center.ItemSet.gameObject, "Sub1");
                center.SubMutiButton = Button(center.ItemSet.gameObject, "Sub10");
                center.CPSet = Child(root, "CP").AddComponent<UIWidget>();
                center.CostSet = MenusMoney(center.CPSet.gameObject, "Cost");
                center.MoneySet = MenusMoney(center.CPSet.gameObject, "Money");
            });
        }

        /// <summary>A store page (a UIObject that tweens in and out) under the store.</summary>
        private static T StorePage<T>(GameObject parent, string name) where T : UIObject
        {
            // Every store page gets a 0.1 second alpha tween on its own object before the page
            // component is added. The typed component is returned so callers can use its
            // gameObject.
            GameObject go = Child(parent, name);
            go.AddComponent<TweenAlpha>().duration = 0.1f;
            return go.AddComponent<T>();
        }

        /// <summary>A group of the given pages on the object.</summary>
        private static T StoreGroup<T>(GameObject go, params UIObject[] objects) where T : UIGroup
        {
            // Both callback lists start as empty arrays rather than null.
            T group = go.AddComponent<T>();
            group.UIObjects = objects;
            group.NeedTweenerForwardCallbackObjects = new UIObject[0];
            group.NeedTweenerReverseCallbackObjects = new UIObject[0];
            return group;
        }

        /// <summary>
        /// A premium page filter: its items are the keys the page's filter tables read (shown
        /// translated, the chosen one on its "Label"), the first (all) chosen; a pick reaches
        /// UIObjKakinLeft.OnFilterValueChanged.
        /// </summary>
        private static UIPopupList MenusFilter(UIObjKakinLeft left, string name, params string[] items)
        {
            // With no items, items[0] throws, so every call passes at least one key.
            GameObject go = Child(left.gameObject, name);
            go.AddComponent<BoxCollider>();
            UIPopupList list = go.AddComponent<UIPopupList>();
            list.items.AddRange(items);
            list.isLocalized = true;
            list.textLabel = Child(go, "Label").AddComponent<UILabel>();
            list.value = items[0];
            // The change handler is added after the first value is set, so that first choice never
            // reaches OnFilterValueChanged through this delegate.
            list.onChange.Add(new EventDelegate(left, "OnFilterValueChanged"));
            return list;
        }

        /// <summary>A machine's buy side: title, rules, one/ten buttons with price, sale and remaining marks.</summary>
        private static UIGachaPay MenusGachaPay(UIObjKakinRight right)
        {
            // The pay side has two layouts: TwoButtons with one and ten round buttons, and
            // OneButton with a single buy button. Both OneRound and Buy call OnOneRoundClick, and
            // the side starts switched off.
            GameObject go = Child(right.gameObject, "GachaPay");
            UIGachaPay pay = go.AddComponent<UIGachaPay>();
            pay.Owner = right;
            Child(go, "AD");
            pay.TitleLabel = Child(go, "Title").AddComponent<UILabel>();
            pay.InfoLabel = Child(go, "Info").AddComponent<UILabel>();
            pay.CampainBanner = Child(go, "Banner").AddComponent<UITexture>();
            pay.ContentBtn = Button(go, "Content", pay, "OnShowContentList").gameObject;
            pay.TwoButtonGroup = Child(go, "TwoButtons");
            pay.OneRoundBtn = Button(pay.TwoButtonGroup, "OneRound", pay, "OnOneRoundClick").gameObject;
            pay.OneRoundSprite = Child(pay.OneRoundBtn, "Icon").AddComponent<UISprite>();
            pay.OneRoundLabel = Child(pay.OneRoundBtn, "Price").AddComponent<UILabel>();
            pay.OneRoundSaleGroup = Child(pay.OneRoundBtn, "Sale");
            pay.OneRoundSaleLabel = Child(pay.OneRoundSaleGroup, "Label").AddComponent<UILabel>();
            pay.TenRoundBtn = Button(pay.TwoButtonGroup, "TenRound", pay, "OnOTenRoundClick").gameObject;
            pay.TenRoundSprite = Child(pay.TenRoundBtn, "Icon").AddComponent<UISprite>();
            pay.TenRoundLabel = Child(pay.TenRoundBtn, "Price").AddComponent<UILabel>();
            pay.TenRoundSaleGroup = Child(pay.TenRoundBtn, "Sale");
            pay.TenRoundSaleLabel = Child(pay.TenRoundSaleGroup, "Label").AddComponent<UILabel>();
            pay.OneButtonGroup = Child(go, "OneButton");
            Button(pay.OneButtonGroup, "Buy", pay, "OnOneRoundClick");
            pay.BigButtonPriceLabel = Child(pay.OneButtonGroup, "Price").AddComponent<UILabel>();
            pay.BigButtonSaleGroup = Child(pay.OneButtonGroup, "Sale");
            pay.BigButtonSaleLabel = Child(pay.BigButtonSaleGroup, "Label").AddComponent<UILabel>();
            pay.BigButtonRemainGroup = Child(pay.OneButtonGroup, "Remain");
            pay.BigButtonRemainLabel = Child(pay.BigButtonRemainGroup, "Label").AddComponent<UILabel>();
            go.SetActive(false);
            return pay;
        }

        /// <summary>An item page good's buy side: title, rules, the buy button with its price, sale and remaining marks.</summary>
        private static UIGachaGift MenusGachaGift(UIObjKakinRight right)
        {
            // Laid out like the pay side, but with a single buy button; the sale and remaining
            // groups sit under the gift object itself, and the side starts switched off.
            GameObject go = Child(right.gameObject, "GachaGift");
            UIGachaGift gift = go.AddComponent<UIGachaGift>();
            gift.Owner = right;
            Child(go, "AD");
            gift.TitleLabel = Child(go, "Title").AddComponent<UILabel>();
            gift.InfoLabel = Child(go, "Info").AddComponent<UILabel>();
            gift.CampainBanner = Child(go, "Banner").AddComponent<UITexture>();
            gift.ContentBtn = Button(go, "Content", gift, "OnShowContentList").gameObject;
            gift.OneRoundBtn = Button(go, "Buy", gift, "OnOneRoundClick").gameObject;
            gift.OneRoundSprite = Child(gift.OneRoundBtn, "Icon").AddComponent<UISprite>();
            gift.OneRoundLabel = Child(gift.OneRoundBtn, "Price").AddComponent<UILabel>();
            gift.SaleGroup = Child(go, "Sale");
            gift.SaleLabel = Child(gift.SaleGroup, "Label").AddComponent<UILabel>();
            gift.CountGroup = Child(go, "Remain");
            gift.CountLabel = Child(gift.CountGroup, "Label").AddComponent<UILabel>();
            go.SetActive(false);
            return gift;
        }

        /// <summary>
        /// The server and channel picker (UIChangeServer, from the options' channel switch): the
        /// current server and channel, the servers' table (a row: name and load, toggle group 1)
        /// and the channels' (a row: "CH" and number, group 2), a row clicked on itself, the
        /// cancel button; one tween turns it in and out.
        /// </summary>
        private static void RegisterChangeServer()
        {
            // Both row prefabs are registered before the picker, and the picker's builder captures
            // them through these locals.
            GameObject serverRow = Resources.AddPrefab(CommonUINew + "ServerInfo", root => ChangeServerRow(root, 1));
            GameObject channelRow = Resources.AddPrefab(CommonUINew + "ChannelInfo", root => ChangeServerRow(root, 2));
            Resources.AddPrefab(CommonUINew + "UIChangeServer", root =>
            {
                UIChangeServer picker = root.AddComponent<UIChangeServer>();
                picker.TweenController = root.AddComponent<PlayTweenController>();
                // A single UIPlayTween on the root makes up the controller's whole tween group.
                picker.TweenController.TweenGroup = new[] { root.AddComponent<UIPlayTween>() };
                // Group 0 gives the current server row no collider and no toggle, so it only
                // displays.
                picker.CurrentDisplayer = ChangeServerRow(Child(root, "Current"), 0);
                picker.Server = Child(root, "Server").AddComponent<Zenlebex.WB.UITableController>();
                picker.Server.Table = Child(picker.Server.gameObject, "Table").AddComponent<UITable>();
                picker.Channel = Child(root, "Channel").AddComponent<Zenlebex.WB.UITableController>();
                picker.Channel.Table = Child(picker.Channel.gameObject, "Table").AddComponent<UITable>();
                picker.ButtonCancel = Button(root, "ButtonCancel");
                picker.ServerInfoPrefab = serverRow;
                picker.ChannelInfoPrefab = channelRow;
            });
        }

        /// <summary>A name and a value; in a toggle group, a row that a tap switches on.</summary>
        private static AbilityDisplayer ChangeServerRow(GameObject go, int group)
        {
            AbilityDisplayer row = go.AddComponent<AbilityDisplayer>();
            row.NameLabel = Child(go, "Name").AddComponent<UILabel>();
            row.ValueLabel = Child(go, "Value").AddComponent<UILabel>();
            // NGUI keeps at most one toggle on within a group number. Servers use 1 and channels
            // 2, so one server and one channel can be on at the same time.
            if (group != 0)
            {
                go.AddComponent<BoxCollider>();
                go.AddComponent<UIToggle>().group = group;
            }
            return row;
        }

        /// <summary>A button with its caption on its "Label".</summary>
        private static UIButton MenusCaptioned(GameObject parent, string name, string key)
        {
            // Builds the button, then captions its "Label" child with the given key.
            UIButton button = Button(parent, name);
            Caption(Child(button.gameObject, "Label").AddComponent<UILabel>(), key);
            return button;
        }

        /// <summary>An amount with its caption and currency icon.</summary>
        private static MoneyWidget MenusMoney(GameObject parent, string name)
        {
            // The caption, value and icon are children of the named object; the same layout serves
            // the cost, own and money amounts.
            GameObject go = Child(parent, name);
            MoneyWidget money = go.AddComponent<MoneyWidget>();
            money.CaptionLabel = Child(go, "Caption").AddComponent<UILabel>();
            money.ValueLabel = Child(go, "Value").AddComponent<UILabel>();
            money.IconSprite = Child(go, "Icon").AddComponent<UISprite>();
            return money;
        }

        /// <summary>A volume slider: its title (OPTION_<name>) and max captions, the slider (its foreground) and its thumb, both dragged and listening for presses.</summary>
        private static UIVolumnTuner MenusVolume(GameObject parent, string name, UIVolumnTuner.SoundType type)
        {
            GameObject go = Child(parent, name);
            UIVolumnTuner tuner = go.AddComponent<UIVolumnTuner>();
            UISlider slider = Child(go, "Slider").AddComponent<UISlider>();
            // The slider and its thumb each get a collider and a UIEventListener, so both take
            // drags and presses.
            slider.gameObject.AddComponent<BoxCollider>();
            slider.gameObject.AddComponent<UIEventListener>();
            slider.foregroundWidget = Child(slider.gameObject, "Foreground").AddComponent<UISprite>();
            // The foreground is set 300 wide, which sets the slider's full length.
            slider.foregroundWidget.width = 300;
            slider.thumb = Child(slider.gameObject, "Thumb").transform;
            slider.thumb.gameObject.AddComponent<BoxCollider>();
            slider.thumb.gameObject.AddComponent<UIEventListener>();
            // ToUpperInvariant keeps the key the same under any culture: "Voice" gives
            // "OPTION_VOICE". The four fields are set by their names as strings, so they must
            // match UIVolumnTuner's field names.
            Set(tuner, "_title", Caption(Child(go, "Title").AddComponent<UILabel>(), "OPTION_" + name.ToUpperInvariant()));
            Set(tuner, "_max", Caption(Child(go, "Max").AddComponent<UILabel>(), "OPTION_MAX"));
            Set(tuner, "slideBar", slider);
            Set(tuner, "_soundType", type);
            return tuner;
        }
    }
}
