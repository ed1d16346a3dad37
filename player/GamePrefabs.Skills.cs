// The skill pages' prefabs as their prefab files would hold them: the skill slot page the
// main page's skill button loads (four slots on the left, a faction's skills on the right), and
// the derived-skill (pashan) pages of the main menu's skill-info group; the costume pages:
// the item pages' tab bar, the avatar position page and the sub-avatar pages and list; the awake
// page's vertex list with its vertex and edge assets.
using System.Collections.Generic;
using OBDATEC;
using UnityEngine;

namespace Player
{
    public static partial class GamePrefabs
    {
        public const string SkillSlotPage = "ResourcesAB/CommonUINew/SkillSlotPage";
        public const string PashanCell = "ResourcesAB/CommonUINew/PashanCell";
        public const string AvatarSub = "ResourcesAB/CommonUINew/AvatarSub";
        public const string SubAvatarCellPrefab = "ResourcesAB/CommonUINew/SubAvatarCell";

        private static void RegisterSkills()
        {
            // The awake page's vertex icons (a vertex, its icon, glows and count) and edges (a
            // filled line the vertex fills as it opens), loaded by UIAwakeList by name.
            foreach (string icon in new[] { "IconSet_S", "IconSet_M", "IconSet_L" })
            {
                Resources.AddPrefab("ResourcesAB/Awake/" + icon, root =>
                {
                    UIAwakeVertex vertex = root.AddComponent<UIAwakeVertex>();
                    Wire(vertex);
                    vertex.VertexCollider = root.AddComponent<BoxCollider>();
                    root.AddComponent<UIButton>().onClick.Add(new EventDelegate(vertex, "OnIconClicked"));
                    vertex.ScaleTweener = root.AddComponent<TweenScale>();
                    vertex.AlphaTweener = root.AddComponent<TweenAlpha>();
                    vertex.ColorTweener = root.AddComponent<TweenColor>();
                    // The glow stands off until the vertex is found reachable.
                    vertex.IconGlow.gameObject.SetActive(false);
                });
            }
            // The see-through panel an awake vertex's animation puts over the screen (a click
            // on it skips the animation).
            Resources.AddPrefab("ResourcesAB/CommonUINew/BlockingUIPanel", root =>
            {
                root.AddComponent<UIPanel>();
                root.AddComponent<UISprite>();
            });
            // The awakening's cut-scene (UIAwakeList.StartAwakeAnimation): a tap on it skips it
            // (UIAwakeAnimationController's trigger); and the camera rig the awake camera rides
            // (an Animator and the UIAwakeEffectTarget the camera hangs on).
            Resources.AddPrefab("ResourcesAB/AnimationUI/AnimationUI_Awaken", root =>
            {
                UIAwakeAnimationController controller = root.AddComponent<UIAwakeAnimationController>();
                controller.EventTrigger = Child(root, "SkipButton").AddComponent<UIEventTrigger>();
                controller.EventTrigger.gameObject.AddComponent<BoxCollider>();
            });
            Resources.AddPrefab("HumanWake_Camera_New", root =>
            {
                root.AddComponent<Animator>();
                Child(root, "EffectTarget").AddComponent<UIAwakeEffectTarget>();
            });
            foreach (string line in new[] { "LineSet_Straight", "LineSet_Arc_Up", "LineSet_Arc_Down", "LineSet_Arc_RightUp", "LineSet_Arc_RightDown", "LineSet_Arc_Inside_3", "LineSet_Arc_Inside_6", "LineSet_Arc_Inside_9" })
            {
                Resources.AddPrefab("ResourcesAB/Awake/" + line, root =>
                {
                    Child(root, "Line").AddComponent<UISprite>().type = UISprite.Type.Filled;
                });
            }

            // The skill slot page: its close and return buttons, the left column's four slots
            // (SlotID 1-4), the right panel's ten skill buttons (BtnID 1-10 by the skill group's
            // order), its faction balls and arrows, the selected skill's damage and enchant text,
            // the confirm buttons and the awake button; one tween turns the page in and out.
            Resources.AddPrefab(SkillSlotPage, root =>
            {
                UIObjSkillSlotPageUnite page = root.AddComponent<UIObjSkillSlotPageUnite>();
                root.AddComponent<TweenAlpha>();
                page.TweenController = root.AddComponent<PlayTweenController>();
                page.TweenController.TweenGroup = new UIPlayTween[] { root.AddComponent<UIPlayTween>() };
                Button(root, "CloseBtn", page, "OnCloseBtnClick");
                Button(root, "ReturnBtn", page, "OnReturnBtnClick");

                page.SlotLeft = Page<UIObjSkillSlotLeft>(root, "SlotLeft");
                page.SlotLeft.Owner = page;
                page.SlotLeft.LeftSlots = new UIObjSkillSlotLeftSlot[4];
                for (int i = 0; i < 4; i++)
                {
                    UIObjSkillSlotLeftSlot slot = Wired<UIObjSkillSlotLeftSlot>(page.SlotLeft.gameObject, "Slot" + (i + 1));
                    Tappable(slot.gameObject, slot, "OnBtnClick");
                    slot.Owner = page.SlotLeft;
                    slot.SlotID = i + 1;
                    page.SlotLeft.LeftSlots[i] = slot;
                }

                UIObjSkillSlotRight right = Page<UIObjSkillSlotRight>(root, "SlotRight");
                page.SlotRight = right;
                right.Owner = page;
                right.FactionBall = new GameObject[4];
                right.RightBtns = new UIObjSkillSlotRightBtn[10];
                right.FactionNameLocalization = new[] { "FACTION_1", "FACTION_2", "FACTION_3", "FACTION_4" };
                right.ExclusiveMsgLocalization = "906";
                right.ConfirmBtn = Button(right.gameObject, "ConfirmBtn", right, "OnConfirmBtn").gameObject;
                Button(right.gameObject, "FactionLeft", right, "OnFactionLeftBtn");
                Button(right.gameObject, "FactionRight", right, "OnFactionRightBtn");
                Button(right.gameObject, "AwakeBtn", right, "OnAwakeBtn");
                Wire(right);
                right.BtnScrollView = Child(right.gameObject, "Scroll").AddComponent<UIScrollView>();
                right.SkillInfo = Wired<UIObjSkillSlotRightDamageInfo>(right.gameObject, "SkillInfo");
                right.SkillAbility = Wired<UIObjSkillSlotRightAccessoryInfo>(right.gameObject, "SkillAbility");
                for (int i = 0; i < 10; i++)
                {
                    UIObjSkillSlotRightBtn button = Wired<UIObjSkillSlotRightBtn>(right.gameObject, "Btn" + (i + 1));
                    Tappable(button.gameObject, button, "OnBtnClick");
                    button.Owner = right;
                    button.BtnID = i + 1;
                    right.RightBtns[i] = button;
                }
            });
        }

        /// <summary>
        /// The derived-skill pages of the main menu's skill-info group: the learn button of a
        /// skill with derived skills opens the pashan info page ("PashanInfo", beside the learn
        /// pages: what the chosen derived skill needs, its OK and cancel) and fills the list of
        /// the skill's derived skills beside it (an infinite list of cells whose click chooses
        /// one); the page's OK opens the group's check page, whose OK learns the chosen skill.
        /// </summary>
        private static void AddPashanPages(GameObject mainUI)
        {
            UIObjSkillLearnInfo info = mainUI.GetComponentInChildren<UIObjSkillLearnInfo>(true);
            OkBtnController confirmOk = ((ConfirmInfoPage)info.LearnBtnController.LearnPages[0]).OkBtnController;
            PashanInfoPage pashan = Wired<PashanInfoPage>(info.gameObject, "PashanInfo");
            pashan.OkBtnController = Wired<OkBtnController>(pashan.gameObject, "OK");
            pashan.OkBtnController.LearnPages = new BaseSkillPage[] { pashan };
            pashan.OkBtnController.CheckPage = confirmOk.CheckPage;
            pashan.OkBtnController.FailPage = confirmOk.FailPage;
            pashan.CancelBtnController = Wired<CancelBtnController>(pashan.gameObject, "Cancel");
            pashan.CancelBtnController.LearnPages = new BaseSkillPage[] { pashan };
            pashan.RequestController = Wired<SkillNeedController>(pashan.gameObject, "Needs");
            pashan.RequestController.Needs = new SkillNeed[4];
            for (int i = 0; i < 4; i++)
            {
                SkillNeed need = Wired<SkillNeed>(pashan.RequestController.gameObject, "Need" + i);
                need.ColorTweener1 = Child(need.gameObject, "Color1").AddComponent<TweenColor>();
                need.ColorTweener2 = Child(need.gameObject, "Color2").AddComponent<TweenColor>();
                pashan.RequestController.Needs[i] = need;
            }
            pashan.ExpRequest = Wired<SkillExpRequest>(pashan.gameObject, "Exp");

            GameObject cellPrefab = Resources.AddPrefab(PashanCell, root =>
            {
                root.tag = "ListItem";
                PashanCellBehavior cell = root.AddComponent<PashanCellBehavior>();
                cell.DisplaySet = root.AddComponent<UIWidget>();
                cell.Label = Child(root, "Label").AddComponent<UILabel>();
                cell.PashanCellInfo = Child(root, "Info").AddComponent<UILabel>();
                cell.IconSprite = Child(root, "Icon").AddComponent<UISprite>();
                cell.ToggleAlpha = Child(root, "Toggle").AddComponent<TweenAlpha>();
                Tappable(root, cell, "OnCellClicked");
            });
            pashan.PashanListController = pashan.gameObject.AddComponent<PashanListController>();
            // The list stands beside the page (a cell finds the page as "PashanInfo" there), so
            // it is on while the page refreshes it.
            pashan.PashanListController.SkillPopulator = List(Child(info.gameObject, "PashanList"), cellPrefab);
            PashanCellSelectController select = pashan.PashanListController.SkillPopulator.gameObject.AddComponent<PashanCellSelectController>();
            select.OkBtnController = pashan.OkBtnController;
            info.LearnBtnController.PashanInfoPage = pashan;
        }

        /// <summary>
        /// The skill page's tab bar (UIObjSkillPageButtons: the status, skill-info, slot and
        /// exmemory tabs and the return button), up in the groups its tabs lead to.
        /// </summary>
        private static void AddSkillPageButtons(GameObject mainUI)
        {
            UIObjSkillPageButtons tabs = Piece<UIObjSkillPageButtons>(mainUI, "SkillPageButtons");
            string[] buttons = { "BtnPlayerAttr", "OnPlayerAttrBtnClicked", "BtnSkillInfo", "OnSkillInfoBtnClicked", "BtnSkillSlot", "OnSkillSlotBtnClicked",
                "BtnExmemory", "OnExmemoryBtnClicked", "BtnReturn", "OnReturnBtnPressed" };
            for (int i = 0; i < buttons.Length; i += 2)
            {
                Button(tabs.gameObject, buttons[i], tabs, buttons[i + 1]);
            }
            foreach (UIGroup group in mainUI.GetComponents<UIGroup>())
            {
                if (System.Array.IndexOf(new[] { "PlayerInfoPage", "SkillInfoPage", "SkillSlotPage1", "SkillSlotPage2", "Exmemory" }, group.GroupName) >= 0)
                {
                    group.UIObjects = new List<UIObject>(group.UIObjects) { tabs }.ToArray();
                }
            }
        }

        /// <summary>
        /// The main menu's pages of this file: the pashan pages and the costume groups.
        /// </summary>
        private static void AddSkillAndCostumePages(GameObject mainUI)
        {
            AddPashanPages(mainUI);
            AddCostumeGroups(mainUI);
        }

        /// <summary>
        /// The costume groups of the main menu: the item pages' tab bar (on the jewelry page the
        /// main page's equip button opens; its avatar tab opens AvatarPosPage), the avatar position
        /// page (left: a button a position, named by its key, with its icon and label; right: the
        /// model window, the weapon switch and the sub-avatar button), the sub-avatar pages (a
        /// filled slot's info, the sub-avatar list of a position, its piece selection) and the
        /// list the sub-avatar page loads (AvatarSub: a cell a slot).
        /// </summary>
        private static void AddCostumeGroups(GameObject mainUI)
        {
            UIObjItemPageButtons tabs = Piece<UIObjItemPageButtons>(mainUI, "ItemPageButtons");
            Button(tabs.gameObject, "BtnBagpack", tabs, "OnBagpackBtnClicked");
            Button(tabs.gameObject, "BtnJewelry", tabs, "OnJewelryBtnClicked");
            Button(tabs.gameObject, "BtnAvatar", tabs, "OnAvatarBtnClicked");
            Button(tabs.gameObject, "BtnItemSet", tabs, "OnItemSetBtnClicked");
            foreach (UIGroup group in mainUI.GetComponents<UIGroup>())
            {
                if (group.GroupName == "JewelryPage")
                {
                    group.UIObjects = new List<UIObject>(group.UIObjects) { tabs }.ToArray();
                }
            }

            UIAvatarPosRight right = Page<UIAvatarPosRight>(mainUI, "AvatarPosRight");
            right.RotationListener = UIEventListener.Get(right.AvatarTexture.gameObject);
            UIAvatarPosLeft left = Piece<UIAvatarPosLeft>(mainUI, "AvatarPosLeft");
            int count = (int)OBDATEC.Common.AvatarPosType.Count;
            left.AvatarPosIcon = new UISprite[count];
            left.AvatarPosLabel = new UILabel[count];
            left.AvatarButton = new UIAvatarPosButton[count];
            for (int i = 0; i < count; i++)
            {
                GameObject button = Child(left.gameObject, OBDATEC.Common.AvatarDataType.PosTypeToMapKey[i]);
                left.AvatarPosIcon[i] = Child(button, "Icon").AddComponent<UISprite>();
                left.AvatarPosLabel[i] = Child(button, "Label").AddComponent<UILabel>();
                Child(button, "Item_Toggle");
                Child(button, "Item_Label").AddComponent<UILabel>();
                button.AddComponent<BoxCollider>();
                left.AvatarButton[i] = button.AddComponent<UIAvatarPosButton>();
            }
            Wire(left);
            Tappable(right.SubButton, right, "OnClickSubButton");
            UISubAvatarPosRight subRight = Page<UISubAvatarPosRight>(mainUI, "SubAvatarPosRight");
            SubAvatarItemInfo subInfo = Wired<SubAvatarItemInfo>(subRight.gameObject, "SubAvatarItemInfo");
            Set(subRight, "_subAvatarItemInfo", subInfo);
            AvatarPageController controller = Piece<AvatarPageController>(mainUI, "AvatarPageController");
            controller.AvatarLeft = left;
            controller.AvatarRight = right;
            controller.SubAvatarRight = subRight;
            Set(left, "_subAvatarItemInfo", subInfo);
            Set(left, "_uiAvatarPosRight", right);
            Set(left, "_avatarPageController", controller);
            UIObjSubAvatarListPage subList = Piece<UIObjSubAvatarListPage>(mainUI, "SubAvatarListPage");
            Group(mainUI, "AvatarPosPage", tabs, controller, left, right);
            Group(mainUI, "SubAvatarEmptyCheckEquipPage", tabs, controller, left, right);
            Group(mainUI, "SubAvatarCheckEquipPage", tabs, controller, left, subRight);
            Group(mainUI, "SubAvatarEquipPage", tabs, controller, left, subList);
            Group(mainUI, "SubAvatarEquipSelectPage", tabs, controller, left);
            Group(mainUI, "AvatarEquipPage", tabs, controller, left);

            GameObject cellPrefab = Resources.AddPrefab(SubAvatarCellPrefab, root =>
            {
                root.tag = "ListItem";
                SubAvatarCell cell = root.AddComponent<SubAvatarCell>();
                cell.DisplaySet = root.AddComponent<UIWidget>();
                Wire(cell);
                Tappable(root, cell, "OnClickSlot");
            });
            Resources.AddPrefab(AvatarSub, root =>
            {
                SubAvatarList list = root.AddComponent<SubAvatarList>();
                Wire(list);
                Set(list, "_playerTween", Tweens(root));
                Set(list, "_itemPopulator", List(root, cellPrefab));
            });
        }

        /// <summary>
        /// The awake page's vertex list (UIAwakeController.AwakeVertexList): the scroll view the
        /// outer vertices are placed in, the inner vertices' place on the info panel, the page's
        /// top buttons, piece list and skill info, and the tween the page opens and closes with.
        /// </summary>
        private static void AddAwakeVertexList(GameObject page, UIAwakeController awake)
        {
            awake.TweenController = Tweens(page);
            awake.AwakeTop = Wired<UIAwakeTop>(page, "Top");
            awake.AwakePieceList = Wired<UIAwakePieceList>(page, "PieceList");
            awake.SkillInfoPage = AwakeSkillInfo(page);
            awake.AwakeInfo.SkillInfoPage = awake.SkillInfoPage;
            awake.AwakeInfo.AwakeButton.onClick.Add(new EventDelegate(awake.AwakeInfo, "OnAwakeButtonClicked"));
            awake.AwakeInfo.AwakeButtonCollider = awake.AwakeInfo.AwakeButton.gameObject.AddComponent<BoxCollider>();
            awake.AwakeInfo.SkillInfoButton.onClick.Add(new EventDelegate(awake.AwakeInfo, "OnSkillInfoButtonClicked"));
            awake.AwakeInfo.SkillInfoButton.gameObject.AddComponent<BoxCollider>();
            awake.AwakePieceList.TweenController = Tweens(awake.AwakePieceList.gameObject);
            // The piece list: the memory fragments held, a cell a kind, and its close button.
            awake.AwakePieceList.AwakePieces = new UIAwakePieceCell[3];
            for (int i = 0; i < awake.AwakePieceList.AwakePieces.Length; i++)
            {
                awake.AwakePieceList.AwakePieces[i] = Wired<UIAwakePieceCell>(awake.AwakePieceList.gameObject, "Piece" + i);
                awake.AwakePieceList.AwakePieces[i].ConsumeType = (OBDATEC.Common.AwakeInsideConsumeData.ConsumeEnum)(i + 1);
            }
            Button(awake.AwakePieceList.gameObject, "CloseButton", awake.AwakePieceList, "OnCloseButtonClicked");
            awake.AwakePieceList.gameObject.SetActive(false);
            Button(page, "PieceButton", awake, "OnPiecePageClicked");
            foreach (UIButton button in new[] { awake.AwakeTop.ReturnButton, awake.AwakeTop.CloseButton })
            {
                button.gameObject.AddComponent<BoxCollider>();
            }
            awake.AwakeBackground = Child(page, "Background").AddComponent<UITexture>();
            GameObject list = Child(page, "VertexList");
            awake.ListPanel = list.AddComponent<UIPanel>();
            awake.ListCollider = list.AddComponent<BoxCollider>();
            awake.AwakeVertexList = list.AddComponent<UIAwakeList>();
            GameObject scroll = Child(list, "ScrollView");
            // Its clipping panel, which the scroll to an awakened vertex reads (UIAwakeList.CorrectSpringPanel).
            scroll.AddComponent<UIPanel>();
            awake.AwakeVertexList.ScrollView = scroll.AddComponent<UIScrollView>();
            awake.AwakeVertexList.AwakeSpringPanel = scroll.AddComponent<SpringPanel>();
            awake.AwakeVertexList.AwakeAniTexture = Child(list, "AwakeAnimation").AddComponent<UITexture>();
            awake.AwakeVertexList.AwakeInfo = awake.AwakeInfo;
            awake.AwakeVertexList.InfoParentTrans = Child(awake.AwakeInfo.gameObject, "Vertices").transform;
            // The info's buttons are on its panel, which stands off until a vertex opens it.
            foreach (GameObject part in new[] { awake.AwakeInfo.AwakeButton.gameObject, awake.AwakeInfo.SkillInfoButton.gameObject, awake.AwakeInfo.BlackButton })
            {
                part.transform.SetParent(awake.AwakeInfo.DisplaySet.transform, false);
            }
            awake.AwakeInfo.DisplaySet.SetActive(false);
        }

        /// <summary>
        /// The awake page's skill info: the skill's levels on a slider (a cell a level, its index
        /// points below), shown through its tween group, and its close button.
        /// </summary>
        private static UIAwakeSkillInfo AwakeSkillInfo(GameObject page)
        {
            UIAwakeSkillInfo info = Wired<UIAwakeSkillInfo>(page, "SkillInfo");
            info.TweenController = Tweens(info.gameObject);
            info.SliderIndex = Wired<UISliderIndex>(info.gameObject, "SliderIndex");
            GameObject slider = Child(info.gameObject, "SliderView");
            slider.AddComponent<UIPanel>();
            info.SkillSpringPanel = slider.AddComponent<SpringPanel>();
            info.SkillSpringPanel.enabled = false;
            info.SliderView = slider.AddComponent<UISliderShow>();
            info.SliderView.CurGridStartType = SliderGridStartType.Slide;
            info.SliderView.SliderIndex = info.SliderIndex;
            info.SliderGrid = Child(slider, "Grid").AddComponent<UISliderGrid>();
            info.SliderGrid.StartType = SliderGridStartType.Slide;
            info.SliderGrid.SliderView = info.SliderView;
            info.SliderGrid.cellWidth = 600;
            info.SliderView.CurrentGrid = info.SliderGrid;
            info.SliderView.BannerTexture = Resources.AddPrefab("ResourcesAB/CommonUINew/AwakeSkillCell", cell =>
            {
                cell.AddComponent<UITexture>();
                Wire(cell.AddComponent<UIAwakeSkillCell>());
                cell.GetComponent<UIAwakeSkillCell>().DamageInfo = Wired<UIObjSkillSlotRightDamageInfo>(cell, "DamageInfo");
            }).transform;
            Button(info.DisplaySet, "CloseButton", info, "TurnOff");
            info.DisplaySet.SetActive(false);
            return info;
        }

        /// <summary>
        /// The avatar manager on the boot scene's GameSystem with its inspector values: the render
        /// textures the model windows (avatar pages, awake page) copy.
        /// </summary>
        public static void AddAvatarManager(GameObject gameSystem)
        {
            AvatarManager avatars = gameSystem.AddComponent<AvatarManager>();
            avatars.AvatarRenderTextureAsset = new RenderTexture(512, 512, 24);
            avatars.AwakeRenderTextureAsset = new RenderTexture(1024, 512, 24);
        }
    }
}
