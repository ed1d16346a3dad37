// The community, class and daily pages' prefabs as their prefab files would hold
// them: the objects, their components and the inspector values the pages' code reads.
using System.Reflection;
using OBDATEC;
using Zenlebex.WB;
using UnityEngine;

namespace Player
{
    public static partial class GamePrefabs
    {
        /// <summary>
        /// Each constant is the key passed to Resources.AddPrefab below. AddCommunityGroup loads
        /// PlayerCell back with Resources.Load under the same string, so that string links the
        /// registration to the later load.
        /// </summary>
        public const string TransactionPage = "ResourcesAB/CommonUINew/TransactionPage";
        public const string CommunityPage = "ResourcesAB/CommonUINew/CommunityPage";
        public const string CharacterInfo = "ResourcesAB/CommonUINew/CharacterInfo";
        public const string PlayerCell = "ResourcesAB/CommonUINew/PlayerCell";
        public const string MailPage = "ResourcesAB/CommonUINew/MailPage";
        public const string KatuyakuUI = "ResourcesAB/CommonUINew/KatuyakuUI";
        public const string EmoCell = "ResourcesAB/CommonUINew/EmoCell";
        public const string RankUI = "ResourcesAB/CommonUINew/RankUI";
        public const string RankCell = "ResourcesAB/CommonUINew/RankCell";
        public const string RuleUI = "ResourcesAB/CommonUINew/RuleUI";
        public const string ClassMemberCell = "ResourcesAB/CommonUINew/ClassMemberCell";
        public const string ClassListCell = "ResourcesAB/CommonUINew/ClassListCell";
        public const string RewardUI = "ResourcesAB/CommonUINew/RewardUI";
        public const string RewardCell = "ResourcesAB/CommonUINew/RewardCell";
        public const string LoginBonusUI = "ResourcesAB/CommonUINew/LoginBonusUI";
        public const string InputValueStringSet = "ResourcesAB/CommonUINew/InputValueStringSet";
        public const string MailCell = "ResourcesAB/CommonUINew/MailCell";
        public const string TeamMemberCell = "ResourcesAB/CommonUINew/TeamMemberCell";

        /// <summary>
        /// Builds all the social prefabs in one pass, and the order matters. Each cell prefab
        /// (playerCell, mailCell, rankCell, rewardCell) is registered before the page whose list
        /// receives it, because the page builders take the cell's GameObject as an argument rather
        /// than looking it up by path.
        /// </summary>
        private static void RegisterSocial()
        {
            // A player's row in the community lists, with his action buttons.
            GameObject playerCell = Resources.AddPrefab(PlayerCell, root =>
            {
                // Every cell prefab in this file that is handed to an InfiniteListPopulator gets
                // this same tag. TeamMemberCell goes straight to UIObjTeamPage and is the one row
                // prefab without it.
                root.tag = "ListItem";
                PlayerCellBehavior cell = root.AddComponent<PlayerCellBehavior>();
                // DisplaySet is a UIWidget on the row's own root, not on a child. The mail, rank,
                // reward, class and emote cells follow the same pattern.
                cell.DisplaySet = root.AddComponent<UIWidget>();
                cell.PlayerName = Child(root, "Name").AddComponent<UILabel>();
                cell.Mood = Child(root, "Mood").AddComponent<UILabel>();
                cell.IsOnLine = Child(root, "IsOnLine").AddComponent<UILabel>();
                cell.LV = Child(root, "LV").AddComponent<UILabel>();
                cell.Flow = Child(root, "Flow").AddComponent<UILabel>();
                cell.ClassSprite = Child(root, "Class").AddComponent<UISprite>();
                cell.ButtonDetail = Button(root, "Detail");
                // NGUI delivers taps only to objects carrying a collider, so without this
                // BoxCollider the row could not be pressed. Every row prefab in this file adds one
                // to its root.
                root.AddComponent<BoxCollider>();
                GameObject buttons = Child(root, "Buttons");
                // One PlayerInfoCellButton on the Buttons child serves all the action buttons.
                // Each Button call receives that component and a handler name, and the field
                // stores the UILabel added to the button's own object, so these fields hold labels
                // rather than buttons.
                PlayerInfoCellButton actions = buttons.AddComponent<PlayerInfoCellButton>();
                // Handlers are named by string, so renaming a method on PlayerInfoCellButton
                // without changing the string here breaks the link without any compile error. The
                // eleven lines repeat the pattern: for example PlayerInfo is wired to
                // OnClickPlayerInfo, and its label lands in PlayerInfoBtn.
                actions.PlayerInfoBtn = Button(buttons, "PlayerInfo", actions, "OnClickPlayerInfo").gameObject.AddComponent<UILabel>();
                actions.TalkBtn = Button(buttons, "Talk", actions, "OnClickTalk").gameObject.AddComponent<UILabel>();
                actions.TradBtn = Button(buttons, "Trade", actions, "OnClickTrade").gameObject.AddComponent<UILabel>();
                actions.InviteFriendBtn = Button(buttons, "InviteFriend", actions, "OnClickInviteFriend").gameObject.AddComponent<UILabel>();
                actions.RemoveFriendBtn = Button(buttons, "RemoveFriend", actions, "OnClickRemoveFriend").gameObject.AddComponent<UILabel>();
                actions.BlackBtn = Button(buttons, "Black", actions, "OnClickBlack").gameObject.AddComponent<UILabel>();
                actions.BlackDelBtn = Button(buttons, "BlackDel", actions, "OnClickBlackDel").gameObject.AddComponent<UILabel>();
                actions.TeamInviteBtn = Button(buttons, "TeamInvite", actions, "OnClickTeamInvite").gameObject.AddComponent<UILabel>();
                actions.TeamKickBtn = Button(buttons, "TeamKick", actions, "OnClickTeamKick").gameObject.AddComponent<UILabel>();
                actions.TeamJoinBtn = Button(buttons, "TeamJoin", actions, "OnClickTeamJoin").gameObject.AddComponent<UILabel>();
                actions.TeamLeaveBtn = Button(buttons, "TeamLeave", actions, "OnClickTeamLeave").gameObject.AddComponent<UILabel>();
            });

            // A player's profile (CharacterInfoScript loads it from a row's profile button).
            Resources.AddPrefab(CharacterInfo, root =>
            {
                // The profile's fields are filled from children of matching names; Career is the
                // one sprite among the labels.
                CharacterInfoScript profile = root.AddComponent<CharacterInfoScript>();
                profile.Name = Child(root, "Name").AddComponent<UILabel>();
                profile.Message = Child(root, "Message").AddComponent<UILabel>();
                profile.Level = Child(root, "Level").AddComponent<UILabel>();
                profile.Class = Child(root, "Class").AddComponent<UILabel>();
                profile.Mood = Child(root, "Mood").AddComponent<UILabel>();
                profile.Career = Child(root, "Career").AddComponent<UISprite>();
                // The return button's result is not kept; it is only wired to OnClickReturn on the
                // profile script.
                Button(root, "ReturnButton", profile, "OnClickReturn");
            });

            // The community page (the top bar's social button loads it): its tabs to its menu's pages.
            Resources.AddPrefab(CommunityPage, root =>
            {
                // The controller's tween group and top label are private fields, so they go in
                // through Set (reflection). The five tab buttons are only wired to its handlers by
                // name.
                CommunityPageController page = root.AddComponent<CommunityPageController>();
                Set(page, "_tweenController", Tweens(root));
                Set(page, "_topLabel", Child(root, "Top").AddComponent<UILabel>());
                Button(root, "CloseButton", page, "OnClickCloseUI");
                Button(root, "SearchTab", page, "OnSearchPressed");
                Button(root, "FriendTab", page, "OnFriendPressed");
                Button(root, "ClassTab", page, "OnClassPressed");
                Button(root, "ClassChatBoardTab", page, "OnClassChatBoardPressed");
                Button(root, "TeamTab", page, "OnTeamPressed");
                // The menu is built from the playerCell GameObject captured above, which is why
                // PlayerCell must be registered before this page. The returned CommunityMenu is
                // not stored.
                AddCommunityMenu(root, playerCell);
            });

            // The mail page (the top bar's mail button loads it): the box's list, the two boxes'
            // buttons, the take-all button with its text, the close button; a row's take button
            // with its text.
            GameObject mailCell = Resources.AddPrefab(MailCell, root =>
            {
                root.tag = "ListItem";
                UIMailBehavior cell = root.AddComponent<UIMailBehavior>();
                cell.DisplaySet = root.AddComponent<UIWidget>();
                // Each mail row gets its own TweenPosition, with only its duration set here (0.1
                // seconds), and a UIPlayTween beside it on the root.
                cell.Tweener = root.AddComponent<TweenPosition>();
                cell.Tweener.duration = 0.1f;
                cell.PlayTween = root.AddComponent<UIPlayTween>();
                cell.MailContents = Child(root, "Contents").AddComponent<UILabel>();
                cell.MailTitle = Child(root, "Title").AddComponent<UILabel>();
                cell.MailPostTime = Child(root, "PostTime").AddComponent<UILabel>();
                // Read from the inside out: GetItemButton is created and wired to GetMailItem on
                // the row, a Label child is made under the button's object, and that label is kept
                // as the button's text.
                cell.MailGetItemButtonText = Child(Button(root, "GetItemButton", cell, "GetMailItem").gameObject, "Label").AddComponent<UILabel>();
                cell.MailItemIcon = Child(root, "Icon").AddComponent<UISprite>();
                root.AddComponent<BoxCollider>();
            });
            Resources.AddPrefab(MailPage, root =>
            {
                MailPageController page = root.AddComponent<MailPageController>();
                Set(page, "_tweenController", Tweens(root));
                // The populator built by List lives on a List child of the page, and its
                // ItemPrefab is mailCell's transform.
                Set(page, "itemPopulator", List(root, mailCell));
                Set(page, "itemScrollBar", Child(root, "ScrollBar").AddComponent<UIScrollBar>());
                // Both box buttons are kept in fields as well as being wired. Their labels,
                // PersonalLabel and AccountLabel, are children of the page itself rather than of
                // the buttons.
                Set(page, "personalButton", Button(root, "PersonalButton", page, "OnPersonalBtnClicked"));
                Set(page, "accountButton", Button(root, "AccountButton", page, "OnAccountBtnClicked"));
                Set(page, "personalBtnLabel", Child(root, "PersonalLabel").AddComponent<UILabel>());
                Set(page, "accountBtnLabel", Child(root, "AccountLabel").AddComponent<UILabel>());
                // Uses the same inside-out nesting as the row's take button: the take-all text
                // label sits under GetItemsButton, which calls BatchGetItem.
                Set(page, "getItemsButtonText", Child(Button(root, "GetItemsButton", page, "BatchGetItem").gameObject, "Label").AddComponent<UILabel>());
                Set(page, "mailBoxEmptyMessage", Child(root, "EmptyMessage").AddComponent<UILabel>());
                Button(root, "CloseButton", page, "CloseUI");
            });

            // The billboards (BillboardController loads RankUI): the ranking on the left, one
            // RankCell a row; the player's place now and before on the right.
            GameObject rankCell = Resources.AddPrefab(RankCell, root =>
            {
                root.tag = "ListItem";
                BillboardViewerBehavior cell = root.AddComponent<BillboardViewerBehavior>();
                cell.DisplaySet = root.AddComponent<UIWidget>();
                cell.Background = Child(root, "Background").AddComponent<UISprite>();
                cell.RankIcon = Child(root, "RankIcon").AddComponent<UISprite>();
                // Child names and field names differ here: TheThreeFirstIcon reads the TopIcon
                // child and CellName reads Name. A search for one name will not find the other.
                cell.TheThreeFirstIcon = Child(root, "TopIcon").AddComponent<UISprite>();
                cell.Rank = Child(root, "Rank").AddComponent<UILabel>();
                cell.CellName = Child(root, "Name").AddComponent<UILabel>();
                cell.PointName = Child(root, "PointName").AddComponent<UILabel>();
                cell.Point = Child(root, "Point").AddComponent<UILabel>();
                cell.Message = Child(root, "Message").AddComponent<UILabel>();
                root.AddComponent<BoxCollider>();
            });
            Resources.AddPrefab(RankUI, root =>
            {
                // Unlike the community and mail pages, BillboardViewer keeps its four buttons as
                // plain fields, and no handler is passed to them here.
                BillboardViewer viewer = root.AddComponent<BillboardViewer>();
                viewer.TweenController = Tweens(root);
                viewer.BillboardTitle = Child(root, "Title").AddComponent<UILabel>();
                viewer.NextRefreshTime = Child(root, "NextRefreshTime").AddComponent<UILabel>();
                viewer.ReturnButton = Button(root, "ReturnButton");
                viewer.CloseButton = Button(root, "CloseButton");
                viewer.RuleButton = Button(root, "RuleButton");
                viewer.RewardButton = Button(root, "RewardButton");
                viewer.TopSet = Child(root, "Top");
                viewer.BackgroundSet = Child(root, "Background");
                GameObject left = Child(root, "Left");
                viewer.ViewerLeft = left.AddComponent<BillboardViewerLeft>();
                viewer.ViewerLeft.ItemPopulator = List(left, rankCell);
                // ItemTable is not built separately; it is the very UITable that List created for
                // the populator, so the populator and the left viewer share one table.
                viewer.ViewerLeft.ItemTable = viewer.ViewerLeft.ItemPopulator.Table;
                viewer.ViewerLeft.ItemScrollBar = Child(left, "ScrollBar").AddComponent<UIScrollBar>();
                // ItemEmptySet is a bare child kept as a GameObject, with no component added.
                viewer.ViewerLeft.ItemEmptySet = Child(left, "Empty");
                GameObject right = Child(root, "Right");
                viewer.VierwerRight = right.AddComponent<BillboardViewerRight>();
                viewer.VierwerRight.Title = Child(right, "Title").AddComponent<UILabel>();
                // The right side pairs children to fields by hand. The PreviosPoint child goes to
                // PreviosRoint and CurrentPoint to CurrentRoint, so the field names must be used
                // exactly as declared.
                viewer.VierwerRight.PreviosRank = Child(right, "PreviosRank").AddComponent<UILabel>();
                viewer.VierwerRight.CurrentRank = Child(right, "CurrentRank").AddComponent<UILabel>();
                viewer.VierwerRight.PreviosRoint = Child(right, "PreviosPoint").AddComponent<UILabel>();
                viewer.VierwerRight.CurrentRoint = Child(right, "CurrentPoint").AddComponent<UILabel>();
                viewer.VierwerRight.PreviosPointTitle = Child(right, "PreviosPointTitle").AddComponent<UILabel>();
                viewer.VierwerRight.CurrentPointTitle = Child(right, "CurrentPointTitle").AddComponent<UILabel>();
            });

            // The rules pop-up (RuleController loads RuleUI from a board's rule button).
            Resources.AddPrefab(RuleUI, root =>
            {
                // The rules pop-up is only a tween group, a title, a content label and a close
                // button kept without a handler.
                RuleViewer viewer = root.AddComponent<RuleViewer>();
                viewer.TweenController = Tweens(root);
                viewer.RuleTitle = Child(root, "Title").AddComponent<UILabel>();
                viewer.RuleContent = Child(root, "Content").AddComponent<UILabel>();
                viewer.CloseButton = Button(root, "CloseButton");
            });

            // The login bonus (LoginBounsRoot loads it): the screen-wide tap area that takes the
            // board on (ClickEvent), the board of 14 days' cells (icon, stamp, count), the dialogue
            // and its faces.
            Resources.AddPrefab(LoginBonusUI, root =>
            {
                LoginBounsRoot bonus = root.AddComponent<LoginBounsRoot>();
                // ClickArea sits on the root and calls ClickEvent on LoginBounsRoot, so taps there
                // drive the root component, not the panel.
                Button(root, "ClickArea", bonus, "ClickEvent");
                GameObject panelObject = Child(root, "Panel");
                // The panel object carries its own UIPanel, with LoginBounsPanel and an Animator
                // on the same object. The Animator is added with no controller assigned here.
                panelObject.AddComponent<UIPanel>();
                bonus.BounsPanel = panelObject.AddComponent<LoginBounsPanel>();
                bonus.BounsPanel.LoginAnimator = panelObject.AddComponent<Animator>();
                // The array length and the loop bound are both 14 and must stay equal. A shorter
                // array makes the loop throw IndexOutOfRangeException, and a longer one leaves
                // null cells at the end.
                bonus.BounsPanel.LoginBounsCells = new LoginBounsCell[14];
                for (int i = 0; i < 14; i++)
                {
                    // Cells are named Cell0 to Cell13 in array order, so LoginBounsCells[i] is
                    // always the child Cell+i. The icon sprite, the stamp (hidden from the start),
                    // the bare Check child and the label are created under fixed names, but none
                    // is assigned to a field here.
                    GameObject cell = Child(panelObject, "Cell" + i);
                    Child(cell, "Sprite_Icon").AddComponent<UISprite>();
                    Child(cell, "Sprite_Stamp").SetActive(false);
                    Child(cell, "Check");
                    Child(cell, "Label").AddComponent<UILabel>();
                    bonus.BounsPanel.LoginBounsCells[i] = cell.AddComponent<LoginBounsCell>();
                }
                // The opening tween group goes on the root itself, while the dialogue gets its own
                // UIPlayTween.
                bonus.OpenTweenController = Tweens(root);
                bonus.DialogueObj = Child(root, "Dialogue");
                bonus.DialogueTweenController = bonus.DialogueObj.AddComponent<UIPlayTween>();
                // With EnableThenPlay, NGUI activates the dialogue object if it is inactive when
                // its tween plays, so the dialogue can be hidden between lines and still appear on
                // play.
                bonus.DialogueTweenController.ifDisabledOnPlay = AnimationOrTween.EnableCondition.EnableThenPlay;
                bonus.TextLabel = Child(bonus.DialogueObj, "Text").AddComponent<UILabel>();
                bonus.RoundObject = Child(root, "Round");
                bonus.RoundText = Child(bonus.RoundObject, "Text").AddComponent<UILabel>();
                // The first group has a Name but no Object, so its Object stays null. Only the two
                // other groups point at real children, Face1 and Face2.
                LoginBounsRoot.NameFaceGroup noFace = new LoginBounsRoot.NameFaceGroup { Name = "0" };
                LoginBounsRoot.NameFaceGroup first = new LoginBounsRoot.NameFaceGroup { Name = "Drama_Login1", Object = Child(root, "Face1") };
                LoginBounsRoot.NameFaceGroup second = new LoginBounsRoot.NameFaceGroup { Name = "Drama_Login2", Object = Child(root, "Face2") };
                // Both faces start inactive, so neither shows until the bonus code turns one on.
                first.Object.SetActive(false);
                second.Object.SetActive(false);
                // _nameFaceGroups is private and written by reflection. The array order noFace,
                // first, second is the order the bonus code receives.
                Set(bonus, "_nameFaceGroups", new[] { noFace, first, second });
            });

            // The reward boards (RewardController loads RewardUI): a board's rewards, one
            // RewardCell a row, and the buttons to the other boards.
            GameObject rewardCell = Resources.AddPrefab(RewardCell, root =>
            {
                root.tag = "ListItem";
                RewardViewerBehavior cell = root.AddComponent<RewardViewerBehavior>();
                cell.DisplaySet = root.AddComponent<UIWidget>();
                cell.RewardIcon = Child(root, "Icon").AddComponent<UISprite>();
                // The finished icon and its left and right backgrounds are three separate sprites,
                // each on its own child.
                cell.RewardFinishedIcon = Child(root, "FinishedIcon").AddComponent<UISprite>();
                cell.RewardFinishedBackgroundLeft = Child(root, "FinishedLeft").AddComponent<UISprite>();
                cell.RewardFinishedBackgroundRight = Child(root, "FinishedRight").AddComponent<UISprite>();
                cell.RewardSubIcon = Child(root, "SubIcon").AddComponent<UISprite>();
                cell.RewardTitle = Child(root, "Title").AddComponent<UILabel>();
                cell.RewardContent = Child(root, "Content").AddComponent<UILabel>();
                cell.RewardSubTitle = Child(root, "SubTitle").AddComponent<UILabel>();
                cell.RewardSubContent = Child(root, "SubContent").AddComponent<UILabel>();
                root.AddComponent<BoxCollider>();
            });
            Resources.AddPrefab(RewardUI, root =>
            {
                RewardViewer viewer = root.AddComponent<RewardViewer>();
                viewer.TweenController = Tweens(root);
                viewer.ItemPopulator = List(root, rewardCell);
                // ScrollViewTweener goes on the object List created, the one that also holds the
                // UIPanel and InfiniteScrollView.
                viewer.ScrollViewTweener = viewer.ItemPopulator.gameObject.AddComponent<UIPlayTween>();
                viewer.Title = Child(root, "Title").AddComponent<UILabel>();
                viewer.Content = Child(root, "Content").AddComponent<UILabel>();
                viewer.NextRefresTime = Child(root, "NextRefreshTime").AddComponent<UILabel>();
                viewer.ReturnButton = Button(root, "ReturnButton");
                viewer.CloseButton = Button(root, "CloseButton");
                // The three bottom arrays are parallel: index i in BottomLabel, BottomButtons and
                // BottomToggles always refers to the one child named by the digit i, from 0 to 2.
                viewer.BottomLabel = new UILabel[3];
                viewer.BottomButtons = new UIButton[3];
                viewer.BottomToggles = new UIToggle[3];
                // A tab a board of the kind, named by its place (UIClassRpStageButton tells it).
                for (int i = 0; i < 3; i++)
                {
                    GameObject button = Child(root, i.ToString());
                    button.AddComponent<BoxCollider>();
                    // Storing UIClassRpStageButton in a UIButton array compiles only because it
                    // derives from UIButton. The same object also holds the UIToggle and the
                    // collider, making one object the tab, its toggle state and its tap target.
                    viewer.BottomButtons[i] = button.AddComponent<UIClassRpStageButton>();
                    viewer.BottomToggles[i] = button.AddComponent<UIToggle>();
                    viewer.BottomLabel[i] = Child(button, "Label").AddComponent<UILabel>();
                }
            });

            // The input dialog's centre for a text (InputBaseController, GamePrefabs.Menus, loads it
            // as the class name is asked).
            Resources.AddPrefab(InputValueStringSet, root =>
            {
                // The input, result and text labels each come from their own child, and no handler
                // is wired here.
                InputValueStringController center = root.AddComponent<InputValueStringController>();
                center.InputController = Child(root, "Input").AddComponent<UIInput>();
                center.InputResult = Child(root, "Result").AddComponent<UILabel>();
                center.InputCenterText = Child(root, "Text").AddComponent<UILabel>();
            });

            // The daily quest page (KatuyakuUIMain loads it): one cell a task line, copied from
            // the page's cell template, the close button; the page's own warning dialog.
            Resources.AddPrefab(KatuyakuUI, root =>
            {
                // The main component sits on the root. The page, its cell template and the warning
                // dialog are built underneath and tied back to it at the end through KatuyakuPage
                // and KatuyakuWarning.
                Zenlebex.WB.KatuyakuUIMain main = root.AddComponent<Zenlebex.WB.KatuyakuUIMain>();
                GameObject pageObject = Child(root, "Page");
                Zenlebex.WB.KatuyakuUIPage page = pageObject.AddComponent<Zenlebex.WB.KatuyakuUIPage>();
                page.TitleLabel = Child(pageObject, "Title").AddComponent<UILabel>();
                // AchieveRate is a plain nested object created with new rather than a component;
                // it exists only as this field's value, holding the two labels.
                page.AchieveRate = new Zenlebex.WB.KatuyakuUIPage.KatuyakuAchieveRate();
                page.AchieveRate.CurrentValue = Child(pageObject, "AchieveCurrent").AddComponent<UILabel>();
                page.AchieveRate.MaxValue = Child(pageObject, "AchieveMax").AddComponent<UILabel>();
                GameObject scroll = Child(pageObject, "Scroll");
                page.CellScrollView = scroll.AddComponent<UIScrollView>();
                page.TypeCellGrid = Child(scroll, "Grid").AddComponent<UIGrid>();
                page.ResetNotice = Child(pageObject, "ResetNotice").AddComponent<UILabel>();
                // TypeCell is a child of the page object, not of the Grid, so the template sits
                // outside the grid that holds the task lines.
                GameObject cellObject = Child(pageObject, "TypeCell");
                Zenlebex.WB.KatuyakuUITypeCell cell = cellObject.AddComponent<Zenlebex.WB.KatuyakuUITypeCell>();
                cell.CellAditionalFrame = Child(cellObject, "Frame").AddComponent<UISprite>();
                cell.CellTypeMark = Child(cellObject, "TypeMark").AddComponent<UISprite>();
                cell.CellContent = Child(cellObject, "Content").AddComponent<UILabel>();
                GameObject bar = Child(cellObject, "Progress");
                cell.CellProgressBar = bar.AddComponent<Zenlebex.WB.KatuyakuProgressBar>();
                // The slider and KatuyakuProgressBar share the Progress object. ProgressRatioLabel
                // is kept as a bare GameObject, while the current and complete values are
                // UILabels.
                cell.CellProgressBar.ProgressSlider = bar.AddComponent<UISlider>();
                cell.CellProgressBar.ProgressRatioLabel = Child(bar, "Ratio");
                cell.CellProgressBar.CurrentProgress = Child(bar, "Current").AddComponent<UILabel>();
                cell.CellProgressBar.CompleteValue = Child(bar, "Complete").AddComponent<UILabel>();
                // CellItem, like AchieveRate, is a nested object created with new. Its icon object
                // also gets a UIButton, with no handler attached here.
                cell.CellItem = new Zenlebex.WB.KatuyakuUITypeCell.KatuyakuItem();
                GameObject icon = Child(cellObject, "ItemIcon");
                cell.CellItem.Icon = icon.AddComponent<UISprite>();
                icon.AddComponent<UIButton>();
                cell.CellItem.Name = Child(cellObject, "ItemName").AddComponent<UILabel>();
                cell.CellItem.Amount = Child(cellObject, "ItemAmount").AddComponent<UILabel>();
                // ActiveButton calls OnClickObtain on the cell. Its background sprite goes on the
                // button object itself, and its text on a Label child of it.
                cell.ActiveButton = Button(cellObject, "ActiveButton", cell, "OnClickObtain");
                cell.ActiveButtonBack = cell.ActiveButton.gameObject.AddComponent<UISprite>();
                cell.ActiveButtonLabel = Child(cell.ActiveButton.gameObject, "Label").AddComponent<UILabel>();
                cell.FinishedMask = Child(cellObject, "FinishedMask");
                page.KatuyakuTypeCell = cell;
                // This close button is on the page object and calls ClosePage on the page
                // component, not on the main component.
                Button(pageObject, "CloseButton", page, "ClosePage");
                main.KatuyakuPage = page;
                GameObject warning = Child(root, "Warning");
                // The warning's Info label and the decision button's Label are created but not
                // stored; only the UIWarningInfo component is handed to main.
                main.KatuyakuWarning = warning.AddComponent<UIWarningInfo>();
                Child(warning, "Info").AddComponent<UILabel>();
                Child(Child(warning, "DecisionButton"), "Label").AddComponent<UILabel>();
            });

            // The trade page (UITransactionHelper loads it): both sides' lists, lock and confirm,
            // the money box, the result panel.
            Resources.AddPrefab(TransactionPage, root =>
            {
                // UITransactionHelper on the root gets no fields here. Everything the trade page
                // reads hangs off the TranCenter child and its UITranCenterController.
                root.AddComponent<UITransactionHelper>();
                GameObject center = Child(root, "TranCenter");
                UITranCenterController page = center.AddComponent<UITranCenterController>();
                // These are two separate tween groups, one on the Background child and one on
                // TradeList; each Tweens call puts its controller on the object it is given.
                page.BackgroundTweenController = Tweens(Child(center, "Background"));
                page.TweenController = Tweens(Child(center, "TradeList"));
                GameObject select = Child(center, "Select");
                page.SelectController = select.AddComponent<UITranSelectController>();
                // The select panel has its own tween group, a clear and a next button kept without
                // handlers, and a count label.
                page.SelectController.TweenController = Tweens(select);
                page.SelectController.ClearButton = Button(select, "ClearButton");
                page.SelectController.NextButton = Button(select, "NextButton");
                page.SelectController.CurrentSelectItemCount = Child(select, "Count").AddComponent<UILabel>();
                // The title and backpack count are children of the Top object, reached through the
                // component's gameObject.
                page.SelectTop = Child(center, "Top").AddComponent<UITranSelectTop>();
                page.SelectTop.Title = Child(page.SelectTop.gameObject, "Title").AddComponent<UILabel>();
                page.SelectTop.BackPackStackNum = Child(page.SelectTop.gameObject, "BackPackNum").AddComponent<UILabel>();
                page.CenterResult = TradeResult(Child(center, "Result"));
                // Both sides come from the same TradeList helper, so self and trader lists each
                // have six cells and the same lock children.
                page.SelfList = TradeList(Child(center, "SelfList"));
                page.TraderList = TradeList(Child(center, "TraderList"));
                page.SubmitButton = Button(center, "SubmitButton");
                Button(center, "CloseButton", page, "OnCloseBtnClicked");
                // SubmitLabel is a child of the submit button's object, so it is looked up through
                // SubmitButton once that button has been created.
                page.SubmitLabel = Child(page.SubmitButton.gameObject, "Label").AddComponent<UILabel>();
                page.ConfirmButton = Button(center, "ConfirmButton");
                // The confirm sprite is added to the button's object. The collider is fetched with
                // GetComponent, not added, so it is whichever BoxCollider that object already
                // carries.
                page.ConfirmWidget = page.ConfirmButton.gameObject.AddComponent<UISprite>();
                page.ConfirmBtnCollider = page.ConfirmButton.GetComponent<BoxCollider>();
                // EnableColor and DisableColor are Unity's white and gray constants.
                page.EnableColor = Color.white;
                page.DisableColor = Color.gray;
                GameObject money = Child(center, "InputMoney");
                // The money box carries its own collider so that taps reach its UIInput.
                money.AddComponent<BoxCollider>();
                page.InputMoney = money.AddComponent<UIInput>();
                page.SelectItemSet = Child(center, "SelectItemSet");
                // SelectItemSet starts hidden.
                page.SelectItemSet.SetActive(false);
            });
        }

        /// <summary>
        /// The community menu's pages by CommunityType (the top bar's community page and the main
        /// menu's community group each hold one): search (by name or nearby), the class page (its
        /// groups, AddClassGroups), the friend/block lists, the class board and the team page.
        /// </summary>
        private static CommunityMenu AddCommunityMenu(GameObject parent, GameObject playerCell)
        {
            CommunityMenu menu = Child(parent, "Menu").AddComponent<CommunityMenu>();
            // Pages has five slots, and each slot is filled by casting a CommunityType to int. A
            // CommunityType value of 5 or more would throw IndexOutOfRangeException here.
            menu.Pages = new GameObject[5];

            GameObject search = Child(menu.gameObject, "Search");
            // The search, friend, class board and team pages each get a 0.1 second TweenAlpha on
            // their root. The class page itself gets none; only its parts do.
            search.AddComponent<TweenAlpha>().duration = 0.1f;
            UIObjPlayerInfoList searchList = search.AddComponent<UIObjPlayerInfoList>();
            // The search and friend lists both use the same playerCell prefab, so both show the
            // same row with its action buttons.
            searchList.ItemPopulator = List(search, playerCell);
            searchList.Input = Child(search, "Input").AddComponent<UIInput>();
            // The area and friend buttons are kept as fields as well as wired; the search button
            // is only wired to OnClickSearch.
            searchList.AreaButton = Button(search, "AreaButton", searchList, "OnClickArea");
            searchList.FriendButton = Button(search, "FriendButton", searchList, "OnClickFriend");
            Button(search, "SearchButton", searchList, "OnClickSearch");
            menu.Pages[(int)CommunityType.Search] = search;

            GameObject classPage = Child(menu.gameObject, "Class");
            // AddClassGroups must run first. AddClassGroupButtons looks up the UIGroupManager and
            // the RPMedal, ClassInfo and ClassManageMemberList children that AddClassGroups
            // creates; without them it gets null.
            AddClassGroups(classPage);
            AddClassGroupButtons(classPage);
            menu.Pages[(int)CommunityType.Class] = classPage;

            GameObject friends = Child(menu.gameObject, "Friend");
            friends.AddComponent<TweenAlpha>().duration = 0.1f;
            UIObjFriendList friendList = friends.AddComponent<UIObjFriendList>();
            friendList.ItemPopulator = List(friends, playerCell);
            friendList.MyInput = Child(friends, "Input").AddComponent<UIInput>();
            friendList.FriendBtn = Button(friends, "FriendButton", friendList, "OnClickFriend");
            friendList.BlackBtn = Button(friends, "BlackButton", friendList, "OnClickBlack");
            Button(friends, "SearchButton", friendList, "OnClickSearch");
            Button(friends, "EditButton", friendList, "OnEdit");
            // Inputlabel is filled from the Mood child, and Label from the Label child.
            friendList.Inputlabel = Child(friends, "Mood").AddComponent<UILabel>();
            friendList.Label = Child(friends, "Label").AddComponent<UILabel>();
            menu.Pages[(int)CommunityType.Friend] = friends;
            // ClassBoard returns the board component, so the slot holds its gameObject. The class
            // page builds its own board with the same helper under another name.
            menu.Pages[(int)CommunityType.ClassChatBoard] = ClassBoard(menu.gameObject, "ClassChatBoard").gameObject;
            menu.Pages[(int)CommunityType.Team] = TeamPage(menu.gameObject);
            // Every page starts inactive, so the menu shows none until one is chosen. The null
            // test skips any slot the code above leaves unfilled.
            foreach (GameObject tab in menu.Pages)
            {
                if (tab != null)
                {
                    tab.SetActive(false);
                }
            }
            return menu;
        }

        /// <summary>
        /// The community menu's team page (UIObjTeamPage): the title and the team's quest
        /// (LeaderInfo), the member rows' table as its second child; a row (TeamMemberCell, its
        /// name the member's) opens its buttons (SubInfo/BtnGrid), each to its TeamPlayerInfo handler.
        /// </summary>
        private static GameObject TeamPage(GameObject parent)
        {
            GameObject memberCell = Resources.AddPrefab(TeamMemberCell, root =>
            {
                // The row's collider, UIPlayTween and TeamPlayerInfo all sit on its root; the play
                // tween's target is not set here.
                root.AddComponent<BoxCollider>();
                root.AddComponent<UIPlayTween>();
                TeamPlayerInfo cell = root.AddComponent<TeamPlayerInfo>();
                // Each name in TeamPlayerInfo.LabelIndex except Count becomes a child with a
                // UILabel. For an enum A, B, Count, children A and B are made and no Count child
                // exists.
                foreach (string label in System.Enum.GetNames(typeof(TeamPlayerInfo.LabelIndex)))
                {
                    if (label != "Count")
                    {
                        Child(root, label).AddComponent<UILabel>();
                    }
                }
                // Job is added as a sprite, separately from the enum loop.
                Child(root, "Job").AddComponent<UISprite>();
                GameObject grid = Child(Child(root, "SubInfo"), "BtnGrid");
                // keys is parallel to TeamPlayerInfo.OperatorBtnIndex: entry i goes into
                // BtnLocalize[i] for the button named after enum value i. BtnLabel and BtnLocalize
                // are not allocated here, so they must already hold at least nine slots each.
                string[] keys = { "513", "315", "317", "514", "517", "516", "316", "524", "515" };
                for (int i = 0; i < keys.Length; i++)
                {
                    // Casting i to the enum and calling ToString gives the member's name, so
                    // member Foo at value i yields Foo_Button wired to OnClickFoo. A value with no
                    // member prints as its number, giving for example 8_Button and OnClick8.
                    string button = ((TeamPlayerInfo.OperatorBtnIndex)i).ToString();
                    cell.BtnLabel[i] = Button(grid, button + "_Button", cell, "OnClick" + button).gameObject.AddComponent<UILabel>();
                    cell.BtnLocalize[i] = keys[i];
                }
            });
            GameObject team = Child(parent, "Team");
            team.AddComponent<TweenAlpha>().duration = 0.1f;
            UIObjTeamPage page = team.AddComponent<UIObjTeamPage>();
            // MemberInfoPrefab receives the registered TeamMemberCell object itself, not a copy
            // made here.
            page.MemberInfoPrefab = memberCell;
            GameObject leader = Child(team, "LeaderInfo");
            // The UITableController sits on the MemberList child, and its Table is a UITable on a
            // Table child beneath it.
            page.MemberInfoList = Child(team, "MemberList").AddComponent<UITableController>();
            page.MemberInfoList.Table = Child(page.MemberInfoList.gameObject, "Table").AddComponent<UITable>();
            // The leader object's AbilityDisplayer takes TeamName as its NameLabel. Its ValueLabel
            // is the label on LeaderInfo/title02/bk01/Label, the same object that is kept as
            // MissionTitle.
            page.TeamAndMissionTitle = leader.AddComponent<AbilityDisplayer>();
            page.TeamAndMissionTitle.NameLabel = Child(leader, "TeamName").AddComponent<UILabel>();
            page.MissionTitle = Child(Child(Child(leader, "title02"), "bk01"), "Label");
            page.TeamAndMissionTitle.ValueLabel = page.MissionTitle.AddComponent<UILabel>();
            // MissionTitleInfo is a separate label on the Mission child.
            page.MissionTitleInfo = Child(leader, "Mission").AddComponent<UILabel>();
            return team;
        }

        /// <summary>
        /// The main menu's "CommunityPage" group (its main page's community button): the top bar
        /// (title 221, return and close) and the community buttons (UIObjCommunityButton: a tab a
        /// page of the menu they hold, and return).
        /// </summary>
        private static void AddCommunityGroup(GameObject mainUI)
        {
            UIObjCommunityButton buttons = Piece<UIObjCommunityButton>(mainUI, "CommunityButtons");
            // tabs holds pairs, child name then handler, and the loop steps by two over twelve
            // entries to make six buttons. For example, i = 0 wires Search to OnSearchPressed, and
            // i = 10 wires ReturnButton to OnReturnPressed. An odd length would make tabs[i + 1]
            // run past the end.
            string[] tabs = { "Search", "OnSearchPressed", "Class", "OnClassPressed", "ClassChatBoard", "OnClassChatBoardPressed",
                "Friend", "OnFriendPressed", "Team", "OnTeamPressed", "ReturnButton", "OnReturnPressed" };
            for (int i = 0; i < tabs.Length; i += 2)
            {
                Button(buttons.gameObject, tabs[i], buttons, tabs[i + 1]);
            }
            // This second menu loads the PlayerCell prefab back by its path, so RegisterSocial
            // must already have registered it. The menu is built under the buttons object, not
            // under the main UI.
            AddCommunityMenu(buttons.gameObject, (GameObject)Resources.Load(PlayerCell));
            // Passing true lets GetComponentInChildren find the top bar even while it is inactive.
            UIObjPlayerInfoTop top = mainUI.GetComponentInChildren<UIObjPlayerInfoTop>(true);
            // Array.Find returns null when no UIGroup on the main UI is named CommunityPage, and
            // the assignment then throws NullReferenceException. When the group is found, its
            // UIObjects are replaced by the top bar and the buttons, in that order.
            System.Array.Find(mainUI.GetComponents<UIGroup>(), g => g.GroupName == "CommunityPage").UIObjects = new UIObject[] { top, buttons };
        }

        /// <summary>
        /// The class page's groups (its UIGroupManager on the community menu's class page, opened
        /// with it; its buttons change to them by name): "InitMenu" (the start) and "ClassMain",
        /// the top right buttons (class list, rankings, management), the RP medal (the week's RP,
        /// the reward boards) and the class's info bar (leaving, the message board's button), which
        /// sends a player in no class on to "NotJoinClass" (its notice in the bar's place);
        /// "ClassJoinList", creating a class, the classes to apply to and finding one;
        /// "ClassManage", the members and appliers (and the settings' button); "RewardThisWeek",
        /// the weekly RP reward track; "ClassSetting" and "MessageBoard"; "Empty" while a board
        /// opened over it is up. The list, management and settings groups show the top bar (its
        /// title and close back to "InitMenu").
        /// </summary>
        private static void AddClassGroups(GameObject classPage)
        {
            // StartGroup, ReturnGroup and EmptyGroup are plain names, and each must match a group
            // that Group creates further down on this same object.
            UIGroupManager pages = classPage.AddComponent<UIGroupManager>();
            pages.Name = "ClassPage";
            pages.StartGroup = "InitMenu";
            pages.ReturnGroup = "InitMenu";
            pages.EmptyGroup = "Empty";
            // One UIClassManageTop is shared by the ClassManage, ClassSetting and ClassJoinList
            // groups.
            UIClassManageTop top = Piece<UIClassManageTop>(classPage, "ClassManageTop");
            top.ClassManageTitle = Child(top.gameObject, "Title").AddComponent<UILabel>();
            Button(top.gameObject, "CloseButton", top, "CloseButtonClicked");
            // ClassMemberCell is registered every time AddClassGroups runs, which happens once for
            // each community menu built.
            GameObject memberCell = Resources.AddPrefab(ClassMemberCell, root =>
            {
                root.tag = "ListItem";
                UIClassManageMemeberListBehavior cell = root.AddComponent<UIClassManageMemeberListBehavior>();
                cell.DisplaySet = root.AddComponent<UIWidget>();
                // NewMember and the two sub-menus are kept as plain GameObjects; the rows' labels
                // and career sprite follow.
                cell.NewMember = Child(root, "NewMember");
                cell.MemberSubMenu = Child(root, "MemberSubMenu");
                cell.ApplierSubMenu = Child(root, "ApplierSubMenu");
                cell.MemberName = Child(root, "Name").AddComponent<UILabel>();
                cell.MemberLevel = Child(root, "Level").AddComponent<UILabel>();
                cell.MemberRank = Child(root, "Rank").AddComponent<UILabel>();
                cell.MemberOnline = Child(root, "Online").AddComponent<UILabel>();
                cell.MemberReroute = Child(root, "Reroute").AddComponent<UILabel>();
                cell.MemberCareer = Child(root, "Career").AddComponent<UISprite>();
                cell.CellPlayTween = root.AddComponent<UIPlayTween>();
                // The cell's UIPlayTween targets MemberSubMenu, and EnableThenPlay activates that
                // sub-menu first if it is inactive.
                cell.CellPlayTween.tweenTarget = cell.MemberSubMenu;
                cell.CellPlayTween.ifDisabledOnPlay = AnimationOrTween.EnableCondition.EnableThenPlay;
                // A toggle a position (by GuildPosition), then the kick button; the applier's yes and no.
                string[] rankHandlers = { "ToggleValueChangeMember", "ToggleValueChangeSubLeader", "ToggleValueChangeLeader" };
                cell.Toggle = new UIToggle[3];
                // The loop runs over the Toggle array, three entries long to match rankHandlers.
                // Toggle0 calls ToggleValueChangeMember, Toggle1 SubLeader and Toggle2 Leader, and
                // each toggle lives under MemberSubMenu with its own collider.
                for (int i = 0; i < cell.Toggle.Length; i++)
                {
                    GameObject toggle = Child(cell.MemberSubMenu, "Toggle" + i);
                    toggle.AddComponent<BoxCollider>();
                    cell.Toggle[i] = toggle.AddComponent<UIToggle>();
                    // onChange invokes the method named by string, so these names must match
                    // methods on UIClassManageMemeberListBehavior.
                    cell.Toggle[i].onChange.Add(new EventDelegate(cell, rankHandlers[i]));
                }
                // Kick belongs to the member sub-menu; permit and cancel belong to the applier
                // sub-menu.
                Button(cell.MemberSubMenu, "KickButton", cell, "OnKickOutClicked");
                Button(cell.ApplierSubMenu, "PermitButton", cell, "SendApplierPermit");
                Button(cell.ApplierSubMenu, "CancelButton", cell, "SendApplierCancel");
                root.AddComponent<BoxCollider>();
            });
            GameObject membersObject = Child(classPage, "ClassManageMemberList");
            membersObject.AddComponent<TweenAlpha>().duration = 0.1f;
            UIClassManageMemberList members = membersObject.AddComponent<UIClassManageMemberList>();
            members.ItemPopulator = List(membersObject, memberCell);
            // ClassManage pairs the shared top bar with the member list.
            Group(classPage, "ClassManage", top, members);
            // AddClassSettingAndBoard runs here so it can hand the same top bar to the
            // ClassSetting group.
            AddClassSettingAndBoard(classPage, top);

            GameObject topRightObject = Child(classPage, "ClassTopRight");
            topRightObject.AddComponent<TweenAlpha>().duration = 0.1f;
            UIClassManageTopRight topRight = topRightObject.AddComponent<UIClassManageTopRight>();
            topRight.TopRightTitle = Child(topRightObject, "Title").AddComponent<UILabel>();
            topRight.TopRightButtonGrid = Child(topRightObject, "Buttons").AddComponent<UIGrid>();
            // Caption receives a label and a text key. For ClassList and ClassRank the labels are
            // kept, while ClassManage is kept as the button itself.
            topRight.ClassListButton = Caption(Button(topRight.TopRightButtonGrid.gameObject, "ClassList", topRight, "ClassListButtonClicked").gameObject.AddComponent<UILabel>(), "CLASS_LIST");
            topRight.ClassRankButton = Caption(Button(topRight.TopRightButtonGrid.gameObject, "ClassRank", topRight, "ClassRankButtonClicked").gameObject.AddComponent<UILabel>(), "467");
            topRight.ClassManagerButton = Button(topRight.TopRightButtonGrid.gameObject, "ClassManage", topRight, "ClassManageButtonClicked");
            Button(topRightObject, "CloseButton", topRight, "CloseButtonClicked");
            GameObject medalObject = Child(classPage, "RPMedal");
            medalObject.AddComponent<TweenAlpha>().duration = 0.1f;
            UIRPMedalAll medal = medalObject.AddComponent<UIRPMedalAll>();
            medal.RewardIcon = Child(medalObject, "Icon").AddComponent<UISprite>();
            medal.RPTitle = Child(medalObject, "Title").AddComponent<UILabel>();
            medal.WeekRP = Child(medalObject, "WeekRP").AddComponent<UILabel>();
            medal.NextRewardName = Child(medalObject, "NextReward").AddComponent<UILabel>();
            // The points sit under the next reward's name: with every stage reached the code hides the name, and them with it.
            medal.MyPtLabel = Child(medal.NextRewardName.gameObject, "MyPt").AddComponent<UILabel>();
            medal.NeedPtLabel = Child(medal.NextRewardName.gameObject, "NeedPt").AddComponent<UILabel>();
            medal.TakeAllObject = Child(medalObject, "TakeAll");
            // The whole medal object is tappable: its collider is kept in RPButtonCollider, and
            // its UIButton calls OnPressRewardBK.
            medal.RPButtonCollider = medalObject.AddComponent<BoxCollider>();
            medalObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(medal, "OnPressRewardBK"));
            GameObject infoObject = Child(classPage, "ClassInfo");
            infoObject.AddComponent<TweenAlpha>().duration = 0.1f;
            UIRPClassInfoBar info = infoObject.AddComponent<UIRPClassInfoBar>();
            info.GuildTitle = Child(infoObject, "Title").AddComponent<UILabel>();
            info.GuildRPNum = Child(infoObject, "RP").AddComponent<UILabel>();
            info.GuildMemberNum = Child(infoObject, "MemberNum").AddComponent<UILabel>();
            info.GuildLevel = Child(infoObject, "Rank").AddComponent<UILabel>();
            info.GuildLevelSprite = Child(infoObject, "RankIcon").AddComponent<UISprite>();
            info.ClassMemberCount = Child(infoObject, "MemberTitle").AddComponent<UILabel>();
            Button(infoObject, "LeaveButton", info, "OnPressLeaveClass");
            // InitMenu and ClassMain hold the same three objects, and both list the info bar as
            // their one forward tween callback object.
            Group(classPage, "InitMenu", topRight, medal, info).NeedTweenerForwardCallbackObjects = new UIObject[] { info };
            Group(classPage, "ClassMain", topRight, medal, info).NeedTweenerForwardCallbackObjects = new UIObject[] { info };
            // Empty holds no objects; it is the name given to EmptyGroup.
            Group(classPage, "Empty");
            GameObject notJoinObject = Child(classPage, "NotJoin");
            notJoinObject.AddComponent<TweenAlpha>().duration = 0.1f;
            UIClassNotJoin notJoin = notJoinObject.AddComponent<UIClassNotJoin>();
            // The notice label sits on the NotJoin object itself, not on a child.
            notJoin.NotJoinClassLabel = notJoinObject.AddComponent<UILabel>();
            // The not-joined group keeps the top right buttons and the medal but puts the notice
            // where the info bar would be.
            Group(classPage, UIClassHelper.NotJoinClass, topRight, medal, notJoin);

            GameObject joinObject = Child(classPage, "ClassJoinButton");
            joinObject.AddComponent<TweenAlpha>().duration = 0.1f;
            UIClassJoinButton join = joinObject.AddComponent<UIClassJoinButton>();
            join.SearchInput = Child(joinObject, "SearchInput").AddComponent<UIInput>();
            Button(joinObject, "SetupButton", join, "OnSetupClicked");
            Button(joinObject, "SearchButton", join, "OnSearchClicked");
            Button(joinObject, "UpdateButton", join, "OnUpdateClicked");
            GameObject classCell = Resources.AddPrefab(ClassListCell, root =>
            {
                root.tag = "ListItem";
                UIClassListBehavior cell = root.AddComponent<UIClassListBehavior>();
                cell.DisplaySet = root.AddComponent<UIWidget>();
                // Wire fills the cell's fields, and JoinButton is used on the very next line. Wire
                // must therefore set it, or the Add call throws.
                Wire(cell);
                cell.JoinButton.onClick.Add(new EventDelegate(cell, "OnCellButtonClicked"));
                root.AddComponent<BoxCollider>();
            });
            GameObject listObject = Child(classPage, "ClassJoinList");
            listObject.AddComponent<TweenAlpha>().duration = 0.1f;
            UIClassJoinList list = listObject.AddComponent<UIClassJoinList>();
            list.ItemPopulator = List(listObject, classCell);
            // The join list group combines the shared top bar, the join buttons and the class
            // list.
            Group(classPage, "ClassJoinList", top, join, list);

            GameObject go = Child(classPage, "RewardThisWeek");
            UIRewardThisWeek week = go.AddComponent<UIRewardThisWeek>();
            go.AddComponent<TweenAlpha>().duration = 0.1f;
            week.WeekRPTitle = Child(go, "Title").AddComponent<UILabel>();
            week.CollectDsc = Child(go, "CollectDsc").AddComponent<UILabel>();
            week.CollectDay = Child(go, "CollectDay").AddComponent<UILabel>();
            week.RPIntroButton = Child(go, "IntroButton").AddComponent<UILabel>();
            week.StageRp = Child(go, "StageRp").AddComponent<UILabel>();
            week.StageRpInfo = Child(go, "StageRpInfo").AddComponent<UILabel>();
            week.StageRewardName = Child(go, "StageRewardName").AddComponent<UILabel>();
            week.StageRewardIntro = Child(go, "StageRewardIntro").AddComponent<UILabel>();
            week.RpSelectIcon = Child(go, "SelectIcon").AddComponent<UISprite>();
            Button(go, "RewardButton", week, "OnRewardIconClicked");
            Button(go, "ReturnButton", week, "OnReturnBtnClicked");
            week.ProgressBar = Child(go, "ProgressBar").AddComponent<UISlider>();
            // Five stages with three parallel arrays: the child named by digit i supplies
            // RpIcon[i], RewardTakeObject[i] and RewardSelect[i].
            week.RpIcon = new UISprite[5];
            week.RewardTakeObject = new GameObject[5];
            week.RewardSelect = new GameObject[5];
            for (int i = 0; i < 5; i++)
            {
                GameObject stage = Child(go, i.ToString());
                stage.AddComponent<BoxCollider>();
                // The stage's button component is added but not stored in a field here.
                stage.AddComponent<UIClassRpStageButton>();
                week.RpIcon[i] = Child(stage, "Icon").AddComponent<UISprite>();
                week.RewardTakeObject[i] = Child(stage, "Taken");
                Child(week.RewardTakeObject[i], "Label").AddComponent<UILabel>();
                // Both the taken mark and the select mark start hidden.
                week.RewardTakeObject[i].SetActive(false);
                week.RewardSelect[i] = Child(stage, "Select");
                week.RewardSelect[i].SetActive(false);
            }
            Group(classPage, "RewardThisWeek", week);
        }

        /// <summary>
        /// The taps into the class groups that no code names: the RP medal's week button changes
        /// the class page to "RewardThisWeek", the class info bar's board button to "MessageBoard",
        /// the member list's settings button to "ClassSetting" (the class page's top right buttons
        /// lead on to "ClassJoinList" and "ClassManage").
        /// </summary>
        private static void AddClassGroupButtons(GameObject classPage)
        {
            UIGroupManager menu = classPage.GetComponent<UIGroupManager>();
            // This Button form takes the manager, its Change method and a group name; for example,
            // BtnWeek passes RewardThisWeek. transform.Find returns null for a missing child, and
            // reading gameObject from that null throws, so all three names must match children
            // made in AddClassGroups.
            Button(classPage.transform.Find("RPMedal").gameObject, "BtnWeek", menu, "Change", "RewardThisWeek");
            Button(classPage.transform.Find("ClassInfo").gameObject, "MessageBoardButton", menu, "Change", "MessageBoard");
            Button(classPage.transform.Find("ClassManageMemberList").gameObject, "SettingButton", menu, "Change", "ClassSetting");
        }

        /// <summary>
        /// The class's settings ("ClassSetting", from the management page's button: the join
        /// setting's toggles by GuildApplySetting, the description) and message board
        /// ("MessageBoard", from the class page's button: the notice, the posts, the close button
        /// back to the class page).
        /// </summary>
        private static void AddClassSettingAndBoard(GameObject classPage, UIClassManageTop top)
        {
            GameObject settingObject = Child(classPage, "ClassManageSetting");
            settingObject.AddComponent<TweenAlpha>().duration = 0.1f;
            UIClassManageSetting setting = settingObject.AddComponent<UIClassManageSetting>();
            setting.DescriptionLabel = Child(settingObject, "Description").AddComponent<UILabel>();
            setting.DescriptionInput = Child(settingObject, "DescriptionInput").AddComponent<UIInput>();
            Button(settingObject, "DescriptionButton", setting, "OnDescriptionEnter");
            // The array is sized by GuildApplySetting.Last, but only FirstJoinSetting to
            // ThirdJoinSetting inclusive are filled. Any other index stays null.
            setting.Toggle = new UIToggle[(int)global::Protocol.GuildApplySetting.Last];
            for (int i = UIClassHelper.FirstJoinSetting; i <= UIClassHelper.ThirdJoinSetting; i++)
            {
                // Each toggle's child is named after its GuildApplySetting member, through a cast
                // and ToString.
                GameObject toggle = Child(settingObject, ((global::Protocol.GuildApplySetting)i).ToString());
                toggle.AddComponent<BoxCollider>();
                setting.Toggle[i] = toggle.AddComponent<UIToggle>();
                // A shared nonzero group makes NGUI treat these toggles as one radio set: turning
                // one on turns the others off.
                setting.Toggle[i].group = 11;
            }
            Group(classPage, "ClassSetting", top, setting);

            // This board is named ClassMessageBoard, apart from the community tab's
            // ClassChatBoard, and it alone gets the extra Close child.
            UIClassMessageBoardList board = ClassBoard(classPage, "ClassMessageBoard");
            GameObject boardObject = board.gameObject;
            GameObject closeObject = Child(boardObject, "Close");
            // UICloseButton sits on the Close child, and the CloseButton under it calls
            // OnCloseButtonClicked.
            UICloseButton close = closeObject.AddComponent<UICloseButton>();
            closeObject.AddComponent<TweenAlpha>().duration = 0.1f;
            Button(closeObject, "CloseButton", close, "OnCloseButtonClicked");
            Group(classPage, "MessageBoard", board, close);
        }

        /// <summary>
        /// A class message board (the class page's, and the community menu's class board tab):
        /// the notice (its input, its tap; the block over it for members), the post's input and
        /// send button, the posts' cells.
        /// </summary>
        private static UIClassMessageBoardList ClassBoard(GameObject parent, string name)
        {
            GameObject boardObject = Child(parent, name);
            boardObject.AddComponent<TweenAlpha>().duration = 0.1f;
            UIClassMessageBoardList board = boardObject.AddComponent<UIClassMessageBoardList>();
            GameObject sticky = Child(boardObject, "StickyPost");
            // The sticky post object carries a label, an input, a collider and a UIButton at once;
            // the button calls OnClickStickyPost on the board.
            board.StickyPost = sticky.AddComponent<UILabel>();
            board.StickyPostInput = sticky.AddComponent<UIInput>();
            board.StickyPostCollider = sticky.AddComponent<BoxCollider>();
            sticky.AddComponent<UIButton>().onClick.Add(new EventDelegate(board, "OnClickStickyPost"));
            // Block is a separate child with only a collider, kept as BlockCollider.
            board.BlockCollider = Child(boardObject, "Block").AddComponent<BoxCollider>();
            // _showMessageType is private and is set by reflection to UnableChangeClassMessage.
            Set(board, "_showMessageType", OBDATEC.Common.SystemMessageType.UnableChangeClassMessage);
            board.MessageInput = Child(boardObject, "MessageInput").AddComponent<UIInput>();
            Button(boardObject, "SendButton", board, "OnClickSend");
            board.ScrollView = Child(boardObject, "ScrollView").AddComponent<UIScrollView>();
            board.MessageScrollBar = Child(boardObject, "ScrollBar").AddComponent<UIScrollBar>();
            // The message table lives under the scroll view's object, not directly under the
            // board.
            board.MessageTable = Child(board.ScrollView.gameObject, "Table").AddComponent<UITable>();
            // A cell a post the server keeps.
            for (int i = 0; i < GameServerStandIn.Guild.MaxBoardPosts; i++)
            {
                GameObject cellObject = Child(board.MessageTable.gameObject, "Cell" + i);
                cellObject.SetActive(false);
                UIClassMessageBoardBehavior cell = cellObject.AddComponent<UIClassMessageBoardBehavior>();
                cell.PlayerNameLabel = Child(cellObject, "Name").AddComponent<UILabel>();
                cell.MessageLabel = Child(cellObject, "Message").AddComponent<UILabel>();
                // Each post's badge is nested as Msg_Player, then Anchor, then Msg_Player: a
                // widget anchor with a sprite beneath it.
                GameObject anchor = Child(Child(cellObject, "Msg_Player"), "Anchor");
                anchor.AddComponent<UIWidget>();
                Child(anchor, "Msg_Player").AddComponent<UISprite>();
            }
            return board;
        }

        /// <summary>
        /// The town HUD's chat box (ChatList): the input, the list of lines and its parts the
        /// size buttons lay out.
        /// </summary>
        public static ChatList AddChatList(GameObject hud)
        {
            GameObject go = Child(hud, "ChatList");
            // The object is filled while inactive and activated at the end. Unity defers Awake and
            // OnEnable for components added to an inactive object until activation, so ChatList
            // starts only after every field below is set.
            go.SetActive(false);
            ChatList chat = go.AddComponent<ChatList>();
            chat.SizeText = Child(go, "SizeText").AddComponent<UIWidget>();
            chat.SizeTextBorder = Child(go, "SizeTextBorder").AddComponent<UIWidget>();
            chat.InputRange = Child(go, "InputRange").AddComponent<UIWidget>();
            chat.ScrollBarF = Child(go, "ScrollBar").AddComponent<UIWidget>();
            chat.Collider = Child(go, "Collider").AddComponent<BoxCollider>();
            chat.InputText = Child(go, "Input").AddComponent<UIInput>();
            chat.InputText.gameObject.AddComponent<BoxCollider>();
            // Submitting the input calls MyChat on ChatList.
            chat.InputText.onSubmit.Add(new EventDelegate(chat, "MyChat"));
            // The channel to talk on, the size, and the filter of each channel shown.
            string[] buttons =
            {
                "NormalButton", "OnClickNormal", "TeamButton", "OnClickTeam", "ClanButton", "OnClickClan", "AreaButton", "OnClickArea",
                "PrivateButton", "OnClickPrivate", "AgainButton", "OnClickAgain", "SizeButton", "OnSizeButton",
                "NormalFilter", "OnClickNormalChannel", "TeamFilter", "OnClickTeamChannel", "ClanFilter", "OnClickClanChannel",
                "AreaFilter", "OnClickAreaChannel", "PrivateFilter", "OnClickPrivateChannel",
            };
            // Pairs again: 24 strings give 12 buttons; for example, SizeButton is wired to
            // OnSizeButton.
            for (int i = 0; i < buttons.Length; i += 2)
            {
                Button(go, buttons[i], chat, buttons[i + 1]);
            }
            GameObject list = Child(go, "List");
            // The UITextList and the label it writes to share the List object.
            chat.Chatlist = list.AddComponent<UITextList>();
            chat.Chatlist.textLabel = list.AddComponent<UILabel>();
            chat.Slide = Child(go, "Slide");
            // Widgets and Labels are not allocated here. The loop runs over Widgets.Length and
            // also indexes Labels, so Labels must be at least as long as Widgets.
            for (int i = 0; i < chat.Widgets.Length; i++)
            {
                chat.Widgets[i] = Child(go, "Widget" + i).AddComponent<UIWidget>();
                chat.Labels[i] = Child(go, "Label" + i).AddComponent<UILabel>();
            }
            // TalkFilterObj also comes pre-sized from ChatList; its children are named Filter0
            // upward.
            for (int i = 0; i < chat.TalkFilterObj.Length; i++)
            {
                chat.TalkFilterObj[i] = Child(go, "Filter" + i);
            }
            chat.ResidentLogRoot = Child(go, "ResidentLog");
            // Three resident log lines, Line0 to Line2.
            chat.ResidentLog = new UILabel[3];
            for (int i = 0; i < chat.ResidentLog.Length; i++)
            {
                chat.ResidentLog[i] = Child(chat.ResidentLogRoot, "Line" + i).AddComponent<UILabel>();
            }
            go.SetActive(true);
            return chat;
        }

        /// <summary>
        /// The chat panel a row's whisper button opens (BaseUIEventMeditaor.ChatEvent): BattleChatUI's
        /// tweens and pop-up lines; BattleChatList's log, input (sent on submit or its OK button),
        /// channel banner with the whisper choice, and the whisper target's input.
        /// </summary>
        public static void AddBattleChat(GameObject hud)
        {
            GameObject go = Child(hud, "BattleChat");
            // As with the chat list, the object is filled while inactive, so BattleChatUI and
            // BattleChatList start only after all the reflection writes.
            go.SetActive(false);
            BattleChatUI ui = go.AddComponent<BattleChatUI>();
            GameObject main = Child(go, "ChatMain");
            // BattleChatUI's fields are private, so each one is written with Set.
            Set(ui, "_topTweenPlayer", Child(go, "Top").AddComponent<UIPlayTween>());
            Set(ui, "_chatMainTweenPlayer", main.AddComponent<UIPlayTween>());
            Set(ui, "_emotionTweenPlayer", Tweens(Child(go, "Emotion")));
            GameObject popUp = Child(go, "PopUp");
            Set(ui, "_popUptextRoot", popUp);
            // Two pop-up lines, Line0 and Line1, kept in that order.
            Set(ui, "_popUpText", new[] { Child(popUp, "Line0").AddComponent<UILabel>(), Child(popUp, "Line1").AddComponent<UILabel>() });
            Set(ui, "_topLogPlayTween", popUp.AddComponent<UIPlayTween>());

            BattleChatList list = main.AddComponent<BattleChatList>();
            Set(list, "_sizeText", Child(main, "SizeText").AddComponent<UIWidget>());
            Set(list, "_sizeTextBorder", Child(main, "SizeTextBorder").AddComponent<UIWidget>());
            Set(list, "_collider", Child(main, "Collider").AddComponent<BoxCollider>());
            UITextList log = Child(main, "Log").AddComponent<UITextList>();
            log.textLabel = log.gameObject.AddComponent<UILabel>();
            Set(list, "_logList", log);
            Set(list, "_scrollBarF", Child(main, "ScrollBar").AddComponent<UIWidget>());
            GameObject banner = Child(main, "SideBanner");
            Set(list, "_sideBannerTweenController", Tweens(banner));
            GameObject inputField = Child(main, "InputField");
            UIInput input = Child(inputField, "Input").AddComponent<UIInput>();
            input.gameObject.AddComponent<BoxCollider>();
            // Submitting the input and pressing the OK button both call OnClickSendMessage on the
            // list.
            input.onSubmit.Add(new EventDelegate(list, "OnClickSendMessage"));
            Set(list, "_inputText", input);
            Set(list, "_inputField", inputField);
            Set(list, "_inputOKButton", Button(inputField, "OKButton", list, "OnClickSendMessage").gameObject);
            Set(list, "_chatTargetLabel", Child(main, "ChatTarget").AddComponent<UILabel>());
            GameObject whisper = Child(main, "Whisper");
            Set(list, "_whisperTargetObject", whisper);
            Set(list, "_whisperTargetLabel", Child(whisper, "Target").AddComponent<UIInput>());
            // The whisper choice button on the side banner carries BattleChatTargetSelect;
            // clicking calls OnClickChatTarget, and its target channel is set to SecretFrom.
            UIButton whisperChoice = Button(banner, "WhisperChoice");
            BattleChatTargetSelect select = whisperChoice.gameObject.AddComponent<BattleChatTargetSelect>();
            whisperChoice.onClick.Add(new EventDelegate(select, "OnClickChatTarget"));
            Set(select, "_currentButtonLabel", whisperChoice.gameObject.AddComponent<UILabel>());
            Set(select, "_targetChannel", OBDATEC.Protocol.EntityBase.ChatChannel.SecretFrom);
            Set(list, "_whisperTarget", select);
            // The input controller holds two tween groups, one on the input object and one on the
            // whisper object.
            BattleChatInuptController inputs = inputField.AddComponent<BattleChatInuptController>();
            Set(inputs, "_normalInputTweener", Tweens(input.gameObject));
            Set(inputs, "_whisperInputTweener", Tweens(whisper));
            go.SetActive(true);
        }

        /// <summary>
        /// The town HUD's emote panel (EmoInfinite): a cell an emote of the emotion table.
        /// </summary>
        public static EmoInfinite AddEmotePanel(GameObject hud)
        {
            // EmoCell is registered when this method runs, and the panel's populator takes it as
            // its item prefab.
            GameObject cellPrefab = Resources.AddPrefab(EmoCell, root =>
            {
                root.tag = "ListItem";
                EmoCellBehavior cell = root.AddComponent<EmoCellBehavior>();
                cell.DisplaySet = root.AddComponent<UIWidget>();
                cell.Text = Child(root, "Text").AddComponent<UILabel>();
                cell.Icon = Child(root, "Icon").AddComponent<UISprite>();
                root.AddComponent<BoxCollider>();
            });
            GameObject go = Child(hud, "Emotion");
            // The panel is built while inactive, so EmoInfinite starts only after its populator is
            // set.
            go.SetActive(false);
            EmoInfinite panel = go.AddComponent<EmoInfinite>();
            panel.ItemPopulator = List(go, cellPrefab);
            go.SetActive(true);
            return panel;
        }

        private static UIGroup Group(GameObject mainUI, string name, params UIObject[] objects)
        {
            // Adds one more UIGroup to the given object. The callback arrays start empty rather
            // than null, and with no objects passed, UIObjects is an empty array too, as for
            // Empty.
            UIGroup group = mainUI.AddComponent<UIGroup>();
            group.GroupName = name;
            group.UIObjects = objects;
            group.NeedTweenerForwardCallbackObjects = new UIObject[0];
            group.NeedTweenerReverseCallbackObjects = new UIObject[0];
            return group;
        }

        /// <summary>
        /// An infinite list of the cell prefab (as UiFrameworkTests builds one: a clipped panel,
        /// its scroll view and table).
        /// </summary>
        private static InfiniteListPopulator List(GameObject parent, GameObject cellPrefab)
        {
            GameObject list = Child(parent, "List");
            // baseClipRegion holds centre x, y and a 400 by 300 size. With CellHeight 100, that
            // frame fits three rows.
            list.AddComponent<UIPanel>().baseClipRegion = new Vector4(0, 0, 400, 300);
            InfiniteScrollView view = list.AddComponent<InfiniteScrollView>();
            UITable table = Child(list, "Table").AddComponent<UITable>();
            // One column makes the table stack cells vertically.
            table.columns = 1;
            InfiniteListPopulator populator = list.AddComponent<InfiniteListPopulator>();
            populator.ItemPrefab = cellPrefab.transform;
            populator.Table = table;
            populator.DraggablePanel = view;
            populator.CellHeight = 100;
            return populator;
        }

        /// <summary>
        /// A serialized field the inspector sets (private ones too).
        /// </summary>
        private static void Set(Component component, string field, object value)
        {
            // GetField returns null for a name that is not a field of the component's runtime
            // type, and SetValue on that null throws NullReferenceException. A value that is not
            // assignable to the field's type makes SetValue throw ArgumentException.
            component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
        }

        /// <summary>
        /// A tween group on the object: its one UIPlayTween has no tweens, so it finishes at once.
        /// </summary>
        private static PlayTweenController Tweens(GameObject go)
        {
            // Each call adds a new PlayTweenController and UIPlayTween, so two calls on one object
            // give it two controllers.
            PlayTweenController tweens = go.AddComponent<PlayTweenController>();
            tweens.TweenGroup = new[] { go.AddComponent<UIPlayTween>() };
            return tweens;
        }

        private static UITranCenterList TradeList(GameObject go)
        {
            UITranCenterList list = go.AddComponent<UITranCenterList>();
            list.ListMask = Child(go, "ListMask");
            list.UnLock = Child(go, "UnLock");
            list.Lock = Child(go, "Lock");
            list.LockWindow = Child(go, "LockWindow");
            list.PlayerName = Child(go, "PlayerName").AddComponent<UILabel>();
            list.PlayerMoney = Child(go, "PlayerMoney").AddComponent<UILabel>();
            // Six cells, Cell0 to Cell5. Each cell's collider and UIButton sit on the cell object
            // itself, and its Detail child calls OnDetailBtnClicked.
            list.ItemCells = new UITranCenterListCell[6];
            for (int i = 0; i < list.ItemCells.Length; i++)
            {
                GameObject cellObject = Child(go, "Cell" + i);
                UITranCenterListCell cell = cellObject.AddComponent<UITranCenterListCell>();
                cell.Magnifier = Child(cellObject, "Magnifier");
                cell.EmptyField = Child(cellObject, "EmptyField");
                cellObject.AddComponent<BoxCollider>();
                cell.ItemButton = cellObject.AddComponent<UIButton>();
                cell.ItemDetailButton = Button(cellObject, "Detail", cell, "OnDetailBtnClicked");
                cell.ItemIcon = Child(cellObject, "Icon").AddComponent<UISprite>();
                cell.ItemQuality = new UISprite[6];
                // Quality children are numbered from 1: q = 0 gives Quality1 and q = 5 gives
                // Quality6, stored at ItemQuality[0] to ItemQuality[5].
                for (int q = 0; q < cell.ItemQuality.Length; q++)
                {
                    cell.ItemQuality[q] = Child(cellObject, "Quality" + (q + 1)).AddComponent<UISprite>();
                }
                cell.ItemStackNum = Child(cellObject, "StackNum").AddComponent<UILabel>();
                list.ItemCells[i] = cell;
            }
            return list;
        }

        private static UITranCenterResult TradeResult(GameObject go)
        {
            UITranCenterResult result = go.AddComponent<UITranCenterResult>();
            result.TweenController = Tweens(go);
            result.StepTweenController = go.AddComponent<PlayTweenStepController>();
            // The step controller is set to take its setup from inspector values: no tweeners and
            // one UIPlayTween on the Step child.
            result.StepTweenController.CurrentInitType = PlayTweenStepController.InitType.Inspector;
            result.StepTweenController.Tweeners = new UITweener[0];
            result.StepTweenController.PlayTweens = new[] { Child(go, "Step").AddComponent<UIPlayTween>() };
            result.CloseTween = Child(go, "Close").AddComponent<UIPlayTween>();
            result.CPLabel = Child(go, "Money").AddComponent<UILabel>();
            // Six item labels, Item0 to Item5, as many as a trade list has cells.
            result.ItemLabels = new UILabel[6];
            for (int i = 0; i < result.ItemLabels.Length; i++)
            {
                result.ItemLabels[i] = Child(go, "Item" + i).AddComponent<UILabel>();
            }
            // The result's close button is kept without a handler.
            result.CloseButton = Button(go, "CloseButton");
            return result;
        }
    }
}
