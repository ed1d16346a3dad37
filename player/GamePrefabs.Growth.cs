// The equipment-growth pages' prefabs and the exmemory page's animations, as their
// prefab files would hold them: the smith's menu (enhance/recast, max-up and enchant tops, the
// manufacture pages), the max-up and enchant roots their tops load, the work animation and the
// exmemory animations. Labels, sprites and plain objects a page names are its children.
using System;
using System.Reflection;
using OBDATEC;
using UnityEngine;

namespace Player
{
    public static partial class GamePrefabs
    {
        public const string WorkAnimation = "ResourcesAB/AnimationUI/WorkAnimation";
        public const string MaxUpUI = "ResourcesAB/CommonUINew/MaxUpUI";
        public const string EnchantUI = "ResourcesAB/CommonUINew/EnchantUI";

        /// <summary>
        /// The smith's menu a town NPC opens (its menu option names this path): the enhance top
        /// with its recast pages, the max-up group, the enchant top and the manufacture pages, one
        /// UIGroupManager.
        /// </summary>
        public const string SmithMenu = "ResourcesAB/CommonUINew/SmithMenu";
        public const string SkillCell = "ResourcesAB/CommonUINew/SkillCell";
        /// <summary>A row of the smith's bag and material lists (BackpackItemBehavior).</summary>
        public const string ItemCell = "ResourcesAB/CommonUINew/ItemCell";
        public const string AccessoryInfo = "ResourcesAB/CommonUINew/ItemInfo_accessory";
        public const string AwakePage = "ResourcesAB/CommonUINew/AwakePage";
        public const string SubAvatarCompare = "ResourcesAB/CommonUINew/SubAvatarCompareController";

        private static void RegisterGrowth()
        {
            Resources.AddPrefab(WorkAnimation, root => root.AddComponent<WorkScript>());
            Resources.AddPrefab("ResourcesAB/AnimationUI/AnimationUI_LearnSkill", root => Wire(root.AddComponent<AbilityDisplayer>()));
            foreach (string animation in new[] { "Exmemory_bt_LvUp", "Exmemory_MagicRing", "ExmemoryLevelUp", "WeaponChange" })
            {
                Resources.AddPrefab("ResourcesAB/AnimationUI/" + animation, root =>
                {
                    root.AddComponent<UIAnchor>();
                    Wire(Child(root, "Info").AddComponent<UIExmemoryAniInfo>());
                    Wire(Child(root, "Weapon").AddComponent<UIExmemoryWeaponAniInfo>());
                });
            }

            // A row of the smith's lists: the item's name, icon and stars; its tap picks the item
            // (CellClicked).
            GameObject itemCell = Resources.AddPrefab(ItemCell, root =>
            {
                root.tag = "ListItem";
                BackpackItemBehavior cell = root.AddComponent<BackpackItemBehavior>();
                cell.DisplaySet = root.AddComponent<UIWidget>();
                cell.Displayers = new BaseItemCell[0];
                Wire(cell);
                Tappable(root, cell, "CellClicked");
            });
            Resources.AddPrefab(SmithMenu, root =>
            {
                UIGroupManager manager = root.AddComponent<UIGroupManager>();
                manager.StartGroup = "EnhaneMenu";
                manager.EmptyGroup = "Empty";
                // The bottom bar's back and next buttons.
                UIObjStrengBottom bottom = Child(root, "StrengBottom").AddComponent<UIObjStrengBottom>();
                bottom.PageUpButton = Button(bottom.gameObject, "PageUpButton", bottom, "OnClickPrePage").gameObject;
                bottom.PageDownButton = Button(bottom.gameObject, "PageDownButton", bottom, "OnClickNextPage").gameObject;
                Wire(bottom);
                bottom.gameObject.AddComponent<TweenAlpha>();
                // The menu's page buttons: enhance, recast, max-up, close and the manufacture tab on
                // the enhance top, the enchant button on the enchant top.
                UIObjEnhaneTop enhance = Page<UIObjEnhaneTop>(root, "EnhanceTop");
                enhance.StrengBottomSC = bottom;
                Button(enhance.gameObject, "Streng", enhance, "ClickStreng");
                Button(enhance.gameObject, "Recast", enhance, "ClickRecast");
                Button(enhance.gameObject, "RecastNew", enhance, "ClickRecastNew");
                Button(enhance.gameObject, "Close", enhance, "OnClickClose");
                Button(enhance.gameObject, "Manufacture", manager, "Change", "ManufactureMenu");
                UIObjEnchenTop enchant = Page<UIObjEnchenTop>(root, "EnchantTop");
                Button(enchant.gameObject, "EnchantNew", enchant, "ClickEnchantNew");
                // The manufacture pages: the entry (create, evolve) and the list pages' top (return,
                // close); the entry loads the list whose cell opens the make panel, whose confirm
                // button the panel's equip detail holds.
                UIObjManufactureTop manufacture = Page<UIObjManufactureTop>(root, "ManufactureTop");
                Button(manufacture.gameObject, "Return", manufacture, "OnPressReturn");
                Button(manufacture.gameObject, "Close", manufacture, "OnPressClose");
                UIObjManufactureTopRight entry = Page<UIObjManufactureTopRight>(root, "ManufactureTopRight");
                Button(entry.gameObject, "Create", entry, "ClickCreate");
                Button(entry.gameObject, "Evolution", entry, "ClickEvolution");
                Button(entry.gameObject, "Close", entry, "OnClickClose");
                UIManufactureInfoController make = Wired<UIManufactureInfoController>(root, "ManufactureInfo");
                entry.MakeController = make;
                make.AccessoryInfo = Child(make.gameObject, "AccessoryInfo").AddComponent<AccessoryItemInfo>();
                make.AccessoryInfo.ButtonEquip = Button(make.AccessoryInfo.gameObject, "ButtonEquip");
                Wire(make.AccessoryInfo);
                make.CashExpenseInfo = Wired<UIManufactureCashInfo>(make.gameObject, "CashExpense");
                make.CashSelfInfo = Wired<UIManufactureCashInfo>(make.gameObject, "CashSelf");
                make.MaterialInfo = new UIManufactureMaterialInfo[4];
                make.ItemStarTweeners = new TweenAlpha[5];
                make.PlayTweeners = new UIPlayTween[0];
                // The panel's own make and return buttons beside the item info's.
                make.ButtonPositive.gameObject.AddComponent<BoxCollider>();
                make.ButtonPositive.onClick.Add(new EventDelegate(make, "OnConfirmButtonClicked"));
                make.ButtonNegative.gameObject.AddComponent<BoxCollider>();
                make.ButtonNegative.onClick.Add(new EventDelegate(make, "OnReturnButtonClicked"));
                // They sit on the panel's MakeInfo, which stands off until a row opens it (Init).
                foreach (Component part in new Component[] { make.AccessoryInfo, make.ButtonPositive, make.ButtonNegative })
                {
                    part.transform.SetParent(make.MakeInfo.transform, false);
                }
                make.MakeInfo.SetActive(false);
                for (int i = 0; i < 5; i++)
                {
                    make.ItemStarTweeners[i] = Child(make.gameObject, "Star" + i).AddComponent<TweenAlpha>();
                    if (i < 4)
                    {
                        make.MaterialInfo[i] = Wired<UIManufactureMaterialInfo>(make.gameObject, "Material" + i);
                    }
                }
                Group(root, "EnhaneMenu", enhance, enchant);
                // As the main menu's: turned off, its page lets the menu close from there.
                Group(root, "Empty", Piece<UIObject>(root, "EmptyPage"));
                UIObjStrengM strengMain = Page<UIObjStrengM>(root, "StrengMain");
                strengMain.StrengBottomSC = bottom;
                strengMain.LevelUpMoneyDisplayer = Wired<ItemLevelUpMoneyInfo>(strengMain.gameObject, "Money");
                Button(strengMain.gameObject, "SelectMaterial", bottom, "OnClickSelectMaterial");
                UIOStrengCount count = Page<UIOStrengCount>(root, "StrengCount");
                count.StrengBottomSC = bottom;
                foreach (string handler in new[] { "OnClickInc", "OnClickDec", "OnClickOK", "OnClickCancel" })
                {
                    Button(count.gameObject, handler.Substring(7), count, handler);
                }
                Group(root, "StrengMain", enhance, bottom, strengMain);
                Group(root, "SelectMaterialCount", enhance, bottom, count);
                // The equip pick: the bag's list and the picked item's panel, which keeps the pick
                // (SelectItem); the panel comes first, as it clears the last pick the list leaves out.
                UIObjGachaInfo picked = Child(root, "SelectedItem").AddComponent<UIObjGachaInfo>();
                picked.gameObject.AddComponent<TweenAlpha>();
                picked.InfoDisplayers = new BaseItemInfo[0];
                picked.QualityDisplayer = Wired<ItemQualityInfo>(picked.gameObject, "Quality");
                picked.RemoveBtn = Button(picked.gameObject, "RemoveBtn", picked, "RemoveItem");
                Wire(picked);
                UIObjItemFilterList equips = Page<UIObjItemFilterList>(root, "ItemList");
                equips.ItemPopulator = List(equips.gameObject, itemCell);
                Group(root, "StrengSelectItem", enhance, bottom, picked, equips);
                Group(root, "RecastSelectItem", enhance, bottom, picked, equips);
                // The material picks: the bag's materials, and the picked ones (enhance: a stack
                // asks its count; recast: one material).
                UIObjItemFilterList06 materials = Page<UIObjItemFilterList06>(root, "MaterialList");
                materials.ItemPopulator = List(materials.gameObject, itemCell);
                UIObjMaterialSelectList strengMaterials = Page<UIObjMaterialSelectList>(root, "StrengMaterials");
                strengMaterials.ItemPopulator = List(strengMaterials.gameObject, itemCell);
                strengMaterials.StrengBottomSC = bottom;
                strengMaterials.LevelUpExpDisplayer = Wired<ItemLevelUpExpInfo>(strengMaterials.gameObject, "Exp");
                strengMaterials.LevelUpMoneyDisplayer = Wired<ItemLevelUpMoneyInfo>(strengMaterials.gameObject, "Money");
                Group(root, "SelectMaterial", enhance, bottom, materials, strengMaterials);
                UIObjMaterialList recastMaterials = Page<UIObjMaterialList>(root, "RecastMaterials");
                recastMaterials.ItemPopulator = List(recastMaterials.gameObject, itemCell);
                Group(root, "RecastSelectMaterial", enhance, bottom, materials, recastMaterials);
                // The recast page: the equip, its next limit and price, and the material slot.
                UIObjRecastingM recastMain = Page<UIObjRecastingM>(root, "RecastingMain");
                recastMain.StrengBottomSC = bottom;
                recastMain.QualityDisplayer = Wired<ItemQualityInfo>(recastMain.gameObject, "Quality");
                recastMain.LevelUpExpDisplayer = Wired<ItemLevelReforge>(recastMain.gameObject, "Level");
                Button(recastMain.gameObject, "SelectMaterial", bottom, "OnClickSelectMaterial2");
                Group(root, "RecastingMenu", enhance, bottom, recastMain);
                Group(root, "StrengSuccess", enhance, bottom);
                // The max-up page's top bar: its title, the purse (CPLabel), return and close.
                UIObjPlayerInfoTop top = PlayerInfoTop(root);
                Child(top.TopRightSet, "CPLabel").AddComponent<UILabel>();
                Group(root, "MaxUpTopNew", top);
                Group(root, "ManufactureMenu", entry);
                Group(root, "CreateSelectItem", manufacture);
                Group(root, "EvolutionSelectItem", manufacture);
            });

            // The equip's detail panel, as the manufacture page shows what it made and the
            // bag an equip: its equip and drop buttons (their handlers set by the opener) and the
            // detail/enchant page switch.
            Resources.AddPrefab(AccessoryInfo, root =>
            {
                AccessoryItemInfo info = root.AddComponent<AccessoryItemInfo>();
                info.ButtonEquip = Button(root, "ButtonEquip");
                info.ButtonDrop = Button(root, "ButtonDrop");
                info.ButtonPage = Button(root, "ButtonPage", info, "OnClickedChangeUI");
                info.ButtonObject = Button(root, "ButtonObject").gameObject;
                Wire(info);
            });

            // The awake page: its controller and the vertex info panel the vertex list opens,
            // with the fragment cells a vertex asks and its damage text.
            Resources.AddPrefab(AwakePage, root =>
            {
                UIAwakeController awake = root.AddComponent<UIAwakeController>();
                UIAwakeInfo info = Wired<UIAwakeInfo>(root, "AwakeInfo");
                info.TweenController = Tweens(info.gameObject);
                info.WeaponRoot = Wired<UIExmemoryWeaponAniInfo>(info.gameObject, "WeaponRoot");
                info.DamageInfo = Wired<UIObjSkillSlotRightDamageInfo>(info.gameObject, "DamageInfo");
                // Its background's tap closes it (the panel sets the listener).
                info.BlackButton.AddComponent<BoxCollider>();
                info.AwakePieces = new UIAwakePieceCell[3];
                for (int i = 0; i < info.AwakePieces.Length; i++)
                {
                    info.AwakePieces[i] = Wired<UIAwakePieceCell>(info.gameObject, "Piece" + i);
                }
                awake.AwakeInfo = info;
                AddAwakeVertexList(root, awake);
            });

            // The sub-avatar compare screen: the worn, the chosen and the single item pages.
            Resources.AddPrefab(SubAvatarCompare, root =>
            {
                SubAvatarCompareController compare = root.AddComponent<SubAvatarCompareController>();
                Wire(compare);
                Button(root, "EquipButton", compare, "OnClickEquipButton");
                foreach (string page in new[] { "_currentEquipPage", "_selectPage", "_singlePage" })
                {
                    typeof(SubAvatarCompareController).GetField(page, BindingFlags.NonPublic | BindingFlags.Instance)
                        .SetValue(compare, Wired<SubAvatarItemInfo>(root, page));
                }
            });

            Resources.AddPrefab(MaxUpUI, root =>
            {
                MaxUpRoot maxUp = root.AddComponent<MaxUpRoot>();
                // The source list's place (its page loads the bag list there), the source's detail
                // with its max-up button and its background, and the material list's place with its
                // close button; the three stand off until a tap opens them.
                maxUp.SourceSelect = Child(root, "SourceSelect").AddComponent<MaxUpSourceSelect>();
                maxUp.SourceSelect.Root = maxUp;
                maxUp.SourceCheck = Child(root, "SourceCheck").AddComponent<MaxUpSourceCheck>();
                maxUp.SourceCheck.Root = maxUp;
                maxUp.SourceCheck.MaxUpButtom = Button(maxUp.SourceCheck.gameObject, "MaxUpButtom", maxUp.SourceCheck, "OnClickMaxUpBtn").gameObject;
                maxUp.SourceCheck.ButtonObject = Button(maxUp.SourceCheck.gameObject, "ButtonObject").gameObject;
                Wire(maxUp.SourceCheck);
                maxUp.SourceCheck.gameObject.SetActive(false);
                maxUp.MaterialSelect = Wired<MaxUpMaterialSelect>(root, "MaterialSelect");
                maxUp.MaterialSelect.Root = maxUp;
                Button(maxUp.MaterialSelect.gameObject, "Close", maxUp.MaterialSelect, "OnCloseClick");
                maxUp.MaterialSelect.gameObject.SetActive(false);
                // The confirm page (its tweens; its background's tap cancels, as its cancel
                // button does): the select button (in its select set) opens the material list, the
                // max-up and cancel buttons.
                maxUp.SourceConfrim = Wired<MaxUpSourceConfrim>(root, "SourceConfrim");
                maxUp.SourceConfrim.Root = maxUp;
                maxUp.SourceConfrim.TweenController = Tweens(maxUp.SourceConfrim.gameObject);
                maxUp.SourceConfrim.BlackButton.AddComponent<BoxCollider>();
                Button(maxUp.SourceConfrim.SelectSet, "Select", maxUp.SourceConfrim, "OnSelectClick");
                Button(maxUp.SourceConfrim.gameObject, "MaxUp", maxUp.SourceConfrim, "OnMaxUpClick");
                Button(maxUp.SourceConfrim.gameObject, "Cancel", maxUp.SourceConfrim, "OnCancelClick");
                maxUp.SourceConfrim.gameObject.SetActive(false);
                maxUp.Result = Wired<MaxUpResult>(root, "Result");
                maxUp.Result.Root = maxUp;
                maxUp.Result.TweenController = Tweens(maxUp.Result.gameObject);
                maxUp.Result.BlackButton.AddComponent<BoxCollider>();
                maxUp.Result.gameObject.SetActive(false);
            });

            Resources.AddPrefab(EnchantUI, root =>
            {
                EnchantRoot enchant = root.AddComponent<EnchantRoot>();
                enchant.Confrim = Wired<EnchantConfrim>(root, "Confrim");
                enchant.Confrim.Root = enchant;
                // Its background's tap goes back to the list (the page sets the listener).
                enchant.Confrim.BlackButton.AddComponent<BoxCollider>();
                enchant.Confrim.EnchantCells = new EnchantCell[4];
                for (int i = 0; i < 4; i++)
                {
                    enchant.Confrim.EnchantCells[i] = Wired<EnchantCell>(enchant.Confrim.gameObject, "Cell" + i);
                    enchant.Confrim.EnchantCells[i].Parent = enchant.Confrim;
                }
                Button(enchant.Confrim.gameObject, "EnchantButtom", enchant.Confrim, "OnClickEnchantButtom");
                // The change page: a tap on an owned ability's cell picks the slot the new one
                // replaces; the accept and abort buttons.
                enchant.Change = Wired<EnchantChange>(root, "Change");
                enchant.Change.Root = enchant;
                enchant.Change.OriginalEnchant = new EnchantChangeCell[4];
                for (int i = 0; i < 4; i++)
                {
                    UIButton cell = Button(enchant.Change.gameObject, "Cell" + i);
                    enchant.Change.OriginalEnchant[i] = cell.gameObject.AddComponent<EnchantChangeCell>();
                    enchant.Change.OriginalEnchant[i].ChangeCellParent = enchant.Change;
                    Wire(enchant.Change.OriginalEnchant[i]);
                    cell.onClick.Add(new EventDelegate(enchant.Change.OriginalEnchant[i], "OnClickCell"));
                }
                Button(enchant.Change.gameObject, "Accept", enchant.Change, "OnAcceptChange");
                Button(enchant.Change.gameObject, "Abort", enchant.Change, "OnAbortChange");
                enchant.Change.NewEnchant = Wired<EnchantChangeCell>(enchant.Change.gameObject, "NewCell");
                enchant.Change.SelectEnchant = Wired<EnchantChangeCell>(enchant.Change.gameObject, "SelectCell");
                enchant.Check = Wired<EnchantCheck>(root, "Check");
                enchant.SourceSelect = Wired<EnchantSourceSelect>(root, "SourceSelect");
                enchant.SourceSelect.Root = enchant;
                enchant.SourceSelect.TweenController = Tweens(enchant.SourceSelect.gameObject);
                Button(root, "Return", enchant, "OnReturnClick");
                Button(root, "Close", enchant, "OnCloseClick");
                // The confirm and change pages stand off until an equip's row or a full slot opens them (TurnOn).
                enchant.Confrim.gameObject.SetActive(false);
                enchant.Change.gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// The exmemory group of the main UI (the skill page's tab opens it): the memory panel with
        /// its nine pieces (buttons named by their number), the confirm box and the magic circle's
        /// place, and the status panel beside it.
        /// </summary>
        private static void AddExmemoryGroup(GameObject mainUI)
        {
            UIExmemoryLeft left = Page<UIExmemoryLeft>(mainUI, "ExmemoryLeft");
            left.StatusPiece = new GameObject[9];
            for (int i = 0; i < left.StatusPiece.Length; i++)
            {
                UIButton piece = Button(left.gameObject, (i + 1).ToString());
                piece.onClick.Add(new EventDelegate(piece.gameObject.AddComponent<UIExmemoryButton>(), "OuterOnClick"));
                left.StatusPiece[i] = piece.gameObject;
            }
            Wire(left);
            Button(left.CheckBox, "Yes", left, "OnCheckBoxClickYes");
            Button(left.CheckBox, "No", left, "OnCheckBoxClickNo");
            Child(left.gameObject, "MagicCircle").AddComponent<Spin>();
            UIExmemoryRight right = Page<UIExmemoryRight>(mainUI, "ExmemoryRight");
            Group(mainUI, "Exmemory", left, right);
        }

        /// <summary>
        /// The status panel of the main UI's PlayerInfoPage group: one ability row (name and
        /// value) for each attribute it shows.
        /// </summary>
        private static UIObject StatusPanel(GameObject mainUI)
        {
            UIObjAbliltyInfo status = Page<UIObjAbliltyInfo>(mainUI, "AbilityInfo");
            foreach (FieldInfo field in typeof(UIObjAbliltyInfo).GetFields())
            {
                if (field.FieldType == typeof(AbilityDisplayer))
                {
                    field.SetValue(status, Wired<AbilityDisplayer>(status.gameObject, field.Name));
                }
            }
            return status;
        }

        /// <summary>
        /// The skill-info group of the main UI (the skill page's tab opens it, a skill list's cell
        /// fills it): the skill's text, the learn button and the learn pages it opens: the
        /// confirm page (what the skill needs), the check page (whose OK sends the learn call) and
        /// the fail page; and the skill slot groups.
        /// </summary>
        private static void AddSkillInfoGroup(GameObject mainUI)
        {
            UIObjSkillLearnInfo info = Page<UIObjSkillLearnInfo>(mainUI, "SkillLearnInfo");
            info.LearnBtnController = Wired<LearnBtnController>(info.gameObject, "LearnButton");
            ConfirmInfoPage confirm = Wired<ConfirmInfoPage>(info.gameObject, "ConfirmInfoPage");
            confirm.OkBtnController = Wired<OkBtnController>(confirm.gameObject, "OK");
            confirm.CancelBtnController = Wired<CancelBtnController>(confirm.gameObject, "Cancel");
            confirm.RequestController = Wired<SkillNeedController>(confirm.gameObject, "Needs");
            confirm.RequestController.Needs = new SkillNeed[4];
            for (int i = 0; i < 4; i++)
            {
                SkillNeed need = Wired<SkillNeed>(confirm.RequestController.gameObject, "Need" + i);
                need.ColorTweener1 = Child(need.gameObject, "Color1").AddComponent<TweenColor>();
                need.ColorTweener2 = Child(need.gameObject, "Color2").AddComponent<TweenColor>();
                confirm.RequestController.Needs[i] = need;
            }
            confirm.InfoDisplayer = Wired<SkillLearnInfoDisplayer>(confirm.gameObject, "Info");
            confirm.ExpRequest = Wired<SkillExpRequest>(confirm.gameObject, "Exp");
            CheckPage check = Wired<CheckPage>(info.gameObject, "CheckPage");
            check.CheckOKBtnController = Wired<CheckOKBtnController>(check.gameObject, "OK");
            check.CheckCancelBtnController = Wired<CheckCancelBtnController>(check.gameObject, "Cancel");
            check.FadeForPage = check.gameObject.AddComponent<FadeForPage>();
            check.FadeForPage.TweenAlpha = check.gameObject.AddComponent<TweenAlpha>();
            FailPage fail = Wired<FailPage>(info.gameObject, "FailPage");
            fail.FailBtnController = Wired<FailBtnController>(fail.gameObject, "OK");
            // The learn button shows or hides the confirm and fail pages; each page's own buttons
            // turn that page off. The check page (which fades out, then hides) is turned off only
            // by its own buttons, while it shows, as its cancel button's default list holds it.
            info.LearnBtnController.LearnPages = new BaseSkillPage[] { confirm, fail };
            info.SkillLearnList = SkillLearnList(mainUI);
            info.LearnBtnController.SkillLearnList = info.SkillLearnList;
            confirm.OkBtnController.LearnPages = new BaseSkillPage[] { confirm };
            confirm.OkBtnController.CheckPage = check;
            confirm.OkBtnController.FailPage = fail;
            confirm.CancelBtnController.LearnPages = new BaseSkillPage[] { confirm };
            check.CheckOKBtnController.LearnPages = new BaseSkillPage[] { check };
            check.CheckCancelBtnController.LearnPages = new BaseSkillPage[] { check };
            fail.FailBtnController.LearnPages = new BaseSkillPage[] { fail };
            Group(mainUI, "SkillInfoPage", info.SkillLearnList, info);

            // The slot pages: the nine slots (SkillSlotPage1: a slot's button picks it, its icon
            // shows its skill, the page buttons turn its three pages), then the skill chosen for
            // the selected slot (SkillSlotPage2) with the equip and unequip buttons.
            info.Deploy = Page<UIObjDeploy>(mainUI, "Deploy");
            for (int i = 0; i < 9; i++)
            {
                Button(info.Deploy.gameObject, "btn" + i, info.Deploy, "OnClickbtn" + i);
                Tappable(info.Deploy.SpriteName[i].gameObject, info.Deploy, "OnClickSkill" + i);
            }
            for (int i = 1; i <= 3; i++)
            {
                Button(info.Deploy.gameObject, "BtnPage" + i, info.Deploy, "OnClickPage" + i);
            }
            Tappable(info.Equip, info, "EquipSkill");
            Tappable(info.UnEquip, info, "UnEquipSkill");
            Group(mainUI, "SkillSlotPage1", info.Deploy);
            Group(mainUI, "SkillSlotPage2", info.SkillLearnList, info);
        }

        /// <summary>
        /// The skill list beside the skill info (UIObjSkillLearnList): an infinite list of the
        /// showable skills with its scroll bar; a cell shows a skill and its tap chooses it
        /// (SkillCellBehavior.OnCellClicked), the list's select controller marks it.
        /// </summary>
        private static UIObjSkillLearnList SkillLearnList(GameObject mainUI)
        {
            GameObject cellPrefab = Resources.AddPrefab(SkillCell, root =>
            {
                root.tag = "ListItem";
                SkillCellBehavior cell = root.AddComponent<SkillCellBehavior>();
                cell.DisplaySet = root.AddComponent<UIWidget>();
                cell.ToggleAlpha = Child(root, "Toggle").AddComponent<TweenAlpha>();
                Wire(cell);
                Tappable(root, cell, "OnCellClicked");
            });
            UIObjSkillLearnList list = Page<UIObjSkillLearnList>(mainUI, "SkillLearnList");
            list.SkillPopulator = List(list.gameObject, cellPrefab);
            list.SkillScrollView = (InfiniteScrollView)list.SkillPopulator.DraggablePanel;
            list.SkillScrollView.verticalScrollBar = Child(list.SkillScrollView.gameObject, "ScrollBar").AddComponent<UIScrollBar>();
            list.SkillPopulator.gameObject.AddComponent<SkillCellSelectController>();
            return list;
        }

        /// <summary>
        /// A page object of a group: the component on its own child, turned on and off by a tween.
        /// </summary>
        private static T Page<T>(GameObject parent, string name) where T : Component
        {
            T page = Wired<T>(parent, name);
            page.gameObject.AddComponent<TweenAlpha>();
            return page;
        }

        private static T Wired<T>(GameObject parent, string name) where T : Component
        {
            T component = Child(parent, name).AddComponent<T>();
            Wire(component);
            return component;
        }

        /// <summary>
        /// Gives each widget, object and widget array the component names (public or serialized)
        /// and leaves empty a child of that name holding it (arrays ten children; a button with its
        /// collider), as the prefab's inspector links them.
        /// </summary>
        public static void Wire(Component page)
        {
            foreach (FieldInfo field in page.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true))
                {
                    continue;
                }
                Type type = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
                if (type != typeof(GameObject) && !typeof(UIRect).IsAssignableFrom(type) && type != typeof(UIButton)
                    && type != typeof(UIToggle) && type != typeof(UIGrid) && type != typeof(UIInput))
                {
                    continue;
                }
                if (!field.FieldType.IsArray)
                {
                    if ((UnityEngine.Object)field.GetValue(page) == null)
                    {
                        field.SetValue(page, Widget(page.gameObject, field.Name, type));
                    }
                    continue;
                }
                Array items = (Array)field.GetValue(page) ?? Array.CreateInstance(type, 10);
                for (int i = 0; i < items.Length; i++)
                {
                    if ((UnityEngine.Object)items.GetValue(i) == null)
                    {
                        items.SetValue(Widget(page.gameObject, field.Name + i, type), i);
                    }
                }
                field.SetValue(page, items);
            }
        }

        private static UnityEngine.Object Widget(GameObject parent, string name, Type type)
        {
            if (type == typeof(UIButton))
            {
                return Button(parent, name);
            }
            GameObject child = Child(parent, name);
            return type == typeof(GameObject) ? (UnityEngine.Object)child : child.AddComponent(type);
        }
    }
}
