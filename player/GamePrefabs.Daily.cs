// The part-time job (baito), learning and events list screens as their prefab files would
// hold them, and the town NPC whose task menu (GamePrefabs.TownPlaces) offers them.
using OBDATEC;
using OBDATEC.Common;
using UnityEngine;
using Zenlebex.WB;

namespace Player
{
    public static partial class GamePrefabs
    {
        public const string BaitoMenu = "BaitoMenu";
        public const string BaitoGame = "ResourcesAB/CommonUINew/Baito_10700000";
        public const string LearningUI = "LearningUI";
        public const string EventUI = "ResourcesAB/CommonUINew/EventUI";
        public const string EventCell = "ResourcesAB/CommonUINew/EventCell";

        /// <summary>
        /// The town's task NPC (NPC_50000001 of the NPC map table): its menu offers the part-time
        /// jobs, the masteries (the learning screen's assigning view) and the courses.
        /// </summary>
        public static MenuToggle AddTaskNpc()
        {
            MenuToggle toggle = TaskNpc("NPC_50000001", new Vector3(6f, 0f, -4f), "Work");
            toggle.ButtonLocalizes.AddRange(new[] { "683", "209", "187" });
            toggle.PrefabName.AddRange(new[] { BaitoMenu, LearningUI, LearningUI });
            toggle.MessageName.AddRange(new[] { "LoadFinish", "OpenAssignView", "OpenCourseView" });
            return toggle;
        }

        /// <summary>
        /// A task NPC where it stands (BusinessNpc): its toggle opens the task menu with the
        /// default tags and picture.
        /// </summary>
        private static MenuToggle TaskNpc(string name, Vector3 position, string menuName)
        {
            GameObject npc = new GameObject(name);
            npc.transform.position = position;
            MenuToggle toggle = BusinessNpc(npc, menuName, MenuToggle.UIType.AllTaskMenu);
            toggle.NPCTextureID = "50000001";
            toggle.TagValue.AddRange(new[] { "BU99998", "50099998", "NPCT99998" });
            return toggle;
        }

        private static void RegisterDaily()
        {
            Resources.AddPrefab("ResourcesAB/CommonUINew/" + LearningUI, BuildLearning);

            // The yes/no window (the learning screen's pause asks it): its title and text labels
            // and its OK and cancel buttons in the container it shows and hides.
            Resources.AddPrefab("ResourcesAB/CommonUINew/UIConfirmWindow", root =>
            {
                UIConfirmWindow window = root.AddComponent<UIConfirmWindow>();
                GameObject container = Child(root, "Container");
                Child(Child(container, "Info"), "Label").AddComponent<UILabel>();
                Child(Child(container, "Title"), "Label").AddComponent<UILabel>();
                Button(container, "OKButton", window, "OnOKClicked");
                Button(container, "CancelButton", window, "OnCancelClicked");
            });

            // The events list (the top bar's event button loads it): a tab a list type (Daily,
            // Event, Emergency: its on/off looks and new-mark), the page with its close button and
            // its list of missions, a row a mission (EventBehavior: name, level, time left or to
            // wait, reward icons, open/closed/walking looks, new tag, the walk button that walks the
            // player to the mission's NPC).
            GameObject eventCell = Resources.AddPrefab(EventCell, root =>
            {
                root.tag = "ListItem";
                EventBehavior cell = root.AddComponent<EventBehavior>();
                cell.DisplaySet = root.AddComponent<UIWidget>();
                UISprite[] icons = new UISprite[3];
                for (int i = 0; i < icons.Length; i++)
                {
                    icons[i] = Child(root, "Icon" + i).AddComponent<UISprite>();
                }
                Set(cell, "_getItemIcon", icons);
                Button(root, "WalkButton", cell, "OnClickAutoMove");
                Wire(cell);
                root.AddComponent<BoxCollider>();
            });
            Resources.AddPrefab(EventUI, root =>
            {
                EventListUIController events = root.AddComponent<EventListUIController>();
                GameObject page = Child(root, "EventListPage");
                // The page fades in and out (the list fills once it has).
                page.AddComponent<TweenAlpha>().duration = 0.2f;
                Button(page, "CloseButton", events, "OnClickCloseButton");
                Set(events, "_eventListPage", page);
                Set(events, "_tweenController", Tweens(page));
                Set(events, "_itemPopulator", List(page, eventCell));
                GameObject[] tabs = new GameObject[2];
                foreach (EventListTabData.EventListTabType type in new[] { EventListTabData.EventListTabType.Daily, EventListTabData.EventListTabType.Event, EventListTabData.EventListTabType.Emergency })
                {
                    GameObject tab = Child(page, type + "Tab");
                    EventListUITab tabScript = tab.AddComponent<EventListUITab>();
                    Tappable(tab, tabScript, "OnClickTab");
                    Set(tabScript, "_tabType", type);
                    Set(tabScript, "_tabCalendarTypes", new CalendarType[0]);
                    Wire(tabScript);
                    if (type == EventListTabData.EventListTabType.Emergency)
                    {
                        Set(events, "_emergencyTab", tab);
                    }
                    else
                    {
                        tabs[(int)type - 1] = tab;
                    }
                }
                Set(events, "_tabs", tabs);
            });

            // The part-time job menu: a button a job (from the template; its AP, time and details
            // captions), the confirm button shown once a job is picked, the cancel button.
            Resources.AddPrefab("ResourcesAB/CommonUINew/" + BaitoMenu, root =>
            {
                BaitoUIMenu menu = root.AddComponent<BaitoUIMenu>();
                menu.EnableBaitoOperation = true;
                menu.MenuTitle = Child(root, "Title").AddComponent<UILabel>();
                menu.MenuCancelButton = Button(root, "Cancel", menu, "OnClickCancel");
                menu.MenuConfirmButton = Button(root, "Confirm", menu, "OnClickConfirm");
                menu.MenuScrollView = Child(root, "ScrollView").AddComponent<UIScrollView>();
                menu.ButtonTable = Child(menu.MenuScrollView.gameObject, "Table").AddComponent<UITable>();
                GameObject typeButton = Child(root, "TypeButton");
                typeButton.SetActive(false);
                menu.TypeButtonPrefab = typeButton.AddComponent<BaitoTypeButton>();
                menu.TypeButtonPrefab.ButtonName = Child(typeButton, "Name").AddComponent<UILabel>();
                GameObject taskButton = Child(root, "TaskButton");
                taskButton.SetActive(false);
                BaitoTaskButton task = taskButton.AddComponent<BaitoTaskButton>();
                menu.TaskButtonPrefab = task;
                taskButton.AddComponent<BoxCollider>();
                taskButton.AddComponent<UIButton>();
                task.ButtonName = Child(taskButton, "Name").AddComponent<UILabel>();
                task.ButtonInfo = Child(taskButton, "Info");
                task.APExpendTitle = Caption(Child(task.ButtonInfo, "APTitle").AddComponent<UILabel>(), "180");
                task.APExpend = Child(task.ButtonInfo, "AP").AddComponent<UILabel>();
                task.ExpendTimeTitle = Caption(Child(task.ButtonInfo, "TimeTitle").AddComponent<UILabel>(), "RESULT_TIME");
                task.ExpendTime = Child(task.ButtonInfo, "Time").AddComponent<UILabel>();
                task.GameExplainTitle = Caption(Child(task.ButtonInfo, "ExplainTitle").AddComponent<UILabel>(), "1113");
                task.GameExplain = Child(task.ButtonInfo, "Explain").AddComponent<UILabel>();
                // A tap opens the job's details and a second tap closes them; the job tapped next
                // closes the last one's (a group that may have none on), as the selection moves.
                UIToggle toggle = taskButton.AddComponent<UIToggle>();
                toggle.group = 12;
                toggle.optionCanBeNone = true;
                taskButton.AddComponent<UIToggledObjects>().activate.Add(task.ButtonInfo);
            });

            // The part-time job's game: the timer, the power bar (600 wide, its thumb and three
            // success areas of 60 on it), the bonus bar, the counts, the animations' objects, the
            // countdown, the top's pause button (its dialog: OK ends the job, Cancel plays on),
            // the pause dialog's background and the finish and result panels (the result's quit
            // button).
            Resources.AddPrefab(BaitoGame, root =>
            {
                BaitoUIMain game = root.AddComponent<BaitoUIMain>();
                game.OpeningAnimation = Child(root, "OpeningAnimation");
                game.UITopGroup = Child(root, "Top");
                game.RemainTimeBar = Child(game.UITopGroup, "RemainTime").AddComponent<UISlider>();
                game.MeatLabel = Child(game.UITopGroup, "Meat").AddComponent<UILabel>();
                game.BonusBar = Child(game.UITopGroup, "Bonus").AddComponent<UISlider>();
                game.BonusThumb = Child(game.BonusBar.gameObject, "Thumb").AddComponent<UISprite>();
                Button(game.UITopGroup, "PauseButton", game, "GamePause");
                game.UICenterGroup = Child(root, "Center");
                game.ItemFinish = Child(game.UICenterGroup, "ItemFinish").AddComponent<UILabel>();
                game.ItemTotal = Child(game.UICenterGroup, "ItemTotal").AddComponent<UILabel>();
                GameObject power = Child(game.UICenterGroup, "Power");
                game.PowerBar = power.AddComponent<UISlider>();
                UISprite bar = power.AddComponent<UISprite>();
                bar.width = 600;
                game.PowerBar.foregroundWidget = bar;
                game.PowerThumb = Child(power, "Thumb").AddComponent<UISprite>();
                game.PowerBar.thumb = game.PowerThumb.transform;
                game.SuccessArea = new UISprite[3];
                for (int i = 0; i < 3; i++)
                {
                    game.SuccessArea[i] = Child(power, "Area" + i).AddComponent<UISprite>();
                    game.SuccessArea[i].width = 60;
                }
                game.UIBottomGroup = Child(root, "Bottom");
                game.UIPauseGroup = Child(root, "Pause");
                game.UIPauseBackground = Child(root, "PauseBackground");
                game.UIPauseBackground.AddComponent<TweenAlpha>();
                game.AnimeBackground = Child(root, "Anime");
                game.CookingAnime = Child(game.AnimeBackground, "Cooking");
                game.SuccessAnime = Child(game.AnimeBackground, "Success");
                game.LoseAnime = Child(game.AnimeBackground, "Lose");
                game.BonusTimeAnime = Child(game.AnimeBackground, "BonusTime");
                game.ComboGroup = Child(root, "Combo");
                game.ComboValue = Child(game.ComboGroup, "Value").AddComponent<UILabel>();
                game.ComboValue.gameObject.AddComponent<TweenScale>();

                GameObject countDown = Child(root, "CountDown");
                countDown.SetActive(false);
                BaitoUICountDownController counter = countDown.AddComponent<BaitoUICountDownController>();
                counter.BaitoMain = game;
                counter.CountDownSprite = Child(countDown, "Sprite").AddComponent<UISprite>();
                counter.CountDownSprite.gameObject.AddComponent<TweenScale>();
                counter.CountDownSprite.gameObject.AddComponent<TweenAlpha>();
                counter.CountDownNum = new UILabel[3];
                for (int i = 0; i < 3; i++)
                {
                    counter.CountDownNum[i] = Child(countDown, (3 - i).ToString()).AddComponent<UILabel>();
                }

                game.BaitoFinishGroup = Child(root, "FinishGroup");
                game.BaitoFinishGroup.SetActive(false);
                game.BaitoFinishGroup.AddComponent<TweenAlpha>().enabled = false;
                game.BaitoFinish = Child(game.BaitoFinishGroup, "Finish");
                game.BaitoWaitServerResult = Child(game.BaitoFinishGroup, "WaitServerResult");
                game.BaitoResendResult = Child(game.BaitoFinishGroup, "ResendResult");
                game.BaitoResult = Child(root, "Result");
                game.BaitoResult.SetActive(false);
                game.BaitoResult.AddComponent<TweenAlpha>();
                game.ItemText = Child(game.BaitoResult, "Item").AddComponent<UILabel>();
                game.ComboText = Child(game.BaitoResult, "Combo").AddComponent<UILabel>();
                game.ComboMultiplierText = Child(game.BaitoResult, "ComboMultiplier").AddComponent<UILabel>();
                game.CoinText = Child(game.BaitoResult, "Coin").AddComponent<UILabel>();
                Button(game.BaitoResult, "QuitButton", game, "QuitGame");
                game.SoundClips = new BaitoUIMain.BaitoSoundClips();
            });
        }

        /// <summary>
        /// The learning screen (UILearningController): the learning and assigning views
        /// (LearningMainObject 0 and 1), the top, center and right groups each with its Start and
        /// Over parts (the centre's shows the result panel), the result panel (OverInfo 0:
        /// "EXP/Label", then the property's name label holding its value label, its close
        /// button), the course list; on the assigning view (UILearningAssigning) its four tweens
        /// (the Info one holding the current and next level's LV and description labels), the
        /// mastery list with its cell (name, LV, icon, selection mark), the info
        /// parts and the confirm and notice windows.
        /// </summary>
        private static void BuildLearning(GameObject root)
        {
            UILearningController learning = root.AddComponent<UILearningController>();
            root.AddComponent<TweenAlpha>().enabled = false;
            learning.PlayTween = root.AddComponent<UIPlayTween>();
            learning.PlayTween.onFinished.Add(new EventDelegate(learning, "OnCloseFinished"));
            learning.MainObject = new GameObject[3];
            foreach (UILearningController.GroupIndex group in new[] { UILearningController.GroupIndex.Top, UILearningController.GroupIndex.Center, UILearningController.GroupIndex.Right })
            {
                GameObject main = Child(root, group.ToString());
                Child(main, "Start");
                Child(main, "Over");
                learning.MainObject[(int)group] = main;
            }
            // A tap on the finished course's centre shows its result panel.
            Button(learning.MainObject[(int)UILearningController.GroupIndex.Center].transform.Find("Over").gameObject, "ResultButton", learning, "OnOpenLearningUIOverInfo");
            GameObject over = Child(root, "OverInfo");
            Child(Child(over, "EXP"), "Label").AddComponent<UILabel>();
            Child(over, "Icon");
            UILabel property = Child(over, "Property").AddComponent<UILabel>();
            Child(property.gameObject, "Value").AddComponent<UILabel>();
            Button(over, "CloseButton", learning, "OnClose");
            learning.OverInfo = new[] { over };
            GameObject progress = Child(root, "Progress");
            learning.ProgerssBar = progress.AddComponent<UIProgressBar>();
            learning.ProgerssBar.foregroundWidget = progress.AddComponent<UISprite>();
            learning.TweenClockLearning = Child(root, "Clock").AddComponent<TweenRotation>();
            learning.CourseView = Child(root, "CourseView").AddComponent<UITableController>();
            learning.CourseView.Table = Child(learning.CourseView.gameObject, "Table").AddComponent<UITable>();
            learning.StartAnimation = new GameObject[2];
            learning.OverAnimation = new GameObject[2];
            for (int i = 0; i < 2; i++)
            {
                learning.StartAnimation[i] = Child(root, "StartAnimation" + i);
                learning.StartAnimation[i].AddComponent<UISpriteAnimation>();
                learning.OverAnimation[i] = Child(root, "OverAnimation" + i);
            }
            learning.LearningMainObject = new[] { Child(root, "Learning"), Child(root, "Assigning") };
            // The picked course's decision button; while a course runs (in the right group's Start
            // part, which the course list and the result hide) the pause button (its continue
            // button while paused), the finish button that stops it and the abandon button. The
            // bottom line reads "course", "result" or, paused, the pause title.
            learning.DecisionButton = Button(root, "DecisionButton", learning, "OnDecisionButton");
            GameObject running = learning.MainObject[(int)UILearningController.GroupIndex.Right].transform.Find("Start").gameObject;
            learning.PauseButton = Button(running, "PauseButton", learning, "OnClickPause");
            learning.ContinueButton = Button(running, "ContinueButton", learning, "OnClickContinue");
            Button(running, "FinishButton", learning, "OnClickCancelBtn");
            Button(running, "AbandonButton", learning, "OnClickAbandon");
            // The upper bar's close button leaves the screen, its return button goes back a step
            // (from the course groups to the task menu, as the close tween ends).
            learning.PageCloseButton = Button(root, "PageCloseButton", learning, "OnClose");
            learning.ReturnButton = Button(root, "ReturnButton", learning, "OnCancelButton");
            learning.InfoLocalization = new[] { "187", "203", "1025" };
            // A course group's button (its name and the group's text) and a course's button (its
            // name, then its details); each is clicked on its "Button" part. Both templates stand
            // off; the list shows its copies.
            learning.ClassButton = Child(root, "ClassButton");
            AbilityDisplayer groupButton = learning.ClassButton.AddComponent<AbilityDisplayer>();
            groupButton.NameLabel = Child(learning.ClassButton, "Name").AddComponent<UILabel>();
            groupButton.ValueLabel = Child(learning.ClassButton, "Value").AddComponent<UILabel>();
            Child(learning.ClassButton, "Button").AddComponent<BoxCollider>();
            learning.CourseButton = Child(root, "CourseButton");
            Child(learning.CourseButton, "Name").AddComponent<UILabel>();
            Wire(learning.CourseButton.AddComponent<UILearningCourseItem>());
            GameObject courseClick = Child(learning.CourseButton, "Button");
            courseClick.AddComponent<BoxCollider>();
            courseClick.AddComponent<UIPlayTween>();
            learning.ClassButton.SetActive(false);
            learning.CourseButton.SetActive(false);

            UILearningAssigning assigning = learning.LearningMainObject[1].AddComponent<UILearningAssigning>();
            GameObject parent = assigning.gameObject;
            assigning.AssigningTween = new UITweener[4];
            for (int i = 0; i < 4; i++)
            {
                assigning.AssigningTween[i] = Child(parent, ((UILearningAssigning.AssigningTweenIndex)i).ToString()).AddComponent<TweenPosition>();
            }
            GameObject levels = Child(Child(assigning.AssigningTween[(int)UILearningAssigning.AssigningTweenIndex.Info].gameObject, "Panel"), "Levels");
            foreach (string level in new[] { "Current", "Next" })
            {
                GameObject info = Child(levels, level);
                Child(info, "LV").AddComponent<UILabel>();
                Child(info, "Desc").AddComponent<UILabel>();
            }
            assigning.View = Child(parent, "View").AddComponent<UITableController>();
            assigning.View.Table = Child(assigning.View.gameObject, "Table").AddComponent<UITable>();
            // A mastery's cell (its selection highlight last); the template stands off, the list
            // shows its copies.
            GameObject cell = Child(parent, "MasteryCell");
            cell.AddComponent<BoxCollider>();
            Child(cell, "Name").AddComponent<UILabel>();
            Child(cell, "LV").AddComponent<UILabel>();
            Child(cell, "Icon").AddComponent<UISprite>();
            Child(cell, "Select");
            cell.SetActive(false);
            assigning.AssigningObject = cell;
            assigning.NextObject = new GameObject[(int)UILearningAssigning.NextIndex.Count];
            // The next level's button asks in the confirm window, whose OK takes the level up; the
            // notice's OK closes it; the battle masteries' tab (the mastery table holds no other
            // type's rows); the close button turns the view out, and the end of its turn hands
            // back to the task menu.
            assigning.NextObject[(int)UILearningAssigning.NextIndex.Button] = Button(parent, "NextButton", assigning, "OnOpenDoubleWindow").gameObject;
            assigning.CheckWindow = Child(parent, "CheckWindow");
            assigning.CheckInfo = Child(assigning.CheckWindow, "Info").AddComponent<UILabel>();
            Button(assigning.CheckWindow, "OK", assigning, "SendMasteryLevelUp");
            Button(assigning.CheckWindow, "Cancel", assigning, "OnCloseDoubleWindow");
            assigning.NotifyWindow = Child(parent, "NotifyWindow");
            assigning.NotifyInfo = Child(assigning.NotifyWindow, "Info").AddComponent<UILabel>();
            Button(assigning.NotifyWindow, "OK", assigning, "OnCloseInfoWindow");
            Button(parent, "Battle", assigning, "OnOpenBattleView");
            Button(parent, "Close", assigning, "OnAssigningClose");
            UITweener bottom = assigning.AssigningTween[(int)UILearningAssigning.AssigningTweenIndex.Bottom];
            bottom.enabled = false;
            bottom.onFinished.Add(new EventDelegate(assigning, "OnCloseFinished"));
            Wire(assigning);
            // No cell is selected in the prefab.
            Object.DestroyImmediate(assigning.PrevInfoBtn);
            assigning.PrevInfoBtn = null;
            Wire(learning);
        }
    }
}
