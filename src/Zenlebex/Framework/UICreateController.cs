/*
 * Runs the character select and character creation screen. Start finds the screen's panels by name
 * under the Root child, then InitCharacterSlot builds one button per entry in
 * Container.AvatarDatas. It then either selects the first filled slot or goes straight into
 * creation. Creation moves through the UIIndex states Role, Gender, Career, Face, Hair, Name and
 * Confirm, kept in CurrentState. ClickNext and ClickPrev play the outgoing tweens, and
 * OnTweenFinish uses IsTweenForward to pick the next OnNext or OnPrev step. Deletion has its own
 * DeleteState steps, and starting or creating a role ends in a tutorial choice, a server request
 * and a voice-then-fade sequence timed by _delayTime in Update.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Zenlebex.Framework.ProtocolContract;
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace Zenlebex.Framework
{
    public class UICreateController : MonoBehaviour
    {
        /// <summary>
        /// Indices into TextDesc. Count sizes that array, so a new entry must go before Count.
        /// </summary>
        public enum TextIndex
        {
            FaceDesc = 0,
            HairDesc,
            WarriorWeaponDesc,
            MageWeaponDesc,
            Count,
        }

        /// <summary>
        /// Indices into the RoleInfo labels shown for a selected slot. Count sizes the array that
        /// Start allocates.
        /// </summary>
        public enum UIRoleIndex
        {
            Gender = 0,
            Carrer,
            Weapon,
            Count,
        }

        /// <summary>
        /// Indices into PlayTweenerList. The progress helpers play every entry from Background up
        /// to a given value, so the order from Background onward matters. For example, Progress_02
        /// is 11 and plays entries 8 to 11.
        /// </summary>
        public enum UIMoveTweenIndex
        {
            RoleButton,
            RoleLabel,
            Generder,
            Career,
            Face,
            Hair,
            Name,
            Confirm,
            Background,
            Progress_01,
            Progress_BK,
            Progress_02,
            Progress_03,
            Progress_04,
            Progress_05,
        }

        /// <summary>
        /// These values are also passed as PlayTweenerList indices by OnSelectSlot and OnPrevRole.
        /// There, CreateNext (0) and CreatePrev (1) address the same tweeners as RoleButton and
        /// RoleLabel.
        /// </summary>
        public enum MoveButtonIndex
        {
            CreateNext = 0,
            CreatePrev,
            ConfirmNext,
            ConfirmPrev,
        }

        /// <summary>
        /// Steps of the delete confirmation, advanced mostly by ClickDelChatacterBtn. The values 0
        /// to 4 also index DeleteLocalize for each step's message key.
        /// </summary>
        public enum DeleteStateIndex
        {
            CheckedDelete = 0,
            NotifyNoRedo,
            CountDown,
            CheckNoRedoAgain,
            ShowDelete,
            None,
        }

        /// <summary>
        /// Indices into ConfirmLabel. Count sizes the array built in Start.
        /// </summary>
        public enum UIConfrimIndex
        {
            Gender = 0,
            Carrer,
            Weapon,
            Name,
            Count,
        }

        /// <summary>
        /// Each value indexes both AllUIName and AllUIComponent, which Start fills in the same
        /// order, so a new value needs a name at the same position. CurrentState also holds one of
        /// these values.
        /// </summary>
        public enum UIIndex
        {
            Background = 0,
            BottomButton,
            Role,
            DeleteWindow,
            Gender,
            Career,
            Face,
            Hair,
            Name,
            ConfirmBtn,
            Confirm,
            Arrow,
            RoleInfo,
            Progress01,
            ProgressBackground,
            Progress02,
            Progress03,
            Progress04,
            Progress05,
        };
        /// <summary>
        /// Stays false until OnInitCreate has run once. Later runs of OnInitCreate also close open
        /// career buttons and clear the typed name.
        /// </summary>
        [HideInInspector]
        public bool IsStartCreate = false;
        /// <summary>
        /// Captured when the delete request is sent, because OnDeleteRoleEvent clears the avatar
        /// data before showing the result message.
        /// </summary>
        [HideInInspector]
        public string DeleteName;

        /// <summary>
        /// Name of the child of this object's parent under which every AllUIName entry is looked
        /// up.
        /// </summary>
        public string Root = "AnchorTopRight";
        public string[] AllUIName;

        /// <summary>
        /// Replaced in Start by the objects found through AllUIName, so values set in the Inspector
        /// are overwritten.
        /// </summary>
        public GameObject[] AllUIComponent;
        /// <summary>
        /// Indexed by Container.GetWeaponIndex(). Callers check the index against Length before
        /// touching an entry.
        /// </summary>
        public GameObject[] WeaponTaggle;
        public int PrevWeaponTaggle = -1;
        /// <summary>
        /// Holds a UIIndex value. Start sets it to Role, and every OnNext/OnPrev step overwrites
        /// it.
        /// </summary>
        [HideInInspector]
        public int CurrentState = 0;
        /// <summary>
        /// Set by ClickNext (true) and ClickPrev (false), and read by OnTweenFinish to choose a
        /// direction.
        /// </summary>
        [HideInInspector]
        public bool IsTweenForward = false;
        public WBSkinMeshCombineContainer Container;
        public float FadeOutDuration = 1f;

        public UIScrollBar SkinIntensity;
        public UIToggle[] SkinCheckbox;

        /// <summary>
        /// Lockout in seconds used by ClickChangeWeapon in place of slotDelayTime.
        /// </summary>
        public float CareerChangeCD = 1f;
        public DateTime CareerChangeCDTime = DateTime.Now;

        public GameObject FadeOut;

        /// <summary>
        /// PlayerPrefs key. A missing key defaults to 1, which Update treats as sound on.
        /// </summary>
        private static string _isseOpen = "IsSEOpen";

        /// <summary>
        /// Localization keys indexed by DeleteStateIndex, from CheckedDelete through ShowDelete.
        /// None has no entry.
        /// </summary>
        public string[] DeleteLocalize = new string[] { "518", "519", "520", "521", "522" };

        /// <summary>
        /// Indexed by UIMoveTweenIndex through PlayTweenerSwitcher.
        /// </summary>
        public UIPlayTween[] PlayTweenerList;
        /// <summary>
        /// Enabled and disabled together by SetMoveButton, which also toggles the blocking panel.
        /// </summary>
        public UIButton[] MoveButton;

        public UIGrid CharacterGrid;
        public GameObject CharacterBtn;
        public GameObject NewCharacterBtn;
        public GameObject AddSlotBtn;

        public UILabel[] RoleInfo;

        /// <summary>
        /// The Key setters pick the text through localization keys. Null entries are skipped by the
        /// Apply methods.
        /// </summary>
        public UILabelLocalize[] TextDesc = new UILabelLocalize[(int)TextIndex.Count];

        public UIPlayTween WarriorBtn;
        public UIPlayTween MageBtn;
        public UIPlayTween CareerTitle;

        /// <summary>
        /// SpringPanel destinations for CareerPanel. Opening a career's weapon list moves it to
        /// CloseTarget, and closing the list moves it back to OpenTarget.
        /// </summary>
        public Vector3 OpenTarget = new Vector3(4f, -130f, 0f);
        public Vector3 CloseTarget = new Vector3(4f, -80f, 0f);
        public SpringPanel CareerPanel;
        /// <summary>
        /// Element 0 is the warrior list and element 1 the mage list. Each click handler closes the
        /// other list before toggling its own, so at most one is open.
        /// </summary>
        public bool[] IsCareerBtnOpen = new bool[2];

        public GameObject MaleBtnTog;
        public GameObject FemaleBtnTog;
        public GameObject WarriorBtnTog;
        public GameObject MageBtnTog;
        public GameObject ConfirmBtnTog;

        public UIInput InputName;
        public UILabel LabelName;
        public UILabel[] ConfirmLabel;
        public GameObject ReturnPrevBtn;

        public GameObject DeleteCheckedWindow;
        public GameObject DeleteNotifyWindow;
        public UILabel DeleteCheckedWindowInfo;
        public UILabel DeleteNotifyWindowInfo;
        public UILabel DeleteNotifyBtnInfo;
        [HideInInspector]
        public DateTime DeleteTime = new DateTime();
        [HideInInspector]
        public DeleteStateIndex DeleteState = DeleteStateIndex.None;
        /// <summary>
        /// Update picks an entry with Random.Range(0, 3), whose upper bound is exclusive, so
        /// indices 0 to 2 match these three entries.
        /// </summary>
        private string[] _loginVoiceStrings = new string[] { "Moroha_LoginVoice", "Satsuki_LoginVoice", "Shizuno_LoginVoice" };
        /// <summary>
        /// Maps a slot's name (its index as a string) to the "Toggle" child of a filled slot. Empty
        /// and add-slot buttons have no entry, and InitCharacterSlot clears the map on each
        /// rebuild.
        /// </summary>
        private Dictionary<string, GameObject> characterSlotToggles = new Dictionary<string, GameObject>();

        public LoginCheckPage TutorialCheckPage;
        /// <summary>
        /// Index of the first filled slot, or -1 when none exists. When it is -1 the back button
        /// stays hidden and OnPrevRole does nothing.
        /// </summary>
        private int _initIndex;
        /// <summary>
        /// Seconds left in the start sequence. While it is above zero, slot clicks, start, delete
        /// and the delete callbacks are ignored. Update counts it down.
        /// </summary>
        private float _delayTime;
        /// <summary>
        /// False means the login voice has not played yet. Update plays it on the first expiry of
        /// _delayTime, then waits again before fading.
        /// </summary>
        private bool _begin;
        /// <summary>
        /// Callback handed to OnFadeOut by Update once _tutorialCheckFlag is set. _onTutorialCheck
        /// sets both.
        /// </summary>
        private Action _tutorialCallBack;
        private bool _tutorialCheckFlag = false;
        /// <summary>
        /// Starts as an empty delegate and is reset to one after each call, so OnFadeOutFinished
        /// runs a callback at most once per OnFadeOut.
        /// </summary>
        private Action fadeOutCallBack = delegate { };
        /// <summary>
        /// Time before which gender, career, weapon and slot clicks are ignored. Each accepted
        /// click moves it slotDelayTime (0.5 s) ahead.
        /// </summary>
        private DateTime slotDelay = DateTime.Now;
        private float slotDelayTime = 0.5f;
        private string _lastVoice = string.Empty;
        /// <summary>
        /// True when the tutorial flow comes from finishing a new role, which needs a create
        /// request. False when it comes from starting an existing role.
        /// </summary>
        private bool _isCreateRole = false;
        /// <summary>
        /// Starts true and becomes false once a filled slot is selected. While true, the first
        /// delete click does nothing.
        /// </summary>
        private bool _isChatacterEmpty = true;
        /// <summary>
        /// Blocks a second OnSelectSlot while a filled slot's character is still loading. The load
        /// coroutine's callback clears it.
        /// </summary>
        private bool _isLoadingAvatar = false;
        /// <summary>
        /// Weapon index cached by ApplyWeaponName. ClickChangeWeapon ignores a click on the weapon
        /// already shown.
        /// </summary>
        private int _currentWeaponIndex = -1;

        /// <summary>
        /// Reads CurrentState as it was when the outgoing tween ended and moves one step in the
        /// IsTweenForward direction. Forward from Confirm and backward from Role have no case here
        /// and do nothing.
        /// </summary>
        public void OnTweenFinish()
        {
            if (IsTweenForward)
            {
                if (CurrentState == (int)UIIndex.Role)
                {
                    OnNextGender();
                }
                else if (CurrentState == (int)UIIndex.Gender)
                {
                    OnNextCareer();
                }
                else if (CurrentState == (int)UIIndex.Career)
                {
                    OnNextFace();
                }
                else if (CurrentState == (int)UIIndex.Face)
                {
                    OnNextHair();
                }
                else if (CurrentState == (int)UIIndex.Hair)
                {
                    OnNextName();
                }
                else if (CurrentState == (int)UIIndex.Name)
                {
                    OnNextConfirm();
                }
            }
            else
            {
                if (CurrentState == (int)UIIndex.Gender)
                {
                    OnPrevRole();
                }
                else if (CurrentState == (int)UIIndex.Career)
                {
                    OnPrevGender();
                }
                else if (CurrentState == (int)UIIndex.Face)
                {
                    OnPrevCareer();
                }
                else if (CurrentState == (int)UIIndex.Hair)
                {
                    OnPrevFace();
                }
                else if (CurrentState == (int)UIIndex.Name)
                {
                    OnPrevHair();
                }
                else if (CurrentState == (int)UIIndex.Confirm)
                {
                    OnPrevName();
                }
            }
        }

        /// <summary>
        /// The slot number comes from the button's name, which InitCharacterSlot sets to the slot
        /// index. Int32.Parse throws FormatException if the name is not numeric.
        /// </summary>
        public void ClickSlot(GameObject btn)
        {
            if (_delayTime > 0.0f)
            {
                return;
            }

            if (isSlotDelayTooShort())
            {
                return;
            }

            // The lockout is set before the selection runs, so a second click within 0.5 s is
            // dropped even while the first is still loading.
            slotDelay = DateTime.Now.AddSeconds(slotDelayTime);
            int index = Int32.Parse(btn.name);
            OnSelectSlot(index);
        }
        
        /// <summary>
        /// Fixed-index form of ClickSlot. InitCharacterSlot attaches ClickSlot01, ClickSlot02 and
        /// ClickSlot03 to the buttons at indices 0, 1 and 2.
        /// </summary>
        public void ClickSlot01()
        {
            if (_delayTime > 0.0f)
            {
                return;
            }

            if (isSlotDelayTooShort())
            {
                return;
            }

            slotDelay = DateTime.Now.AddSeconds(slotDelayTime);

            OnSelectSlot(0);
        }

        public void ClickSlot02()
        {
            if (_delayTime > 0.0f)
            {
                return;
            }

            if (isSlotDelayTooShort())
            {
                return;
            }

            slotDelay = DateTime.Now.AddSeconds(slotDelayTime);

            OnSelectSlot(1);
        }

        public void ClickSlot03()
        {
            if (_delayTime > 0.0f)
            {
                return;
            }

            if (isSlotDelayTooShort())
            {
                return;
            }

            slotDelay = DateTime.Now.AddSeconds(slotDelayTime);

            OnSelectSlot(2);
        }

        /// <summary>
        /// Re-enables every move button and lifts the blocking panel that ClickNext and ClickPrev
        /// turned on.
        /// </summary>
        public void MoveDone()
        {
            SetMoveButton(true);
        }

        /// <summary>
        /// Locks the move buttons, then plays the current step's outgoing tween. The next step's
        /// setup runs in OnTweenFinish. Failed checks unlock the buttons again and return without
        /// any tween.
        /// </summary>
        public void ClickNext()
        {
            IsTweenForward = true;
            SetMoveButton(false);

            if (CurrentState == (int)UIIndex.Gender)
            {
                // Added as a one-shot handler, so the voice set for the chosen gender is preloaded
                // once, when the Gender tween finishes.
                EventDelegate.Add(PlayTweenerList[(int)UIMoveTweenIndex.Generder].onFinished, PreloadVoice, true);

                PlayTweenerSwitcher((int)UIMoveTweenIndex.Generder, false);
                OnMoveProgressBackground(UIMoveTweenIndex.Progress_BK);
            }
            else if (CurrentState == (int)UIIndex.Career)
            {
                // The chosen weapon must lie in [MinWeapon, MaxWeapon]. Otherwise the player is
                // asked to pick a career and the step does not advance.
                if (Container.GetWeapon() < AvatarHelper.MinWeapon ||
                    Container.GetWeapon() > AvatarHelper.MaxWeapon)
                {
                    SetMoveButton(true);
                    global::OBDATEC.MessageManager.Instance.SendMessage(SystemMessageType.SeleteCareer);
                    return;
                }
                PlayTweenerSwitcher((int)UIMoveTweenIndex.Career, false);
                OnMoveProgressBackground(UIMoveTweenIndex.Progress_02);
            }
            else if (CurrentState == (int)UIIndex.Face)
            {
                PlayTweenerSwitcher((int)UIMoveTweenIndex.Face, false);
                OnMoveProgressBackground(UIMoveTweenIndex.Progress_03);
            }
            else if (CurrentState == (int)UIIndex.Hair)
            {
                PlayTweenerSwitcher((int)UIMoveTweenIndex.Hair, false);
                OnMoveProgressBackground(UIMoveTweenIndex.Progress_04);
            }
            else if (CurrentState == (int)UIIndex.Name)
            {
                // An empty name stops the step. A non-empty name is not tweened here. It is sent
                // to the server as a LoginName request, and OnChecked plays the Name tweens this
                // branch skips.
                if (Container.GetName().CompareTo(string.Empty) == 0)
                {
                    SetMoveButton(true);
                    global::OBDATEC.MessageManager.Instance.SendMessage(SystemMessageType.EnterYourFigureName);
                    return;
                }
                // Disables the first bottom-bar button and hides its fifth child while the name
                // request is pending. OnNextConfirm and OnPrevName restore both.
                AllUIComponent[(int)UIIndex.BottomButton].transform.GetChild(0).GetComponent<UIButton>().isEnabled = false;
                AllUIComponent[(int)UIIndex.BottomButton].transform.GetChild(0).GetChild(4).gameObject.SetActive(false);

                RequestLoginName result = new RequestLoginName((byte)OpCode.LoginName);
                result.Name = Container.GetName();
                if (NetworkManager.Instance.Services != null)
                    NetworkManager.Instance.Services.Peer.SendPeerOperationRequest((byte)OpCode.LoginName, result.Parameters, true, 0, true);
            }
            else if (CurrentState == (int)UIIndex.Confirm)
            {
                // On the Confirm step, Next hands off to the create and tutorial flow instead of
                // playing a tween.
                OnCreateFinish();
            }
        }

        /// <summary>
        /// Same step tweens as ClickNext, with no checks. The Name and Confirm steps also tween
        /// here directly. Confirm plays only the Background progress tweener.
        /// </summary>
        public void ClickPrev()
        {
            IsTweenForward = false;
            SetMoveButton(false);
            if (CurrentState == (int)UIIndex.Gender)
            {
                PlayTweenerSwitcher((int)UIMoveTweenIndex.Generder, false);
                OnMoveProgressBackground(UIMoveTweenIndex.Progress_BK);
            }
            else if (CurrentState == (int)UIIndex.Career)
            {
                PlayTweenerSwitcher((int)UIMoveTweenIndex.Career, false);
                OnMoveProgressBackground(UIMoveTweenIndex.Progress_02);
            }
            else if (CurrentState == (int)UIIndex.Face)
            {
                PlayTweenerSwitcher((int)UIMoveTweenIndex.Face, false);
                OnMoveProgressBackground(UIMoveTweenIndex.Progress_03);
            }
            else if (CurrentState == (int)UIIndex.Hair)
            {
                PlayTweenerSwitcher((int)UIMoveTweenIndex.Hair, false);
                OnMoveProgressBackground(UIMoveTweenIndex.Progress_04);
            }
            else if (CurrentState == (int)UIIndex.Name)
            {
                PlayTweenerSwitcher((int)UIMoveTweenIndex.Name, false);
                OnMoveProgressBackground(UIMoveTweenIndex.Progress_05);
            }
            else if (CurrentState == (int)UIIndex.Confirm)
            {
                PlayTweenerSwitcher((int)UIMoveTweenIndex.Confirm, false);
                OnMoveProgressBackground(UIMoveTweenIndex.Background);
            }
        }

        /// <summary>
        /// Destroys any finished avatar instance before the gender change coroutine rebuilds the
        /// model, then shows the male toggle highlight.
        /// </summary>
        public void ClickMaleBtn()
        {
            if (isSlotDelayTooShort())
            {
                return;
            }
            slotDelay = DateTime.Now.AddSeconds(slotDelayTime);
            if (Container.FinishGameObject != null)
            {
                AvatarManager.Instance.CleanInstance(ref Container.FinishGameObject);
            }
            MaleBtnTog.SetActive(true);
            FemaleBtnTog.SetActive(false);
            // OnChangeGender is a coroutine, so the model changes over later frames, not before
            // this method returns.
            StartCoroutine(Container.OnChangeGender((int)PlayerGender.Male));
        }

        /// <summary>
        /// Mirror of ClickMaleBtn for the female option.
        /// </summary>
        public void ClickFemaleBtn()
        {
            if (isSlotDelayTooShort())
            {
                return;
            }
            slotDelay = DateTime.Now.AddSeconds(slotDelayTime);
            if (Container.FinishGameObject != null)
            {
                AvatarManager.Instance.CleanInstance(ref Container.FinishGameObject);
            }
            MaleBtnTog.SetActive(false);
            FemaleBtnTog.SetActive(true);
            StartCoroutine(Container.OnChangeGender((int)PlayerGender.Female));
        }

        /// <summary>
        /// Toggles the warrior weapon list. If both lists are closed, the list opens, the title
        /// plays and the panel moves to CloseTarget. If the mage list is open, it closes first and
        /// the title is not replayed. If the warrior list is already open, the title plays and the
        /// panel returns to OpenTarget.
        /// </summary>
        public void ClickFightBtn()
        {
            if (isSlotDelayTooShort())
            {
                return;
            }
            slotDelay = DateTime.Now.AddSeconds(slotDelayTime);
            WarriorBtn.Play(true);
            var careerOpenAtBeginning = false;
            if (IsCareerBtnOpen[1])
            {
                IsCareerBtnOpen[1] = false;
                MageBtn.Play(true);
                careerOpenAtBeginning = true;
            }

            if (!IsCareerBtnOpen[0])
            {
                if(!careerOpenAtBeginning)
                    CareerTitle.Play(true);
                CareerPanel.target = CloseTarget;
                CareerPanel.enabled = true;
            }
            else
            {
                CareerTitle.Play(true);
                CareerPanel.target = OpenTarget;
                CareerPanel.enabled = true;
            }
            IsCareerBtnOpen[0] = !IsCareerBtnOpen[0];

            // Changes career only when it differs. Otherwise it keeps the career and swaps an
            // out-of-range weapon for a valid one.
            if (Container.GetCareer() != PlayerClass.Warrior)
                Container.OnChangeCareer(PlayerClass.Warrior);
            else
                CheckAndResetValidWeapon();

            // Hides every weapon highlight, then lets ApplyWeaponName switch on the current one.
            SetAllWeaponInvisible();
            ApplyWeaponName();
            MageBtnTog.SetActive(false);
            WarriorBtnTog.SetActive(true);
            ConfirmBtnTog.SetActive(true);
        }

        /// <summary>
        /// Mirror of ClickFightBtn for the mage list, with the array elements and buttons swapped.
        /// </summary>
        public void ClickMagiBtn()
        {
            if (isSlotDelayTooShort())
            {
                return;
            }
            slotDelay = DateTime.Now.AddSeconds(slotDelayTime);
            MageBtn.Play(true);
            var careerOpenAtBeginning = false;
            if (IsCareerBtnOpen[0])
            {
                IsCareerBtnOpen[0] = false;
                WarriorBtn.Play(true);
                careerOpenAtBeginning = true;
            }

            if (!IsCareerBtnOpen[1])
            {
                if (!careerOpenAtBeginning)
                    CareerTitle.Play(true);
                CareerPanel.target = CloseTarget;
                CareerPanel.enabled = true;
            }
            else
            {
                CareerTitle.Play(true);
                CareerPanel.target = OpenTarget;
                CareerPanel.enabled = true;
            }
            IsCareerBtnOpen[1] = !IsCareerBtnOpen[1];

            if (Container.GetCareer() != PlayerClass.Mage)
                Container.OnChangeCareer(PlayerClass.Mage);
            else
                CheckAndResetValidWeapon();

            SetAllWeaponInvisible();
            ApplyWeaponName();
            MageBtnTog.SetActive(true);
            WarriorBtnTog.SetActive(false);
            ConfirmBtnTog.SetActive(true);
        }

        /// <summary>
        /// Sets the career without the OnChangeCareer path used by the career buttons, then steps
        /// to the next weapon and refreshes the description.
        /// </summary>
        public void ClickChangeFighterWeaponBtn()
        {
            if (isSlotDelayTooShort())
            {
                return;
            }
            slotDelay = DateTime.Now.AddSeconds(slotDelayTime);

            if (Container.GetCareer() != PlayerClass.Warrior)
                Container.SetCareer(PlayerClass.Warrior);

            Container.OnNextWeapon();
            ApplyWeaponName();
        }

        /// <summary>
        /// The weapon indices passed here must match what Container.GetWeaponIndex returns: 0 to 2
        /// for warrior weapons, 3 for the staff and 4 for the stick.
        /// </summary>
        public void ClickShortSword()
        {
            ClickChangeWeapon(PlayerClass.Warrior, 0, Container.OnSelectShortSword);
        }

        public void ClickLongSword()
        {
            ClickChangeWeapon(PlayerClass.Warrior, 1, Container.OnSelectLongSword);
        }

        public void ClickGreatSword()
        {
            ClickChangeWeapon(PlayerClass.Warrior, 2, Container.OnSelectGreatSword);
        }

        public void ClickStick()
        {
            ClickChangeWeapon(PlayerClass.Mage, 4, Container.OnSelectStick);
        }

        public void ClickStaff()
        {
            ClickChangeWeapon(PlayerClass.Mage, 3, Container.OnSelectStaff);
        }

        public void ClickChangeMageWeaponBtn()
        {
            if (isSlotDelayTooShort())
            {
                return;
            }
            slotDelay = DateTime.Now.AddSeconds(slotDelayTime);

            if (Container.GetCareer() != PlayerClass.Mage)
                Container.SetCareer(PlayerClass.Mage);

            Container.OnNextWeapon();
            ApplyWeaponName();
        }

        /// <summary>
        /// Blocks input before asking Container for the next face. ApplyFaceName is passed as the
        /// callback.
        /// </summary>
        public void ClickChangeFaceBtn()
        {
            global::OBDATEC.BlockingPanel.Instance.TurnOn(BlockingPanel.BlockingType.ALLType, 50);
            Container.OnNextFace(ApplyFaceName);
        }

        /// <summary>
        /// Acts only when its own checkbox is checked. It applies the current slider intensity
        /// before selecting skin color 1. The next four handlers do the same for colors 2 to 5.
        /// </summary>
        public void ClickChangeSkinColor1Btn()
        {
            if (SkinCheckbox[0].value == true)
            {
                Container.SetSkinIntensity(SkinIntensity.value);
                Container.OnClickSkinButton1();
            }
        }

        public void ClickChangeSkinColor2Btn()
        {
            if (SkinCheckbox[1].value == true)
            {
                Container.SetSkinIntensity(SkinIntensity.value);
                Container.OnClickSkinButton2();
            }
        }

        public void ClickChangeSkinColor3Btn()
        {
            if (SkinCheckbox[2].value == true)
            {
                Container.SetSkinIntensity(SkinIntensity.value);
                Container.OnClickSkinButton3();
            }
        }

        public void ClickChangeSkinColor4Btn()
        {
            if (SkinCheckbox[3].value == true)
            {
                Container.SetSkinIntensity(SkinIntensity.value);
                Container.OnClickSkinButton4();
            }
        }

        public void ClickChangeSkinColor5Btn()
        {
            if (SkinCheckbox[4].value == true)
            {
                Container.SetSkinIntensity(SkinIntensity.value);
                Container.OnClickSkinButton5();
            }
        }

        /// <summary>
        /// Reapplies the current color with the slider's new intensity.
        /// </summary>
        public void ClickChangeSkinIntensity()
        {
            Container.SetSkinIntensity(SkinIntensity.value);
            Container.OnClickSkin();
        }

        /// <summary>
        /// Blocks input, then asks Container for the next hair with ApplyHairName as the callback.
        /// </summary>
        public void ClickChangeHair()
        {
            global::OBDATEC.BlockingPanel.Instance.TurnOn(BlockingPanel.BlockingType.ALLType, 50);
            Container.OnNextHair(ApplyHairName);
        }

        /// <summary>
        /// An empty input shows a localized placeholder in the label and sets an empty avatar name,
        /// which ClickNext later rejects. Otherwise the label echoes the input.
        /// </summary>
        public void ChangeInputName()
        {
            if (String.IsNullOrEmpty(InputName.value))
            {
                LabelName.text = Localization.Get("116");
                Container.SetAvatarName(InputName.value);
                
            }
            else
            {
                LabelName.text = InputName.value;
                // If the name contains any entry of the banned-word table (case-sensitive
                // Contains), a message is shown and the method returns before SetAvatarName, so
                // Container keeps its previous name.
                foreach (var item in DisableWordName.Data)
                {
                    if (LabelName.text.Contains(item.Value.word))
                    {
                        MessageManager.Instance.SendMessage(SystemMessageType.IncludeProhibitText);
                        return;
                    }
                }
                Container.SetAvatarName(InputName.value);
            }
        }

        /// <summary>
        /// Needs CurrentAvatar to be inside AvatarDatas and to hold data. Order is set from the
        /// container's index before the data check.
        /// </summary>
        public void ClickStartBtn()
        {
            if (_delayTime > 0.0f)
            {
                return;
            }

            if (Container.AvatarDatas.Length <= Container.CurrentAvatar ||
               Container.CurrentAvatar < 0)
            {
                global::OBDATEC.MessageManager.Instance.SendMessage(SystemMessageType.SelectFigure);
                return;
            }
            AvatarHelper.Instance.Order = (byte)Container.GetIndex();

            var avatarData = Container.AvatarDatas[Container.CurrentAvatar];
            if(avatarData == null)
            {
                global::OBDATEC.MessageManager.Instance.SendMessage(SystemMessageType.SelectFigure);
                return;
            }

            Action operation = () => ClickStartBtnStep2(avatarData);
            // A finished-tutorial character with a cached login message under its name first shows
            // that message. Step 2 runs from the dialog's callback; otherwise it runs at once.
            if (avatarData.TutorialState == Const.TUTORIALFINISHSTATE && 
                LoginController.Instance.LoginCacheMsg.ContainsKey(avatarData.Name))
            {
                var content = LoginController.Instance.LoginCacheMsg[avatarData.Name];
                
                global::OBDATEC.UIWarningInfo.Instance.Show(
                    MessageManager.Instance.GetSysMsgID(content.MsgId),
                    "188",
                    operation,
                    content.MsgArgs);
            }
            else
            {
                operation();
            }
        }

        /// <summary>
        /// A character whose tutorial is unfinished goes to the tutorial choice, with
        /// OnRequestLogin as the later fade callback. Otherwise it arms Update's sequence: about 1
        /// s later the voice plays, then the fade follows.
        /// </summary>
        public void ClickStartBtnStep2(WBAvatarData avatarData)
        {
            ReleaseVoice();

            if(avatarData.TutorialState != Const.TUTORIALFINISHSTATE)
            {
                _isCreateRole = false;
                _onTutorialCheck(AvatarHelper.Instance.OnRequestLogin);
                return;
            }

            AvatarHelper.Instance.OnTutorial = avatarData.TutorialState;
            
            SetMoveButton(false);
            _begin = false;
            _delayTime = 1f;
        }
        
        /// <summary>
        /// Fades the FadeOut panel to full alpha over FadeOutDuration. The stored callback runs in
        /// OnFadeOutFinished when the tween ends.
        /// </summary>
        public void OnFadeOut(Action callback)
        {
            fadeOutCallBack = callback;
            TweenAlpha tween = TweenAlpha.Begin(FadeOut, FadeOutDuration, 1f);
            EventDelegate.Add(tween.onFinished, OnFadeOutFinished);
            tween.PlayForward();
        }
        
        /// <summary>
        /// Each click moves deletion one step. None opens the checked window, and the next click
        /// shows the no-redo warning. The next click starts the countdown, and Update moves to
        /// CheckNoRedoAgain when it ends. That click sends the request, and after OnDeleteRoleEvent
        /// sets ShowDelete one more click rebuilds the slots.
        /// </summary>
        public void ClickDelChatacterBtn()
        {
            if (_delayTime > 0.0f)
            {
                return;
            }

            if (DeleteState == DeleteStateIndex.None &&
                !_isChatacterEmpty)
            {
                DeleteCheckedWindow.SetActive(true);
                DeleteCheckedWindowInfo.text = String.Format(Localization.Get(DeleteLocalize[(int)DeleteStateIndex.CheckedDelete]), Container.GetName());
                DeleteState = DeleteStateIndex.CheckedDelete;
            }
            else if (DeleteState == DeleteStateIndex.CheckedDelete)
            {
                DeleteState = DeleteStateIndex.NotifyNoRedo;
                DeleteCheckedWindowInfo.text = String.Format(Localization.Get(DeleteLocalize[(int)DeleteStateIndex.NotifyNoRedo]), Container.GetName());
            }
            else if (DeleteState == DeleteStateIndex.NotifyNoRedo)
            {
                DeleteState = DeleteStateIndex.CountDown;
                DeleteCheckedWindow.SetActive(false);
                DeleteNotifyWindow.SetActive(true);
                DeleteNotifyBtnInfo.text = Localization.Get("523");
                // Boolean.Parse accepts only "True" or "False" in any case and throws on other
                // text.
                if (Boolean.Parse(ConfigManager.IsTrialVersion))
                    DeleteTime = DateTime.Now.AddSeconds(10);
                else
                    DeleteTime = DateTime.Now.AddSeconds(60);
            }
            else if (DeleteState == DeleteStateIndex.CountDown)
            {
                // A click during the countdown cancels deletion and returns to None.
                DeleteState = DeleteStateIndex.None;
                DeleteNotifyWindow.SetActive(false);
                DeleteCheckedWindowInfo.text = String.Format(Localization.Get(DeleteLocalize[(int)DeleteStateIndex.NotifyNoRedo]), Container.GetName());
            }
            else if (DeleteState == DeleteStateIndex.CheckNoRedoAgain)
            {
                // Success and failure handlers are registered before the delete request is sent
                // for the current slot's index.
                AvatarHelper.Instance.AssignDeletRoleEvent(OnDeleteRoleEvent);
                AvatarHelper.Instance.AssignDeletRoleFailedEvent(OnDeleteRoleFailedEvent);
                RequestLoginDeleteRole result = new RequestLoginDeleteRole((byte)OpCode.LoginDeleteRole);
                result.RoleIndex = (byte)Container.GetIndex();
                if (NetworkManager.Instance.Services != null)
                    NetworkManager.Instance.Services.Peer.SendPeerOperationRequest((byte)OpCode.LoginDeleteRole, result.Parameters, true, 0, true);
                DeleteCheckedWindow.SetActive(false);
                // Stores the name now, because the success handler clears this slot's data before
                // showing it.
                DeleteName = Container.GetName();
            }
            else if (DeleteState == DeleteStateIndex.ShowDelete)
            {
                DeleteState = DeleteStateIndex.None;
                InitCharacterSlot();
                DeleteNotifyWindow.SetActive(false);
            }
        }

        /// <summary>
        /// Resets the delete flow from any step and hides the checked window. It does nothing while
        /// the start sequence runs.
        /// </summary>
        public void ClickCancelDeleteCharacterBtn()
        {
            if (_delayTime > 0.0f)
            {
                return;
            }
            DeleteState = DeleteStateIndex.None;
            DeleteCheckedWindow.SetActive(false);
        }

        /// <summary>
        /// Server success handler. It is ignored while the start sequence runs. It clears the
        /// deleted slot's data, shows the result using DeleteName, and drops that name from the
        /// mission played list.
        /// </summary>
        public void OnDeleteRoleEvent()
        {
            if (_delayTime > 0.0f)
            {
                return;
            }

            Container.AvatarDatas[Container.CurrentAvatar].Clearn();
            DeleteState = DeleteStateIndex.ShowDelete;
            DeleteNotifyWindow.SetActive(true);
            DeleteNotifyBtnInfo.text = Localization.Get("188");
            DeleteNotifyWindowInfo.text = String.Format(Localization.Get(DeleteLocalize[(int)DeleteStateIndex.ShowDelete]), DeleteName);
            Zenlebex.WB.UIMissionElement.RemovePlayedList(DeleteName);
        }
        
        /// <summary>
        /// Server failure handler. It only resets the state; the checked window was already hidden
        /// when the request was sent.
        /// </summary>
        public void OnDeleteRoleFailedEvent()
        {
            if (_delayTime > 0.0f)
            {
                return;
            }
            DeleteState = DeleteStateIndex.None;
        }

        public void OnRemove()
        {
            if (Container != null)
                Container.OnRemove();
        }
        
        /// <summary>
        /// Enters the Face step. TargetFactor 0 and the origin layer apply here, while the Career
        /// and Name steps use 1. GetSkinColor must be a valid SkinCheckbox index, since exactly
        /// that box is checked after all are cleared.
        /// </summary>
        public void OnNextFace()
        {
            Container.TargetFactor = 0f;
            Container.OnOriginLayer();
            CurrentState = (int)UIIndex.Face;
            AllUIComponent[(int)UIIndex.Career].SetActive(false);
            AllUIComponent[(int)UIIndex.Progress03].SetActive(true);

            for (int i = 0; i < SkinCheckbox.Length; i++)
            {
                SkinCheckbox[i].value = false;
            }
            SkinCheckbox[Container.GetSkinColor()].value = true;

            ApplyFaceName();
            AllUIComponent[(int)UIIndex.Face].SetActive(true);
            // Fades the new panel in from its start, then plays the incoming tweeners and progress
            // tweeners up to Progress_03.
            ReplayTween((int)UIIndex.Face);
            PlayTweenerSwitcher((int)UIMoveTweenIndex.Face, true);
            OnNextProgressBackground(UIMoveTweenIndex.Progress_03);
        }

        /// <summary>
        /// Enters the Hair step, showing the fourth progress marker and the current hair's
        /// description.
        /// </summary>
        public void OnNextHair()
        {
            CurrentState = (int)UIIndex.Hair;
            AllUIComponent[(int)UIIndex.Face].SetActive(false);
            AllUIComponent[(int)UIIndex.Progress04].SetActive(true);

            ApplyHairName();
            AllUIComponent[(int)UIIndex.Hair].SetActive(true);
            ReplayTween((int)UIIndex.Hair);
            PlayTweenerSwitcher((int)UIMoveTweenIndex.Hair, true);
            OnNextProgressBackground(UIMoveTweenIndex.Progress_04);

        }

        /// <summary>
        /// Enters the Name step and hides the arrow. ChangeInputName pushes the current input into
        /// the label and Container before the panel appears.
        /// </summary>
        public void OnNextName()
        {
            Container.TargetFactor = 1f;
            CurrentState = (int)UIIndex.Name;
            AllUIComponent[(int)UIIndex.Hair].SetActive(false);
            AllUIComponent[(int)UIIndex.Progress05].SetActive(true);
            AllUIComponent[(int)UIIndex.Arrow].SetActive(false);
            AllUIComponent[(int)UIIndex.Name].SetActive(true);
            ReplayTween((int)UIIndex.Name);
            ChangeInputName();
            PlayTweenerSwitcher((int)UIMoveTweenIndex.Name, true);
            OnNextProgressBackground(UIMoveTweenIndex.Progress_05);
        }

        /// <summary>
        /// Plays the Name step's outgoing tweens that ClickNext deferred. With IsTweenForward still
        /// true, the Name case of OnTweenFinish leads to OnNextConfirm.
        /// </summary>
        public void OnChecked()
        {
            PlayTweenerSwitcher((int)UIMoveTweenIndex.Name, false);
            OnMoveProgressBackground(UIMoveTweenIndex.Progress_05);
        }

        /// <summary>
        /// Enters Confirm. It restores the bottom button that ClickNext disabled, then hides the
        /// whole bottom bar.
        /// </summary>
        public void OnNextConfirm()
        {
            CurrentState = (int)UIIndex.Confirm;
            AllUIComponent[(int)UIIndex.Name].SetActive(false);
            AllUIComponent[(int)UIIndex.BottomButton].transform.GetChild(0).GetComponent<UIButton>().isEnabled = true;
            AllUIComponent[(int)UIIndex.BottomButton].transform.GetChild(0).GetChild(4).gameObject.SetActive(true);
            AllUIComponent[(int)UIIndex.BottomButton].SetActive(false);
            Container.TargetFactor = 1f;
            if (Container.GetGender() == (int)PlayerGender.Male)
            {
                ConfirmLabel[(int)UIConfrimIndex.Gender].text = Localization.Get("525");
            }
            else
            {
                ConfirmLabel[(int)UIConfrimIndex.Gender].text = Localization.Get("526");
            }
            if (Container.GetCareer() == PlayerClass.Warrior)
            {
                ConfirmLabel[(int)UIConfrimIndex.Carrer].text = Localization.Get("111");
            }
            else
            {
                ConfirmLabel[(int)UIConfrimIndex.Carrer].text = Localization.Get("113");
            }
            // The weapon label key is the weapon value plus "-1"; for example, GetWeapon()
            // returning 7 gives key "7-1". ApplyWeaponName uses "-2" with the same value.
            ConfirmLabel[(int)UIConfrimIndex.Weapon].text = Localization.Get(Container.GetWeapon().ToString()+ "-1");
            ConfirmLabel[(int)UIConfrimIndex.Name].text = Container.GetName();
            AllUIComponent[(int)UIIndex.Arrow].SetActive(true);
            AllUIComponent[(int)UIIndex.ConfirmBtn].SetActive(true);
            AllUIComponent[(int)UIIndex.Confirm].SetActive(true);
            ReplayTween((int)UIIndex.Confirm);
            PlayTweenerSwitcher((int)UIMoveTweenIndex.Confirm, true);
            OnNextProgressBackground(UIMoveTweenIndex.Background);
        }

        /// <summary>
        /// Ends a fade early. It runs and clears any pending fade callback, removes the tween,
        /// makes the panel transparent again, and returns to the Name step.
        /// </summary>
        public void OnCloseFadeOut()
        {
            OnFadeOutFinished();
            var fadeOutPanel = FadeOut.GetComponent<UIPanel>();
            fadeOutPanel.alpha = 0.0f;
            OnPrevName();
        }
        
        /// <summary>
        /// Hides every panel except the background and the role list, then rebuilds the slots. That
        /// rebuild may move straight into creation when no filled slot exists.
        /// </summary>
        public void OnStart()
        {
            for (int i = 0; i < AllUIComponent.Length; i++)
            {
                AllUIComponent[i].SetActive(false);
            }

            AllUIComponent[(int)UIIndex.Background].SetActive(true);
            AllUIComponent[(int)UIIndex.Role].SetActive(true);
            TutorialCheckPage.TurnOff();
            InitCharacterSlot();
        }

        /// <summary>
        /// Enters Gender from the role list. CreateInitRole resets the model to male, and the role
        /// list, info and delete panels are hidden.
        /// </summary>
        public void OnNextGender()
        {
            CreateInitRole();
            CurrentState = (int)UIIndex.Gender;
            AllUIComponent[(int)UIIndex.Role].SetActive(false);
            AllUIComponent[(int)UIIndex.RoleInfo].SetActive(false);
            AllUIComponent[(int)UIIndex.DeleteWindow].SetActive(false);
            AllUIComponent[(int)UIIndex.BottomButton].SetActive(true);
            AllUIComponent[(int)UIIndex.Progress01].SetActive(true);
            AllUIComponent[(int)UIIndex.ProgressBackground].SetActive(true);
            AllUIComponent[(int)UIIndex.Arrow].SetActive(true);

            ApplyGenderBtn();

            AllUIComponent[(int)UIIndex.Gender].SetActive(true);
            ReplayTween((int)UIIndex.Gender);
            PlayTweenerSwitcher((int)UIMoveTweenIndex.Generder, true);
            OnNextProgressBackground(UIMoveTweenIndex.Progress_BK);
        }
        
        public void ApplyGenderBtn()
        {
            if (Container.GetGender() == (int)PlayerGender.Male)
            {
                MaleBtnTog.SetActive(true);
                FemaleBtnTog.SetActive(false);
            }
            else
            {
                MaleBtnTog.SetActive(true);
                FemaleBtnTog.SetActive(false);
            }
        }

        /// <summary>
        /// Enters Career. ApplyCareer resets the weapon and closes any open weapon list, and the
        /// weapon highlights are hidden until a career is picked.
        /// </summary>
        public void OnNextCareer()
        {
            SetBackBtn(true);
            CurrentState = (int)UIIndex.Career;
            AllUIComponent[(int)UIIndex.Gender].SetActive(false);
            AllUIComponent[(int)UIIndex.Progress02].SetActive(true);

            ApplyCareer();
            SetAllWeaponInvisible();

            AllUIComponent[(int)UIIndex.Career].SetActive(true);
            ReplayTween((int)UIIndex.Career);
            Container.ResetEmotions();
            PlayTweenerSwitcher((int)UIMoveTweenIndex.Career, true);

            OnNextProgressBackground(UIMoveTweenIndex.Progress_02);
        }

        /// <summary>
        /// Rebuilds the slot grid from Container.AvatarDatas. Empty or nameless entries get a
        /// new-character button. Filled entries get a character button showing name and level, and
        /// the first one becomes _initIndex. If fewer than MaxSlotCount entries exist, an add-slot
        /// button follows. For example, with 2 entries and MaxSlotCount 3, the add button is named
        /// "2" and uses ClickSlot03, and OnSelectSlot(2) then sends the diamond request.
        /// </summary>
        public void InitCharacterSlot()
        {
            UIButton[] currentItem = CharacterGrid.GetComponentsInChildren<UIButton>();
            characterSlotToggles.Clear();
            for (int i = 0; i < currentItem.Length; i++)
            {
                // Detaching before Destroy keeps the grid from counting the old buttons, because
                // Unity destroys objects only at the end of the frame.
                currentItem[i].transform.parent = null;
                Destroy(currentItem[i].gameObject);
            }
            int index = 0;
            _initIndex = -1;
            for (; index < Container.AvatarDatas.Length; index++)
            {
                if (Container.AvatarDatas[index] == null || String.IsNullOrEmpty(Container.AvatarDatas[index].Name))
                {
                    GameObject newCharacter = (GameObject)Instantiate(NewCharacterBtn);
                    UISprite[] sprites = newCharacter.GetComponentsInChildren<UISprite>();
                    for (int i = 0; i < sprites.Length; i++)
                    {
                        sprites[i].enabled = true;
                    }
                    UILabel[] labels = newCharacter.GetComponentsInChildren<UILabel>();
                    for (int i = 0; i < labels.Length; i++)
                    {
                        labels[i].enabled = true;
                    }
                    newCharacter.name = index.ToString();
                    UIButton btn = newCharacter.GetComponent<UIButton>();
                    if (btn != null)
                    {
                        if (index == 0)
                        {
                            EventDelegate.Add(btn.onClick, ClickSlot01);
                        }
                        else if (index == 1)
                        {
                            EventDelegate.Add(btn.onClick, ClickSlot02);
                        }
                        else if (index == 2)
                        {
                            EventDelegate.Add(btn.onClick, ClickSlot03);
                        }
                    }
                    newCharacter.transform.parent = CharacterGrid.transform;
                    newCharacter.transform.localPosition = Vector3.zero;
                    newCharacter.transform.localScale = Vector3.one;

                    // Null or nameless entries are replaced with a fresh WBAvatarData, so later
                    // code can index AvatarDatas without null checks.
                    Container.AvatarDatas[index] = new WBAvatarData();
                }
                else
                {
                    if(_initIndex == -1)
                    {
                        _initIndex = index;
                    }

                    GameObject newCharacter = (GameObject)Instantiate(CharacterBtn);
                    UISprite[] sprites = newCharacter.GetComponentsInChildren<UISprite>();
                    for (int i = 0; i < sprites.Length; i++)
                    {
                        // A Career value of 1 swaps the Icon sprite for the alternate role icon.
                        if (sprites[i].name.CompareTo("Icon") == 0 && Container.AvatarDatas[index].Career == 1)
                        {
                            sprites[i].spriteName = "createUI_role_ic02";
                        }
                        sprites[i].enabled = true;
                    }
                    UILabel[] labels = newCharacter.GetComponentsInChildren<UILabel>();
                    for (int i = 0; i < labels.Length; i++)
                    {
                        labels[i].enabled = true;
                        if(labels[i].name.CompareTo("Name") == 0)
                        {
                            labels[i].text = Container.AvatarDatas[index].Name;
                        }
                        else if (labels[i].name.CompareTo("LV") == 0)
                        {
                            labels[i].text = Container.AvatarDatas[index].LV.ToString();
                        }
                    }

                    newCharacter.name = index.ToString();
                    UIButton btn = newCharacter.GetComponent<UIButton>();
                    if (btn != null)
                    {
                        if (index == 0)
                        {
                            EventDelegate.Add(btn.onClick, ClickSlot01);
                        }
                        else if (index == 1)
                        {
                            EventDelegate.Add(btn.onClick, ClickSlot02);
                        }
                        else if (index == 2)
                        {
                            EventDelegate.Add(btn.onClick, ClickSlot03);
                        }
                    }

                    newCharacter.transform.parent = CharacterGrid.transform;
                    newCharacter.transform.localPosition = Vector3.zero;
                    newCharacter.transform.localScale = Vector3.one;

                    // Only filled slots register their Toggle child, which SetCharacterSlotToggle
                    // switches when the selection changes.
                    if (newCharacter.transform.FindChild("Toggle") != null)
                    {
                        characterSlotToggles[newCharacter.name] = newCharacter.transform.FindChild("Toggle").gameObject;
                    }
                }
            }

            if (index < Container.MaxSlotCount)
            {
                GameObject newCharacter = (GameObject)Instantiate(AddSlotBtn);
                UISprite[] sprites = newCharacter.GetComponentsInChildren<UISprite>();
                for (int i = 0; i < sprites.Length; i++)
                {
                    sprites[i].enabled = true;
                }
                UILabel[] labels = newCharacter.GetComponentsInChildren<UILabel>();
                for (int i = 0; i < labels.Length; i++)
                {
                    labels[i].enabled = true;
                }
                newCharacter.name = index.ToString();
                UIButton btn = newCharacter.GetComponent<UIButton>();
                if (btn != null)
                {
                    if (index == 0)
                    {
                        EventDelegate.Add(btn.onClick, ClickSlot01);
                    }
                    else if (index == 1)
                    {
                        EventDelegate.Add(btn.onClick, ClickSlot02);
                    }
                    else if(index == 2)
                    {
                        EventDelegate.Add(btn.onClick, ClickSlot03);
                    }
                }
                newCharacter.transform.parent = CharacterGrid.transform;
                newCharacter.transform.localPosition = Vector3.zero;
                newCharacter.transform.localScale = Vector3.one;
            }

            // With a filled slot, that slot is selected and the back button is shown. With none,
            // creation starts directly in the forward direction.
            if (_initIndex != -1)
            {
                SetBackBtn(true);
                OnSelectSlot(_initIndex);
                AllUIComponent[(int)UIIndex.RoleInfo].SetActive(false);
                AllUIComponent[(int)UIIndex.Arrow].SetActive(true);
            }
            else
            {
                SetBackBtn(false);

                IsTweenForward = true;
                OnNextGender();
            }

            CharacterGrid.repositionNow = true;
        }
        
        /// <summary>
        /// Forwards the diamond count to the DiamondNotEnough system message.
        /// </summary>
        public void GetResopnseAction(long diamondNum)
        {
            MessageManager.Instance.SendMessage(SystemMessageType.DiamondNotEnough, diamondNum);
        }
        
        /// <summary>
        /// Resolves every panel by name and fills the label arrays before OnStart. OnStart can
        /// reach OnSelectSlot, which writes RoleInfo. A missing child makes the FindChild chain
        /// throw.
        /// </summary>
        void Start()
        {
            // The order must match UIIndex, since AllUIComponent[i] is found from AllUIName[i].
            AllUIName = new string[] { 
                "00bot_bk", 
                "02bot_bt", 
                "01role", 
                "01deleteInfo", 
                "02gender",
                "03career", 
                "04face", 
                "05hair", 
                "06keyname",
                "06bot_bt", 
                "07Confirm", 
                "Anchorbottom", 
                "Anchorbottomleft",
                "02Progress_01",
                "02Progress_bk",
                "03Progress_02",
                "04Progress_03",
                "05Progress_04",
                "06Progress_05"
            };
            AllUIComponent = new GameObject[AllUIName.Length];
            for (int i = 0; i < AllUIName.Length; i++)
                AllUIComponent[i] = base.transform.parent.FindChild(Root).FindChild(AllUIName[i]).gameObject;
            CurrentState = (int)UIIndex.Role;

            FadeOut = base.transform.parent.FindChild("FadeOut").gameObject;
            FadeOut.GetComponent<UIPanel>().alpha = 0f;
            
            ConfirmLabel = new UILabel[(int)UIConfrimIndex.Count];
            // Each confirm label is child 1 of a row under child 3 of the Confirm panel. Rows 0 to
            // 3 follow UIConfrimIndex order, so reordering the prefab breaks these lookups.
            ConfirmLabel[(int)UIConfrimIndex.Gender] = AllUIComponent[(int)UIIndex.Confirm].transform.GetChild(3).GetChild(0).GetChild(1).GetComponent<UILabel>();
            ConfirmLabel[(int)UIConfrimIndex.Carrer] = AllUIComponent[(int)UIIndex.Confirm].transform.GetChild(3).GetChild(1).GetChild(1).GetComponent<UILabel>();
            ConfirmLabel[(int)UIConfrimIndex.Weapon] = AllUIComponent[(int)UIIndex.Confirm].transform.GetChild(3).GetChild(2).GetChild(1).GetComponent<UILabel>();
            ConfirmLabel[(int)UIConfrimIndex.Name] = AllUIComponent[(int)UIIndex.Confirm].transform.GetChild(3).GetChild(3).GetChild(1).GetComponent<UILabel>();
            RoleInfo = new UILabel[(int)UIRoleIndex.Count];
            // Role info labels use the same fixed-path pattern under the RoleInfo panel, for rows
            // 0 to 2.
            RoleInfo[(int)UIRoleIndex.Gender] = AllUIComponent[(int)UIIndex.RoleInfo].transform.GetChild(0).GetChild(0).GetChild(0).GetChild(1).GetComponent<UILabel>();
            RoleInfo[(int)UIRoleIndex.Carrer] = AllUIComponent[(int)UIIndex.RoleInfo].transform.GetChild(0).GetChild(0).GetChild(1).GetChild(1).GetComponent<UILabel>();
            RoleInfo[(int)UIRoleIndex.Weapon] = AllUIComponent[(int)UIIndex.RoleInfo].transform.GetChild(0).GetChild(0).GetChild(2).GetChild(1).GetComponent<UILabel>();

            DeleteNotifyWindow.SetActive(false);
            DeleteCheckedWindow.SetActive(false);

            OnStart();
            // Removes player info mediators left on the scene's GameSystem object, then registers
            // this controller with AvatarHelper.
            DestroyMediator();
            AvatarHelper.Instance.UICreate = this;
        }
        
        /// <summary>
        /// Runs two timers. The delete countdown shows whole seconds left, truncated, so 59.7 s
        /// shows 59. At the deadline it moves to CheckNoRedoAgain.
        /// </summary>
        void Update()
        {
            if (DeleteState == DeleteStateIndex.CountDown)
            {
                if (DeleteTime > DateTime.Now)
                {
                    var result = (DeleteTime - DateTime.Now);
                    DeleteNotifyWindowInfo.text = String.Format(Localization.Get(DeleteLocalize[(int)DeleteStateIndex.CountDown]), ((int)result.TotalSeconds).ToString());
                }
                else
                {
                    DeleteState = DeleteStateIndex.CheckNoRedoAgain;
                    DeleteCheckedWindowInfo.text = String.Format(Localization.Get(DeleteLocalize[(int)DeleteStateIndex.CheckNoRedoAgain]), Container.GetName());
                    DeleteCheckedWindow.SetActive(true);
                    DeleteNotifyWindow.SetActive(false);
                }
            }

            // check delay.
            if (_delayTime > 0.0f)
            {
                // The first expiry with _begin false and sound on plays a random login voice and
                // waits 4 s. The next expiry, or the first one when sound is off, fades out with
                // the tutorial callback or OnRequestLogin.
                _delayTime -= Time.deltaTime;
                if (_delayTime <= 0.0f)
                {
                    if (!_begin && PlayerPrefs.GetInt(_isseOpen, 1) == 1)
                    {
                        AudioPrefabController.Instance.PlayAudio(_loginVoiceStrings[UnityEngine.Random.Range(0, 3)], AudioPrefabController.AudioType.Sound);
                        _begin = true;
                        _delayTime = 4f;
                    }
                    else
                    {
                        if (_tutorialCheckFlag)
                        {
                            OnFadeOut(_tutorialCallBack);
                        }
                        else
                        { 
                            OnFadeOut(AvatarHelper.Instance.OnRequestLogin);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows or hides the button that returns from creation to the role list.
        /// </summary>
        private void SetBackBtn(bool visable)
        {
            ReturnPrevBtn.SetActive(visable);
        }

        /// <summary>
        /// Points the hair description at the key made from the current hair number.
        /// </summary>
        private void ApplyHairName()
        {
            if (TextDesc[(int)TextIndex.HairDesc] != null)
            {
                var hairInt = Container.GetHair();
                TextDesc[(int)TextIndex.HairDesc].Key = hairInt.ToString();
            }
        }

        /// <summary>
        /// Updates the face description, then plays a voice event built from gender, PartIndex[1],
        /// career and weapon index. The event name is kept in _lastVoice.
        /// </summary>
        private void ApplyFaceName()
        {
            if (TextDesc[(int)TextIndex.FaceDesc] != null)
            {
                var faceInt = Container.GetFace();
                TextDesc[(int)TextIndex.FaceDesc].Key = faceInt.ToString();
                _lastVoice = VoiceController.GetVoiceEventName(VoiceController.Voice.MissionStart,
                                                               (PlayerGender)Container.GetGender(),
                                                               Container.PartIndex[1],
                                                               (int)Container.GetCareer(),
                                                               Container.GetWeaponIndex(),
                                                               0);
                VoiceController.StaticPlay(_lastVoice);
            }
        }

        /// <summary>
        /// Maps the career to its weapon description slot. weaponIndex stays 0 for any other
        /// career, and since FaceDesc is also 0 the != 0 test skips the update. It then switches on
        /// the current weapon's highlight.
        /// </summary>
        private void ApplyWeaponName()
        {
            var weaponInt = Container.GetWeapon();
            int weaponIndex = 0;
            _currentWeaponIndex = Container.GetWeaponIndex();
            switch (Container.GetCareer())
            {
                case PlayerClass.Warrior:
                    weaponIndex = (int)TextIndex.WarriorWeaponDesc;
                    break;
                case PlayerClass.Mage:
                    weaponIndex = (int)TextIndex.MageWeaponDesc;
                    break;
            }

            if (weaponIndex != 0 && TextDesc[weaponIndex] != null)
            {
                TextDesc[weaponIndex].Key = weaponInt.ToString() + "-2";
            }

            if (Container.GetWeaponIndex() < WeaponTaggle.Length)
                WeaponTaggle[Container.GetWeaponIndex()].SetActive(true);
        }

        /// <summary>
        /// Destroys every BasePlayerInfoMediator on the GameSystem object, if that object exists.
        /// </summary>
        private void DestroyMediator()
        {
            GameObject mediator = GameObject.Find("GameSystem");
            if (mediator != null)
            {
                var allMediator = mediator.GetComponents<BasePlayerInfoMediator>();
                for (int i = 0; i < allMediator.Length; i++)
                {
                    Destroy(allMediator[i]);
                }
            }
        }

        /// <summary>
        /// Always rebuilds the model as male. After the first run it also plays open career lists
        /// back, returns the panel to OpenTarget and clears the typed name.
        /// </summary>
        private void OnInitCreate()
        {            
            StartCoroutine(Container.OnChangeGender((int)PlayerGender.Male));
            if (IsStartCreate)
            {
                if (IsCareerBtnOpen[1])
                {
                    IsCareerBtnOpen[1] = false;
                    MageBtn.Play(false);
                    CareerTitle.Play(false);
                }
                if (IsCareerBtnOpen[0])
                {
                    IsCareerBtnOpen[0] = false;
                    WarriorBtn.Play(false);
                    CareerTitle.Play(false);
                }

                CareerPanel.target = OpenTarget;
                CareerPanel.enabled = true;

                InputName.value = string.Empty;
                LabelName.text = string.Empty;
            }
            IsStartCreate = true;
        }

        /// <summary>
        /// Ignores keys with no registered toggle, such as empty slots or an out-of-range
        /// CurrentAvatar.
        /// </summary>
        private void SetCharacterSlotToggle(string index, bool isActive)
        {
            if (characterSlotToggles.ContainsKey(index))
            {
                characterSlotToggles[index].SetActive(isActive);
            }
        }

        /// <summary>
        /// Sends the buy-slot request only when the result is true.
        /// </summary>
        private void ReturnResult(bool result)
        {
            if (result)
            {
                _onRequestBuyRoleSlot();
            }
        }

        /// <summary>
        /// Selects a slot. It returns early while Container is disabled or a load is running. An
        /// index past the data sends a diamond request instead, for the add-slot button. The old
        /// slot's toggle is switched off and the new one on.
        /// </summary>
        private void OnSelectSlot(int index)
        {
            if(!Container.enabled)
            {
                return;
            }

            if(_isLoadingAvatar)
            {
                return;
            }

            _isLoadingAvatar = true;

            if (Container.AvatarDatas.Length <= index)
            {
                RequestLoginGetDiamond result = new RequestLoginGetDiamond((byte)OpCode.LoginGetDiamond);
                if (NetworkManager.Instance.Services != null)
                    NetworkManager.Instance.Services.Peer.SendPeerOperationRequest((byte)OpCode.LoginGetDiamond, result.Parameters, true, 0, true);
                _isChatacterEmpty = true;
                _isLoadingAvatar = false;
                return;
            }

            SetCharacterSlotToggle(Container.CurrentAvatar.ToString(), false);
            Container.CurrentAvatar = index;
            SetCharacterSlotToggle(Container.CurrentAvatar.ToString(), true);

            // An empty slot starts creation by playing the outgoing tweens with IsTweenForward
            // set. A filled slot loads its character in a coroutine, whose callback clears
            // _isLoadingAvatar.
            if (Container.AvatarDatas[Container.CurrentAvatar] == null ||
               String.IsNullOrEmpty(Container.AvatarDatas[Container.CurrentAvatar].Name))
            {
                SetMoveButton(false);
                IsTweenForward = true;

                OnMoveProgressBackground(UIMoveTweenIndex.Background);

                PlayTweenerSwitcher((int)MoveButtonIndex.CreatePrev, false);
                PlayTweenerSwitcher((int)MoveButtonIndex.CreateNext, false);
                _isLoadingAvatar = false;
            }
            else
            {
                _isChatacterEmpty = false;
                Action action = () =>
                    {
                        _isLoadingAvatar = false;
                    };
                StartCoroutine(Container.OnApplyCharacter(index, action));
            }

            // Fills the role info labels from Container right after the load is started. A weapon
            // value of 0 leaves the weapon label empty.
            AllUIComponent[(int)UIIndex.RoleInfo].SetActive(false);
            if (Container.GetGender() == (int)PlayerGender.Male)
            {
                RoleInfo[(int)UIRoleIndex.Gender].text = Localization.Get("525");
            }
            else
            {
                RoleInfo[(int)UIRoleIndex.Gender].text = Localization.Get("526");
            }
            if (Container.GetCareer() == PlayerClass.Warrior)
            {
                RoleInfo[(int)UIRoleIndex.Carrer].text = Localization.Get("111");
            }
            else
            {
                RoleInfo[(int)UIRoleIndex.Carrer].text = Localization.Get("113");
            }
            AllUIComponent[(int)UIIndex.DeleteWindow].SetActive(true);
            if (Container.GetWeapon() != 0)
            {
                RoleInfo[(int)UIRoleIndex.Weapon].text = Localization.Get(Container.GetWeapon().ToString());
            }
            else
            {
                RoleInfo[(int)UIRoleIndex.Weapon].text = string.Empty;
            }
        }

        /// <summary>
        /// Requires a TweenAlpha on the panel. It restarts the fade from its beginning so the panel
        /// fades in again on each visit.
        /// </summary>
        private void ReplayTween(int index)
        {   
            AllUIComponent[(int)index].GetComponent<TweenAlpha>().ResetToBeginning();
            AllUIComponent[(int)index].GetComponent<TweenAlpha>().Play(true);
        }

        private void CreateInitRole()
        {
            OnInitCreate();
        }

        /// <summary>
        /// Resets the weapon, hides the career button highlights, moves the panel to OpenTarget,
        /// and plays any open weapon list and the title to close them.
        /// </summary>
        private void ApplyCareer()
        {
            Container.ResetWeapon();
            WarriorBtnTog.SetActive(false);
            MageBtnTog.SetActive(false);
            ConfirmBtnTog.SetActive(false);
            CareerPanel.target = OpenTarget;
            CareerPanel.enabled = true;
            if (IsCareerBtnOpen[1])
            {
                IsCareerBtnOpen[1] = false;
                MageBtn.Play(true);
                CareerTitle.Play(true);
            }
            if (IsCareerBtnOpen[0])
            {
                IsCareerBtnOpen[0] = false;
                WarriorBtn.Play(true);
                CareerTitle.Play(true);
            }
        }

        /// <summary>
        /// Back from Gender to the role list. It runs only when a filled slot exists. It discards
        /// the avatar being built, clears the current slot's data, and reselects the first filled
        /// slot.
        /// </summary>
        private void OnPrevRole()
        {
            if (_initIndex != -1)
            {
                if (Container.FinishGameObject != null)
                {
                    AvatarManager.Instance.CleanInstance(ref Container.FinishGameObject);
                }

                Container.AvatarDatas[Container.CurrentAvatar].Clearn();

                OnSelectSlot(_initIndex);
                AllUIComponent[(int)UIIndex.Gender].SetActive(false);
                AllUIComponent[(int)UIIndex.BottomButton].SetActive(false);
                AllUIComponent[(int)UIIndex.Progress01].SetActive(false);
                AllUIComponent[(int)UIIndex.ProgressBackground].SetActive(false);
                AllUIComponent[(int)UIIndex.Arrow].SetActive(true);
                AllUIComponent[(int)UIIndex.Role].SetActive(true);
                AllUIComponent[(int)UIIndex.DeleteWindow].SetActive(true);
                CurrentState = (int)UIIndex.Role;
                ReplayTween((int)UIIndex.Role);
                PlayTweenerSwitcher((int)MoveButtonIndex.CreateNext, true);
                PlayTweenerSwitcher((int)MoveButtonIndex.CreatePrev, true);
                OnNextProgressBackground(UIMoveTweenIndex.Progress_BK);
            }
        }

        /// <summary>
        /// Back from Career to Gender. ClickMaleBtn resets the model to male, but it returns early
        /// if the 0.5 s click lockout is still running.
        /// </summary>
        private void OnPrevGender()
        {
            if (_initIndex == -1)
            {
                SetBackBtn(false);
            }
            else
            {
                SetBackBtn(true);
            }

            AllUIComponent[(int)UIIndex.Career].SetActive(false);
            AllUIComponent[(int)UIIndex.Progress02].SetActive(false);
            ApplyGenderBtn();
            CurrentState = (int)UIIndex.Gender;
            ConfirmBtnTog.SetActive(true);
            AllUIComponent[(int)UIIndex.Gender].SetActive(true);
            ReplayTween((int)UIIndex.Gender);
            ClickMaleBtn();
            PlayTweenerSwitcher((int)UIMoveTweenIndex.Generder, true);
            OnNextProgressBackground(UIMoveTweenIndex.Progress_BK);
        }

        /// <summary>
        /// Back from Face to Career, restoring TargetFactor 1 and the weapon layer set when Face
        /// was entered.
        /// </summary>
        private void OnPrevCareer()
        {
            Container.TargetFactor = 1f;
            Container.OnCurrentWeaponLayer();
            AllUIComponent[(int)UIIndex.Face].SetActive(false);
            AllUIComponent[(int)UIIndex.Progress03].SetActive(false);
            CurrentState = (int)UIIndex.Career;
            ApplyCareer();
            SetAllWeaponInvisible();
            AllUIComponent[(int)UIIndex.Career].SetActive(true);
            ReplayTween((int)UIIndex.Career);
            PlayTweenerSwitcher((int)UIMoveTweenIndex.Career, true);
            OnNextProgressBackground(UIMoveTweenIndex.Progress_02);
        }

        /// <summary>
        /// Back from Hair to Face. The face description and skin checkboxes are left as they were.
        /// </summary>
        private void OnPrevFace()
        {
            AllUIComponent[(int)UIIndex.Hair].SetActive(false);
            AllUIComponent[(int)UIIndex.Progress04].SetActive(false);
            CurrentState = (int)UIIndex.Face;
            AllUIComponent[(int)UIIndex.Face].SetActive(true);
            ReplayTween((int)UIIndex.Face);
            PlayTweenerSwitcher((int)UIMoveTweenIndex.Face, true);
            OnNextProgressBackground(UIMoveTweenIndex.Progress_03);
        }

        /// <summary>
        /// Back from Name to Hair, restoring TargetFactor 0 and the bottom bar and arrow that Name
        /// hid.
        /// </summary>
        private void OnPrevHair()
        {
            Container.TargetFactor = 0f;
            AllUIComponent[(int)UIIndex.Name].SetActive(false);
            AllUIComponent[(int)UIIndex.Progress05].SetActive(false);
            AllUIComponent[(int)UIIndex.BottomButton].SetActive(true);
            AllUIComponent[(int)UIIndex.Arrow].SetActive(true);
            CurrentState = (int)UIIndex.Hair;
            AllUIComponent[(int)UIIndex.Hair].SetActive(true);
            ReplayTween((int)UIIndex.Hair);
            PlayTweenerSwitcher((int)UIMoveTweenIndex.Hair, true);
            OnNextProgressBackground(UIMoveTweenIndex.Progress_04);
        }

        /// <summary>
        /// Back from Confirm to Name. It re-enables the bottom button disabled during the name
        /// check and refreshes the label and avatar name from the input.
        /// </summary>
        private void OnPrevName()
        {
            AllUIComponent[(int)UIIndex.Confirm].SetActive(false);
            AllUIComponent[(int)UIIndex.ConfirmBtn].SetActive(false);
            AllUIComponent[(int)UIIndex.Arrow].SetActive(false);
            AllUIComponent[(int)UIIndex.BottomButton].SetActive(true);
            AllUIComponent[(int)UIIndex.BottomButton].transform.GetChild(0).GetComponent<UIButton>().isEnabled = true;
            AllUIComponent[(int)UIIndex.BottomButton].transform.GetChild(0).GetChild(4).gameObject.SetActive(true);
            CurrentState = (int)UIIndex.Name;
            ChangeInputName();
            AllUIComponent[(int)UIIndex.Name].SetActive(true);
            ReplayTween((int)UIIndex.Name);
            PlayTweenerSwitcher((int)UIMoveTweenIndex.Name, true);
            OnNextProgressBackground(UIMoveTweenIndex.Progress_05);
        }
        
        /// <summary>
        /// Marks the flow as a new role. The tutorial choice then decides how the create request
        /// and login proceed; its empty callback means the later steps supply the real one.
        /// </summary>
        private void OnCreateFinish()
        {
            ReleaseVoice();
            _isCreateRole = true;
            _onTutorialCheck(delegate {});
        }

        /// <summary>
        /// Market-version path. It clears the tutorial page callback and marks the tutorial
        /// finished (state 2). A new role is sent to the server and awaited. An existing role
        /// starts the voice-then-fade sequence.
        /// </summary>
        private void OnTutorialTrialLogin()
        {
            TutorialCheckPage.BtnResult = delegate (bool a) { };

            AvatarHelper.Instance.OnTutorial = 2;
            Container.AvatarDatas[Container.CurrentAvatar].TutorialState = 2;
            AvatarHelper.Instance.TutorialStep = Const.TUTORIALFINISHSTATE;
            if (_isCreateRole)
            {
                AvatarHelper.Instance.IsCreateRoleSuccess = null;
                _onRequestTutorialLogin();
                StartCoroutine(_waitCreateRoleResponse(false));
            }
            else
            {
                SetMoveButton(false);
                _begin = false;
                _delayTime = 1f;
            }
        }

        /// <summary>
        /// Result of the tutorial choice. true sets tutorial state 0 and OnTutorial 1, false marks
        /// it finished. A new role sends the create request and waits. An existing role loads the
        /// prologue when the tutorial was chosen, or otherwise starts the voice-then-fade sequence.
        /// </summary>
        private void OnTutorialLogin(bool loginFlag)
        {
            TutorialCheckPage.BtnResult = delegate (bool a) { };

            if(loginFlag)
            {
                AvatarHelper.Instance.OnTutorial = 1;             
                Container.AvatarDatas[Container.CurrentAvatar].TutorialState = 0;
                AvatarHelper.Instance.TutorialStep = 0;

            }
            else
            {
                AvatarHelper.Instance.OnTutorial = 2;
                Container.AvatarDatas[Container.CurrentAvatar].TutorialState = 2;
                AvatarHelper.Instance.TutorialStep = Const.TUTORIALFINISHSTATE;
            }

            if (_isCreateRole)
            {
                AvatarHelper.Instance.IsCreateRoleSuccess = null;
                _onRequestTutorialLogin();             
                StartCoroutine(_waitCreateRoleResponse(loginFlag));
            }
            else if(loginFlag)
            {
                StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(this.gameObject, _PrologueCallback, "ResourcesAB/Tutorial/Prologue", "UI Root", true));
            }
            else
            {
                SetMoveButton(false);
                _begin = false;
                _delayTime = 1f;
            }           
        }

        /// <summary>
        /// Polls every 0.5 s until the server sets IsCreateRoleSuccess. On false the coroutine ends
        /// without further action. On true it loads the prologue or starts the fade toward
        /// OnRequestLogin.
        /// </summary>
        private IEnumerator _waitCreateRoleResponse(bool loginFlag)
        {
            while (AvatarHelper.Instance.IsCreateRoleSuccess == null)
            {
                yield return new WaitForSeconds(0.5f);
            }

            if(AvatarHelper.Instance.IsCreateRoleSuccess == true)
            {
                if(loginFlag)
                {
                    StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(this.gameObject, _PrologueCallback, "ResourcesAB/Tutorial/Prologue", "UI Root", true));
                }
                else
                {
                    SetMoveButton(false);
                    _tutorialCallBack = AvatarHelper.Instance.OnRequestLogin;
                    _begin = false;
                    _delayTime = 1f;
                }
            }
        }

        /// <summary>
        /// When the loaded prologue has a PrologueController, login waits for its OnFinished. A
        /// missing object or component logs in at once.
        /// </summary>
        private void _PrologueCallback(GameObject downloadedGameObject, List<object> paraObj)
        {
            if (downloadedGameObject != null)
            {
                var prologueCTRL = downloadedGameObject.GetComponent<PrologueController>();
                if (prologueCTRL != null)
                {
                    prologueCTRL.OnFinished = _doTutorialLogin;
                }
                else
                {
                    _doTutorialLogin();
                }
            }
            else
            {
                _doTutorialLogin();
            }
        }

        /// <summary>
        /// A new role logs in through AvatarHelper's fade. An existing role sets _begin so Update
        /// skips the voice and fades after 0.5 s with _tutorialCallBack.
        /// </summary>
        private void _doTutorialLogin()
        {
            AvatarHelper.Instance.TutorialStep = Container.AvatarDatas[Container.CurrentAvatar].TutorialState;

            SetMoveButton(false);
            if (_isCreateRole)
            {
                AvatarHelper.Instance.OnFadeRequestLogin();
            }
            else
            {
                _begin = true;
                _delayTime = 0.5f;
            }
        }

        /// <summary>
        /// Unlocks input so the tutorial page can be used and stores the callback for Update. The
        /// market version skips the page. The trial version always shows it. Otherwise an account
        /// that needs the tutorial and has not done it goes straight to OnTutorialLogin(true).
        /// </summary>
        private void _onTutorialCheck(Action callback)
        {
            SetMoveButton(true);

            _tutorialCheckFlag = true;
            _tutorialCallBack = callback;

            if (Boolean.Parse(ConfigManager.IsMarketVersion))
            {
                _marketVersionGMFlagCheck();
                OnTutorialTrialLogin();
            }
            else if (Boolean.Parse(ConfigManager.IsTrialVersion))     // only trial version. 
            {
                TutorialCheckPage.TurnOn();
                TutorialCheckPage.BtnResult = OnTutorialLogin;
            }
            else
            {
                // The cast requires AccountMiscData to hold a boxed int under this key; another
                // type throws InvalidCastException.
                bool isDoneTutorial = ((int)AvatarHelper.Instance.AccountMiscData["IsDoneTutorial"] == 1);
                bool needTutorialBool = true;
                // TryParse sets the out value to false on failure, so unparsable config text
                // disables the tutorial despite the true initializer.
                Boolean.TryParse(ConfigManager.NeedTutorial, out needTutorialBool);

                bool simpleLogin = needTutorialBool && !isDoneTutorial;
                if (simpleLogin)
                {
                    OnTutorialLogin(true);
                }
                else
                {
                    TutorialCheckPage.TurnOn();
                    TutorialCheckPage.BtnResult = OnTutorialLogin;
                }
            }
        }
        
        /// <summary>
        /// The flag is true only when the current slot index is 1.
        /// </summary>
        private void _marketVersionGMFlagCheck()
        {
            AvatarHelper.Instance.MarketVersionGMFlag = (Container.CurrentAvatar == 1);
        }

        /// <summary>
        /// Sends the serialized avatar as a create request with NewRoleSlotStr "0". Order is set to
        /// the slot index first.
        /// </summary>
        private void _onRequestTutorialLogin()
        {
            RequestLoginCreateRole result = new RequestLoginCreateRole((byte)OpCode.LoginCreateRole);
            result.CreateRoleStr = Container.GetAvatarJson();
            result.NewRoleSlotStr = "0";
            AvatarHelper.Instance.Order = Container.GetIndex();
            if (NetworkManager.Instance.Services != null)
                NetworkManager.Instance.Services.Peer.SendPeerOperationRequest((byte)OpCode.LoginCreateRole, result.Parameters, true, 0, true);
        }

        /// <summary>
        /// Sends a create request with NewRoleSlotStr "1" and no avatar string.
        /// </summary>
        private void _onRequestBuyRoleSlot()
        {
            RequestLoginCreateRole result = new RequestLoginCreateRole((byte)OpCode.LoginCreateRole);
            result.NewRoleSlotStr = "1";
            if (NetworkManager.Instance.Services != null)
                NetworkManager.Instance.Services.Peer.SendPeerOperationRequest((byte)OpCode.LoginCreateRole, result.Parameters, true, 0, true);
        }

        private void OnCheckFadeOutTweenAndDestroy()
        {
            var fadeOutTween = FadeOut.GetComponent<UITweener>();
            if (fadeOutTween != null)
            {
                Destroy(fadeOutTween);
            }
        }

        /// <summary>
        /// Removes the fade tween component, then runs the stored callback once and replaces it
        /// with an empty one, so OnCloseFadeOut and a later tween end cannot both run it.
        /// </summary>
        private void OnFadeOutFinished()
        {
            OnCheckFadeOutTweenAndDestroy();
            if (fadeOutCallBack != null)
            {
                fadeOutCallBack();
                fadeOutCallBack = delegate { };
            }
        }

        /// <summary>
        /// Direction is carried by the tween group, not by Play's argument: group 1 holds the
        /// incoming tweens and group 2 the outgoing ones, and Play(true) runs whichever group is
        /// set.
        /// </summary>
        private void PlayTweenerSwitcher(int index, bool forward)
        {
            if (forward)
                PlayTweenerList[index].tweenGroup = 1;
            else
                PlayTweenerList[index].tweenGroup = 2;
            PlayTweenerList[index].Play(true);
        }

        /// <summary>
        /// Disabling also turns on the full blocking panel and enabling turns it off, so the two
        /// calls must be paired.
        /// </summary>
        private void SetMoveButton(bool isEnable)
        {
            for (int i = 0; i < MoveButton.Length; i++)
            {
                MoveButton[i].isEnabled = isEnable;
            }

            if (!isEnable)
            {
                global::OBDATEC.BlockingPanel.Instance.TurnOn(BlockingPanel.BlockingType.ALLType, 50);
            }
            else
            {
                global::OBDATEC.BlockingPanel.Instance.TurnOff(BlockingPanel.BlockingType.ALLType);
            }
        }

        /// <summary>
        /// Steps to the next weapon when the current one lies outside [MinWeapon, MaxWeapon], as
        /// after a career change.
        /// </summary>
        private void CheckAndResetValidWeapon()
        {
            if (Container.GetWeapon() < AvatarHelper.MinWeapon ||
               Container.GetWeapon() > AvatarHelper.MaxWeapon)
            {
                Container.OnNextWeapon();
                ApplyWeaponName();
            }
        }

        /// <summary>
        /// Plays the outgoing tweeners from Background through index inclusive. For example,
        /// Progress_BK (10) plays entries 8, 9 and 10, and the default plays only Background.
        /// </summary>
        private void OnMoveProgressBackground(UIMoveTweenIndex index = UIMoveTweenIndex.Background)
        {
            for (int i = (int)UIMoveTweenIndex.Background; i <= (int)index; i++)
            {
                PlayTweenerSwitcher(i, false);
            }
        }

        /// <summary>
        /// Incoming counterpart of OnMoveProgressBackground over the same index range.
        /// </summary>
        private void OnNextProgressBackground(UIMoveTweenIndex index = UIMoveTweenIndex.Background)
        {
            for (int i = (int)UIMoveTweenIndex.Background; i <= (int)index; i++)
            {
                PlayTweenerSwitcher(i, true);
            }
        }

        /// <summary>
        /// Sets the CareerChangeCD lockout before the same-weapon test, so clicking the current
        /// weapon still starts the lockout. It then hides the old highlight, sets the career if
        /// needed, and runs the selection. ApplyWeaponName shows the new highlight and updates
        /// _currentWeaponIndex.
        /// </summary>
        private void ClickChangeWeapon(PlayerClass type, int weaponIndex, Action change)
        {
            if (isSlotDelayTooShort())
            {
                return;
            }
            slotDelay = DateTime.Now.AddSeconds(CareerChangeCD);

            if (_currentWeaponIndex == weaponIndex)
            {
                return;
            }

            if (Container.GetWeaponIndex() < WeaponTaggle.Length)
                WeaponTaggle[Container.GetWeaponIndex()].SetActive(false);

            if (Container.GetCareer() != type)
                Container.SetCareer(type);

            change();
            ApplyWeaponName();
        }

        /// <summary>
        /// Hides every weapon highlight. ApplyWeaponName switches on only the current one
        /// afterwards.
        /// </summary>
        private void SetAllWeaponInvisible()
        {
            for (int i = 0; i < WeaponTaggle.Length; i++)
            {
                WeaponTaggle[i].SetActive(false);
            }
        }

        /// <summary>
        /// True while the click lockout set by the last accepted click is still running.
        /// </summary>
        private bool isSlotDelayTooShort()
        {
            if (slotDelay > DateTime.Now)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds the preloader component on first use, then starts loading voices for the current
        /// gender.
        /// </summary>
        private void PreloadVoice()
        {
            CharCreateVoicePreloader preloader = GetComponent<CharCreateVoicePreloader>();
            if (!preloader)
            {
                preloader = gameObject.AddComponent<CharCreateVoicePreloader>();
            }

            preloader.StartPreloading((PlayerGender)Container.GetGender());
        }

        /// <summary>
        /// Releases preloaded voices only if the preloader was ever added, before the start or
        /// create flow continues.
        /// </summary>
        private void ReleaseVoice()
        {
            CharCreateVoicePreloader preloader = GetComponent<CharCreateVoicePreloader>();
            if (preloader)
            {
                preloader.ReleaseResources();
            }
        }
    }
}
