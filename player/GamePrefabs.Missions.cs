// The mission and party screens as their prefab files would hold them, and the town's entries
// to them: the mission NPC (its MenuToggle opens the task menu of GamePrefabs.TownPlaces, whose
// button loads the mission screen, UIMissionPartyController: chapters, quests, the party list) and
// the HUD's party panel (UIMissionPartyRootContriller: members, ready, start, leave).
using OBDATEC;
using UnityEngine;
using Zenlebex.WB;

namespace Player
{
    public static partial class GamePrefabs
    {
        /// <summary>
        /// The last segment of this path is the same name, UIMissionElement, that AddMissionEntries
        /// and the raid entry add to the NPC's PrefabName list.
        /// </summary>
        public const string MissionMenu = "ResourcesAB/CommonUINew/UIMissionElement";
        /// <summary>
        /// This path is public, and RegisterMissions also uses it to build the party list's cell
        /// template that the mission screen's party list is filled from.
        /// </summary>
        public const string MissionPartyCell = "ResourcesAB/CommonUINew/MissionPartyCell";

        /// <summary>
        /// The mission screen's builder below captures the chapter, quest, raid and party cell
        /// templates as locals. Each of those templates must therefore be registered before the
        /// screen itself, whether AddPrefab runs its builder at once or later.
        /// </summary>
        private static void RegisterMissions()
        {
            // A chapter's and a quest's buttons in the mission screen's lists. A quest's button
            // sits two levels under its cell (named after the quest), which shows its details.
            GameObject chapterSlot = Resources.AddPrefab("ResourcesAB/CommonUINew/MissionChapterSlot", root =>
            {
                // NGUI buttons take clicks through a collider on the same object, so the collider
                // is added together with the UIButton.
                root.AddComponent<BoxCollider>();
                root.AddComponent<UIButton>();
                Child(root, "Label").AddComponent<UILabel>();
                // The New child becomes the UIObjectController's NewTag. The quest cell below sets
                // up the same New marker.
                root.AddComponent<UIObjectController>().NewTag = Child(root, "New");
            });
            // A locked chapter gets only a label, with no collider or button, so nothing on it is
            // wired to a click.
            GameObject lockedChapter = Resources.AddPrefab("ResourcesAB/CommonUINew/MissionChapterLocked", root => Child(root, "Label").AddComponent<UILabel>());
            // The quest cell's layout is kept as a delegate so the quest cell and the raid cell
            // share one builder instead of two copies.
            System.Action<GameObject> buildQuestCell = root =>
            {
                Child(root, "Name").AddComponent<UILabel>();
                Child(root, "Level").AddComponent<UILabel>();
                AbilityDisplayerPlus info = root.AddComponent<AbilityDisplayerPlus>();
                // The loop runs to the array's length, so Info0 through Info3 are looked up by
                // index and land in Labels[0..3].
                info.Labels = new UILabel[4];
                for (int i = 0; i < info.Labels.Length; i++)
                {
                    info.Labels[i] = Child(root, "Info" + i).AddComponent<UILabel>();
                }
                root.AddComponent<UIObjectController>().NewTag = Child(root, "New");
                // The click parts sit on Frame/Button, not on the cell's root. That nested object
                // gets the collider, the button and the tween that the click plays.
                GameObject button = Child(Child(root, "Frame"), "Button");
                button.AddComponent<BoxCollider>();
                button.AddComponent<UIButton>();
                button.AddComponent<UIPlayTween>();
            };
            GameObject questCell = Resources.AddPrefab("ResourcesAB/CommonUINew/MissionQuestCell", buildQuestCell);
            // A raid's cell: a quest's, with the raid parts.
            GameObject raidCell = Resources.AddPrefab("ResourcesAB/CommonUINew/MissionRaidCell", root =>
            {
                // The quest layout is built first and the raid parts are added after it, so a raid
                // cell holds every quest-cell part plus a RaidMissionBtnController on the same
                // root.
                buildQuestCell(root);
                AddRaidParts(root);
            });
            // Like the locked chapter, a locked quest carries only its name label.
            GameObject lockedQuest = Resources.AddPrefab("ResourcesAB/CommonUINew/MissionQuestLocked", root => Child(root, "Name").AddComponent<UILabel>());

            // A party in the party list: its quest and captain; a click opens it.
            GameObject partyCell = Resources.AddPrefab(MissionPartyCell, root =>
            {
                // The ListItem tag is also what the pashan and sub-avatar list cells get in their
                // builders.
                root.tag = "ListItem";
                UIMissionPartyBehavior cell = root.AddComponent<UIMissionPartyBehavior>();
                // The cell's DisplaySet is a UIWidget on the root itself, not on a child.
                cell.DisplaySet = root.AddComponent<UIWidget>();
                // The cell reuses the same PartyDisplay layout as the screen's chosen party
                // (PartyInfo) and the HUD panel (QuestInfo), so all three show the same fields.
                cell.PartyDisplayer = PartyDisplay(root, "Party");
                // The click on the cell is routed to the UIMissionPartyBehavior's
                // OnQuestCellClicked.
                Tappable(root, cell, "OnQuestCellClicked");
            });

            // The mission screen: title and AP, the chapter grid and quest table, the selected
            // quest's confirm and return buttons, the empty-list text; the quest and party tabs,
            // the party list (refresh), the chosen party (its info, members, join and return).
            // Its tween closes it (OnTweenersFinished).
            Resources.AddPrefab(MissionMenu, root =>
            {
                UIMissionPartyController menu = root.AddComponent<UIMissionPartyController>();
                menu.TweenerController = root.AddComponent<UIPlayTween>();
                // The delegate names the method as a string, so renaming OnTweenersFinished on the
                // controller breaks this link without a compile error.
                menu.TweenerController.onFinished.Add(new EventDelegate(menu, "OnTweenersFinished"));
                menu.TitleLabel = Child(root, "Title").AddComponent<UILabel>();
                menu.APLabel = Child(root, "AP").AddComponent<UILabel>();
                menu.APCostLabel = Child(root, "APCost").AddComponent<UILabel>();
                GameObject missions = Child(root, "MissionScrollView");
                menu.MissionScrollView = missions.AddComponent<UIScrollView>();
                // The chapter grid controller and the quest table controller both sit on the
                // MissionScrollView object. Their UIGrid and UITable sit on its Chapters and
                // Quests children.
                menu.Chapter = missions.AddComponent<UIGridController>();
                menu.Chapter.Grid = Child(missions, "Chapters").AddComponent<UIGrid>();
                menu.Quest = missions.AddComponent<UITableController>();
                menu.Quest.Table = Child(missions, "Quests").AddComponent<UITable>();
                // The raid cell template goes to the quest table controller. The other four
                // templates go to the menu itself.
                menu.Quest.RaidButton = raidCell;
                menu.ChapterPlayableSlot = chapterSlot;
                menu.ChapterNonePlayableSlot = lockedChapter;
                menu.StoryPlayableCarrout = questCell;
                menu.StoryNonePlayableCarrout = lockedQuest;
                // Only the button's GameObject is stored, because these two menu fields are
                // GameObjects rather than UIButtons.
                menu.QuestCheckedBtn = Button(root, "QuestCheckedBtn", menu, "OnConfirmBtn").gameObject;
                menu.QuestReturnBtn = Button(root, "QuestReturnBtn", menu, "OnReturnBtn").gameObject;
                menu.ChapterInfoObject = Child(root, "ChapterInfo");
                menu.ChapterInfo = menu.ChapterInfoObject.AddComponent<UILabel>();

                menu.QuestButton = Button(root, "QuestButton", menu, "OnQuestButtonClicked");
                menu.QuestBackground = menu.QuestButton.gameObject.AddComponent<UISprite>();
                // The collider is read with GetComponent instead of being added. QuestCollider is
                // set only if Button has put a BoxCollider on that object; otherwise GetComponent
                // returns null. The same holds for PartyCollider.
                menu.QuestCollider = menu.QuestButton.GetComponent<BoxCollider>();
                menu.PartyButton = Button(root, "PartyButton", menu, "OnPartyButtonClicked");
                menu.PartyBackground = menu.PartyButton.gameObject.AddComponent<UISprite>();
                menu.PartyCollider = menu.PartyButton.GetComponent<BoxCollider>();
                menu.RefreshButton = Button(root, "RefreshButton", menu, "OnRefreshButtonClicked");
                GameObject parties = Child(root, "PartyScrollView");
                menu.PartyScrollView = parties.AddComponent<UIScrollView>();
                menu.ItemPopulator = List(parties, partyCell);
                // ItemTable is the populator's own table, so both fields refer to one UITable.
                menu.ItemTable = menu.ItemPopulator.Table;

                GameObject party = Child(root, "PartyQuest");
                menu.PartyQuestTweener = party.AddComponent<UIPlayTween>();
                // The chosen party's page scales in and out over 0.1 seconds through this
                // TweenScale, played by PartyQuestTweener.
                party.AddComponent<TweenScale>().duration = 0.1f;
                menu.PartyDisplayer = PartyDisplay(party, "PartyInfo");
                menu.PartyMemberDisplayer = MemberDisplay(party);
                menu.PartyReturnButton = Button(party, "PartyReturnButton", menu, "OnPartyPageReturnClicked").gameObject;
                menu.MemberListButton = Button(party, "MemberListButton", menu, "OnMemberListButtonClicked");
                menu.PartyDecisionButton = Button(party, "PartyDecisionButton", menu, "OnJoinSelectQuestParty");
                // The join button's AP label is a child of the decision button, not of the page.
                menu.PartyDecisionAP = Child(menu.PartyDecisionButton.gameObject, "AP").AddComponent<UILabel>();
                menu.PartyProgressBar = Child(party, "Progress").AddComponent<UISprite>();
                menu.PartyProgressValue = Child(party, "ProgressValue").AddComponent<UILabel>();
                menu.PartyProgressPercent = Child(party, "ProgressPercent").AddComponent<UILabel>();
                // The chosen party's buttons stand off until a party is shown (OnPartyQuestCellClicked).
                foreach (Component button in new Component[] { menu.PartyReturnButton.transform, menu.MemberListButton, menu.PartyDecisionButton })
                {
                    button.gameObject.SetActive(false);
                }
            });
        }

        /// <summary>
        /// The town's entries to the missions: the mission NPC (whose interaction sensor offers
        /// the HUD's interact button its task menu: the mission screen, opened on the main
        /// quests) and, in the HUD, the party panel.
        /// </summary>
        public static void AddMissionEntries(GameObject uiRoot)
        {
            // ButtonLocalizes, PrefabName and MessageName are filled in step, one entry each per
            // menu button. Index 0 is this main-quest button and index 1 is the raid button that
            // AddRaidEntry appends, so any new entry needs one Add to each list in the same order.
            MenuToggle npc = TaskNpc("NPC_Mission", new Vector3(-6f, 0f, -4f), "Mission");
            npc.ButtonLocalizes.Add("177");
            npc.PrefabName.Add("UIMissionElement");
            npc.MessageName.Add("ClickMainQuestBtn");
            AddRaidEntry(npc);

            GameObject root = Child(uiRoot, "MissionPartyRoot");
            // The HUD party panel is built on MissionPartyRoot under the given UI root, not as a
            // registered prefab.
            UIMissionPartyRootContriller quest = root.AddComponent<UIMissionPartyRootContriller>();
            quest.QuestTweener = root.AddComponent<UIPlayTween>();
            quest.QuestInfoInBattleScene = PartyDisplay(root, "QuestInfo");
            quest.QuestInfoButtonInBattleScene = Button(root, "QuestInfoButton", quest, "OnQuestInfoButtonClicked");
            quest.QuestGiveUpButton = Button(root, "QuestGiveUpButton", quest, "OnGiveUpQuestClicked");
            quest.QuestFinishedLabel = Child(root, "QuestFinished").AddComponent<UILabel>();
            // This button and PartyFinishLeaveButton below both call OnQuestFinishedButtonClicked,
            // so the two leave paths share one handler.
            quest.QuestFinishedLeaveButton = Button(root, "QuestFinishedLeaveButton", quest, "OnQuestFinishedButtonClicked");
            quest.MissionName = Child(root, "MissionName").AddComponent<UILabel>();
            GameObject members = Child(root, "PartyMembers");
            quest.PositionTweener = members.AddComponent<TweenPosition>();
            quest.PartyMemberDisplayer = MemberDisplay(members);
            // The PartyMemberSide button's object also carries the sprite stored as
            // PartyMemberSprite.
            quest.PartyMemberSprite = Button(members, "PartyMemberSide", quest, "OnPartyMemberSideClicked").gameObject.AddComponent<UISprite>();
            quest.PartyMemberCount = Child(members, "Count").AddComponent<UILabel>();
            quest.PartySideBtnReadySprite = Child(members, "SideReady").AddComponent<UISprite>();
            // Ready0 through Ready3 give four ready sprites, one for each of the four member
            // places that MemberDisplay builds.
            quest.PartyMemberReadySprite = new UISprite[4];
            for (int i = 0; i < quest.PartyMemberReadySprite.Length; i++)
            {
                quest.PartyMemberReadySprite[i] = Child(members, "Ready" + i).AddComponent<UISprite>();
            }
            quest.PartyStartQuestButton = Button(members, "PartyStartQuestButton", quest, "OnPartyStartQuestClicked");
            quest.PartyLeaveButton = Button(members, "PartyLeaveButton", quest, "OnLeaveTeamClicked");
            quest.PartyLeaveLabel = Child(quest.PartyLeaveButton.gameObject, "Label").AddComponent<UILabel>();
            quest.PartyFinishLeaveButton = Button(members, "PartyFinishLeaveButton", quest, "OnQuestFinishedButtonClicked");
            quest.PartySetReadyButton = Button(members, "PartySetReadyButton", quest, "OnReadyButtonClicked");
            // This sprite is added to the ready button but not stored in any field.
            Child(quest.PartySetReadyButton.gameObject, "Bt_sprite").AddComponent<UISprite>();
            // The widget sits on the ready button's own object, beside its UIButton.
            quest.PartySetReadyWidget = quest.PartySetReadyButton.gameObject.AddComponent<UIWidget>();
            quest.PartyReadyLabel = Child(quest.PartySetReadyButton.gameObject, "Label").AddComponent<UILabel>();
            // The party's ready, start and leave buttons and the finished quest's leave button stand
            // off until the code shows them for a party (IfClientHasQuestDataThenShowQuestMemberUI).
            foreach (UIButton button in new[] { quest.PartySetReadyButton, quest.PartyStartQuestButton, quest.PartyLeaveButton, quest.QuestFinishedLeaveButton })
            {
                button.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// A quest party's info (UIMissionPartyDisplay): quest, goal, text, captain, server,
        /// level, members, with the quest's items shown (UICarryoutReward, one slot).
        /// </summary>
        internal static UIMissionPartyDisplay PartyDisplay(GameObject parent, string name)
        {
            GameObject go = Child(parent, name);
            // The reward is set up for one item. Every array below holds a single element, index
            // 0, and all of them point into the same Item child.
            UICarryoutReward reward = go.AddComponent<UICarryoutReward>();
            GameObject item = Child(go, "Item");
            reward.Item = new[] { item };
            reward.ItemIcon = new[] { item.AddComponent<UISprite>() };
            reward.ItemLabel = new[] { Child(item, "Name").AddComponent<UILabel>() };
            reward.ItemXLabel = new[] { Child(item, "X").AddComponent<UILabel>() };
            reward.ItemQuantityLabel = new[] { Child(item, "Quantity").AddComponent<UILabel>() };
            reward.GetItemLabel = Child(go, "GetItem");
            // UIMissionPartyDisplay shares this object with the UICarryoutReward above, so the two
            // components sit together on the one returned display.
            UIMissionPartyDisplay display = go.AddComponent<UIMissionPartyDisplay>();
            display.QuestName = Child(go, "QuestName").AddComponent<UILabel>();
            display.QuestGoal = Child(go, "QuestGoal").AddComponent<UILabel>();
            display.QuestDes = Child(go, "QuestDes").AddComponent<UILabel>();
            display.CaptainName = Child(go, "CaptainName").AddComponent<UILabel>();
            display.FlowName = Child(go, "FlowName").AddComponent<UILabel>();
            display.RecommendableLevel = Child(go, "Level").AddComponent<UILabel>();
            display.CurTeamMemberCount = Child(go, "MemberCount").AddComponent<UILabel>();
            return display;
        }

        /// <summary>
        /// A party's four member places (UIMissionPartyMemberDisplay): class, ready, name, level,
        /// waiting text, kick button.
        /// </summary>
        private static UIMissionPartyMemberDisplay MemberDisplay(GameObject parent)
        {
            // The MemberList object holds both the display and the UIGrid that lays out its
            // Member0 to Member3 cells.
            GameObject go = Child(parent, "MemberList");
            UIMissionPartyMemberDisplay display = go.AddComponent<UIMissionPartyMemberDisplay>();
            display.MemberListGrid = go.AddComponent<UIGrid>();
            // All seven arrays and the loop use a fixed 4, so changing the number of places means
            // changing each of them, plus the HUD's four ready sprites.
            display.MemberCell = new GameObject[4];
            display.MemberCareer = new UISprite[4];
            display.MemberReady = new UISprite[4];
            display.MemberName = new UILabel[4];
            display.MemberLevel = new UILabel[4];
            display.MemberWaiting = new UILabel[4];
            display.MemberKickButton = new UIButton[4];
            for (int i = 0; i < 4; i++)
            {
                GameObject cell = Child(go, "Member" + i);
                display.MemberCell[i] = cell;
                display.MemberCareer[i] = Child(cell, "Career").AddComponent<UISprite>();
                display.MemberReady[i] = Child(cell, "Ready").AddComponent<UISprite>();
                display.MemberName[i] = Child(cell, "Name").AddComponent<UILabel>();
                display.MemberLevel[i] = Child(cell, "Level").AddComponent<UILabel>();
                display.MemberWaiting[i] = Child(cell, "Waiting").AddComponent<UILabel>();
                // Each place's Kick child gets a UIButton, stored by the same index as that
                // place's labels and sprites.
                display.MemberKickButton[i] = Child(cell, "Kick").AddComponent<UIButton>();
            }
            return display;
        }
    }
}
