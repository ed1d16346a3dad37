/*
 * Runs the login bonus sequence around LoginBounsPanel. Instance falls back to a dummy object
 * until Init has loaded the real prefab, and the loaded copy's Init then sets up the panel and
 * plays the opening tween. The sequence advances through tween callbacks and a single
 * CurrentClickAction that ClickEvent invokes: first dialogue, stamp, reward display, an optional
 * page-erase animation, second dialogue, and finally the closing tween, which destroys the prefab
 * and sets IsOver.
 */
using System.Collections.Generic;
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;
using Zenlebex.Framework;

namespace OBDATEC
{
    public class LoginBounsRoot : MonoBehaviour
    {
        public LoginBounsPanel BounsPanel;
        public PlayTweenController OpenTweenController;
        public UIPlayTween DialogueTweenController;
        public GameObject DialogueObj;
        public UILabel TextLabel;
        public UILabel RoundText;
        public GameObject RoundObject;

        public float FirstDialogueWaitTime = 1.0f;

        public float PlaySpeed = 2.0f;
        
        public float WaitRefreshTime = 1.5f;
        
        public float TweenEndTime = 1.0f;

        public float WaitToStampTime = 0.5f;

        [SerializeField] private NameFaceGroup[] _nameFaceGroups;

        private Dictionary<string, GameObject> _nameFaceDic = new Dictionary<string, GameObject>();

        private NameFaceGroup _currentShowGroup;

        private LoginPlay.LoginPlayType _currentLoginPlayType;
        private LoginPlay _currentPlayData;
        private string _lastPlayAudio;

        public static string LoginPrefDayID = "LoginDayCount";
        public static string LoginPrefPlayTypeID = "LoginPlayType";
        /// <summary>
        /// Static, so it is shared by every instance; false from Init until TweenFinishEvent.
        /// </summary>
        [HideInInspector]
        public static bool IsOver = false;
        /// <summary>
        /// Handler the next click runs; each step of the sequence replaces it, and while it is null
        /// clicks are ignored.
        /// </summary>
        [HideInInspector]
        public System.Action CurrentClickAction;

        private static LoginBounsRoot _instance;
        public static LoginBounsRoot Instance
        {
            
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }
                else
                {
                    // The dummy is created once and reused; it lets callers reach Init before the
                    // real instance exists, and it is destroyed when the prefab loads.
                    if (_dummyInstance == null)
                    {
                        GameObject obj = new GameObject("LoginBounsRoot_dummyInstance");
                        _dummyInstance = obj.AddComponent<LoginBounsRoot>();
                    }
                    _dummyInstance.gameObject.SetActive(true);
                    return _dummyInstance;
                }
            }
        }
        private static LoginBounsRoot _dummyInstance;

        public void Init()
        {
            // On the first call the prefab loads asynchronously, and InitEventListCallback calls
            // Init on the loaded component, which takes the else branch because _instance is set
            // by then.
            if (_instance == null)
            {
                StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(this.gameObject, InitEventListCallback, resPath, "UI Root", true));
            }
            else
            {
                // The panel's wait time is copied in before its Init runs.
                BounsPanel.WaitRefreshTime = WaitRefreshTime;
                BounsPanel.Init();

                IsOver = false;
                DialogueObj.gameObject.SetActive(false);

                // Setup fristGroup and secondGroup.
                _currentLoginPlayType = BasePlayerInfoMediator<MainUIMediator>.Instance.CurrentLoginPlayType;
                if (LoginPlay.Data.ContainsKey((int)_currentLoginPlayType))
                {
                    _currentPlayData = LoginPlay.Data[(int)_currentLoginPlayType];
                }
                else
                {
                    Debug.LogError("[LoginBounsRoot.Init]LoginPlay didn't ContainsKey " + _currentLoginPlayType);
                }
                
                // Open tween animation.
                if (OpenTweenController != null)
                {
                    // After the opening tween finishes, the first dialogue waits
                    // FirstDialogueWaitTime seconds.
                    OpenTweenController.SetOnFinishedEvent(delegate()
                    { 
                        StartCoroutine(FpsChecker.WaitTimeThenExecute(this, FirstDialogueWaitTime, delegate()
                            {
                                DialogueFirstPlay();
                                return;
                            } ));
                        return; 
                    });
                    OpenTweenController.PlayTweeners(true);
                }
                Zenlebex.Framework.Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.LoginbonusPlay);

                // Speed set.
                BounsPanel.SetPlaySpeed(PlaySpeed);
                SetRoundLabel();
            }
        }

        public void SetRoundLabel()
        {
            // With a round above 0 the round number fills the localized format; otherwise the
            // round display is hidden.
            if (BasePlayerInfoMediator<MainUIMediator>.Instance.LoginRewardRound > 0)
            {
                string showMessage = string.Format(Localization.Get("945"), BasePlayerInfoMediator<MainUIMediator>.Instance.LoginRewardRound);
                UIUtility.SetLabelText(RoundText, showMessage, this);
            }
            else
            {
                UIUtility.ObjectSetActive(RoundObject, false, this);
            }
        }

        public void ClickEvent()
        {
            if (CurrentClickAction != null)
            {
                Debug.LogWarning("[LoginBounsRoot.ClickEvent] For error check won't cause any error. Don't warning. " + CurrentClickAction.Method.Name);
                // The handler is not cleared here; each step replaces or clears it itself.
                CurrentClickAction();
            }
        }

        public void ManualTweenFinishEvent()
        {
            TweenFinishEvent();
        }
        
        void Start()
        {
            // Only the loaded instance builds the face lookup, and the group named "0" becomes the
            // initially shown group.
            if (this == _instance)
            {
                for (int i = 0; i < _nameFaceGroups.Length; i++)
                {
                    _nameFaceDic[_nameFaceGroups[i].Name] = _nameFaceGroups[i].Object;
                    if (_nameFaceGroups[i].Name == "0") 
                    {
                        _currentShowGroup = _nameFaceGroups[i];
                    }
                }
            }
        }

        private void TweenFinishEvent()
        {
            if (!string.IsNullOrEmpty(_lastPlayAudio))
            {
                // Any voice line still playing is stopped before the prefab is destroyed.
                AudioPrefabController.Instance.StopAudio(_lastPlayAudio);
            }

            Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(this.gameObject, false);
            IsOver = true;
            Zenlebex.Framework.Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.LoginbonusPlay);
        }

        private void StampEvent()
        {
            BounsPanel.StampPlay();

            // The reward display starts WaitToStampTime seconds after the stamp animation.
            StartCoroutine(FpsChecker.WaitTimeThenExecute(this, WaitToStampTime, delegate()
            {
                ShowGetItem();
                return;
            } ));
        }

        private void ShowGetItem()
        {
            // IDs up to 1000 are cast straight to a RewardType value, and larger IDs are shown as
            // a plain item; either way EraseAnimation is passed as the display's callback.
            if (BounsPanel.GetItemID <= 1000)
            {
                AnimationSpecialGet.ShowAnimation((AnimationSpecialGet.RewardType)BounsPanel.GetItemID, BounsPanel.GetItemID, BounsPanel.GetItemCount, EraseAnimation);
            }
            else
            {
                AnimationSpecialGet.ShowAnimation(AnimationSpecialGet.RewardType.Item, BounsPanel.GetItemID, BounsPanel.GetItemCount, EraseAnimation);
            }
            
            // Clicks start interrupting the reward display only 0.1 seconds later.
            StartCoroutine(FpsChecker.WaitTimeThenExecute(this, 0.1f, delegate()
            {
                CurrentClickAction = AnimationSpecialGet.InterruptAnimation;
                return;
            } ));
        }

        private void DialogueFirstPlay()
        {
            DialogueObj.SetActive(true);
            if (DialogueTweenController != null)
            {
                // onFinished is cleared first because the same tween serves both dialogues and the
                // reverse, each with its own finish handler.
                DialogueTweenController.onFinished.Clear();
                SetCurrentPlayData(_currentPlayData.FirstGroup);
                DialogueTweenController.onFinished.Add(new EventDelegate(ShowWordEvent));
                DialogueTweenController.Play(true);
            }
            else
            {
                ShowWordEvent();
            }
        }

        private void DialogueFirstRevrse()
        {
            // Clearing the click action stops further clicks from acting while the dialogue tween
            // reverses.
            CurrentClickAction = null;
            if (DialogueTweenController != null)
            {
                DialogueTweenController.onFinished.Clear();
                DialogueTweenController.onFinished.Add(new EventDelegate(ReverseClickSet));
                DialogueTweenController.Play(false);
            }
            else
            {
                ReverseClickSet();
            }
        }

        private void EraseAnimation()
        {
            // Without a page change the second dialogue starts at once; otherwise it waits for the
            // panel's erase and chalk clips through AnimationEndEvent.
            if (!BounsPanel.IsWaitRefreshPage)
            {
                DialogueSecondPlay();
            }
            else
            {
                PlayAnimation();
            }
        }

        private void PlayAnimation()
        {
            BounsPanel.PlayAnimation();
            // The panel calls this once its chalk clip finishes.
            BounsPanel.AnimationEndEvent = DialogueSecondPlay;
        }

        private void DialogueSecondPlay()
        {
            DialogueObj.SetActive(true);
            if (DialogueTweenController != null)
            {
                DialogueTweenController.onFinished.Clear();
                DialogueTweenController.onFinished.Add(new EventDelegate(SetClickEventEnd));
                SetCurrentPlayData(_currentPlayData.SecondGroup);
                DialogueTweenController.Play(true);
            }
            else
            {
                SetClickEventEnd();
            }
        }

        private void ReverseClickSet()
        {
            StampEvent();
            // The label takes the second group's text while the dialogue is hidden, before
            // DialogueSecondPlay shows it again.
            TextLabel.text = Localization.Get(_currentPlayData.SecondGroup.TextID);
            DialogueObj.SetActive(false);
        }

        private void ShowWordEvent()
        {
            CurrentClickAction = DialogueFirstRevrse;
            DialogueObj.gameObject.SetActive(true);
        }

        private void SetClickEventEnd()
        {
            CurrentClickAction = EndLoginBonus;
        }

        private void EndLoginBonus()
        {
            if (DialogueTweenController != null)
            {
                DialogueTweenController.Play(false);
            }
            if (OpenTweenController != null)
            {
                // The prefab is destroyed only after the closing tween finishes, or at once when
                // there is no tween.
                OpenTweenController.SetOnFinishedEvent(TweenFinishEvent);
                OpenTweenController.PlayTweeners(false);
            }
            else
            {
                TweenFinishEvent();
            }
        }

        private void SetCurrentPlayData(LoginPlay.LoginPlayGroup currentGroup)
        {
            TextLabel.text = Localization.Get(currentGroup.TextID);
            if (!string.IsNullOrEmpty(_lastPlayAudio)) 
            {
                AudioPrefabController.Instance.StopAudio(_lastPlayAudio); 
            }
            AudioPrefabController.Instance.PlayAudio(currentGroup.AudioName, AudioPrefabController.AudioType.Voice, false);

            // A current group still named "0" is not hidden.
            if (_currentShowGroup.Name != "0") { UIUtility.ObjectSetActive(_currentShowGroup.Object, false, this); }
            // _currentShowGroup is the same object as an entry of _nameFaceGroups, so these
            // assignments rename that entry; lookups use _nameFaceDic, which Start already built,
            // and DramaName must be a key there or the indexer throws.
            _currentShowGroup.Name = currentGroup.DramaName;
            _currentShowGroup.Object = _nameFaceDic[currentGroup.DramaName]; 
            UIUtility.ObjectSetActive(_nameFaceDic[currentGroup.DramaName], true, this);

            _lastPlayAudio = currentGroup.AudioName;
        }

        #region PrefabOperate
        const string resPath = "ResourcesAB/CommonUINew/LoginBonusUI";
        
        private void InitEventListCallback(GameObject downloadedGameObject, System.Collections.Generic.List<System.Object> paraObj)
        {
            if (downloadedGameObject != null)
            {
                // The loaded copy becomes the singleton and runs the real setup, and the dummy
                // that started the load is then destroyed.
                _instance = downloadedGameObject.GetComponent<LoginBounsRoot>();
                _instance.Init();
                Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(_dummyInstance.gameObject, false);
            }
            else
            {
                Debug.LogError("[ItemList.InitItemListCallback] downloadedGameObject is null.");
            }
        }
        #endregion
        
        [System.Serializable]
        public class NameFaceGroup
        {
            public string Name;
            public GameObject Object;
        }
    }
}
