/*
 * Lays out the login bonus calendar and its stamp and page-erase animations. Init derives from the
 * login count which block of reward keys to show, first 14 days and then repeating 10-day pages,
 * fills the cells, stamps past days and records today's reward. When today ends a page,
 * PlayAnimation starts an erase clip and Update polls ChangeIcon, which refills the cells with the
 * next 10-day page, plays the chalk clip and, when that finishes, calls AnimationEndEvent once.
 */
using System.Collections.Generic;
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;
using Zenlebex.Framework;

namespace OBDATEC
{
    public class LoginBounsPanel : MonoBehaviour
    {
        private const int _restartFourteen = 14;
        private const int _restartTen = 10;

        /// <summary>
        /// Animator state names; the erase state is chosen by whether the page being ended has 14
        /// or 10 cells.
        /// </summary>
        private const string _10EraseName = "AnimationUI_LoginErase10";
        private const string _14EraseName = "AnimationUI_LoginErase";
        private const string _chalkName = "AnimationUI_LoginChalk";

        private Dictionary<int, LoginRewardData> _loginRewardData;
        private int _currentDayCount;
        private int _dayCount;
        private int _totalDayRound;
        private int _restartDay;
        private int _beforeDay;

        //Panel數值;
        private Vector2 _sizeVectorFourTeen = new Vector2(920f, 600f);
        private Vector2 _centerVectorFourTeen = new Vector2(0, 0);
        private Vector2 _sizeVectorTen = new Vector2(920f, 400f);
        private Vector2 _centerVectorTen = new Vector2(0, 95);
        private int _originalDepth;

        
        //每次UI重新開啟時重新設定值;
        [HideInInspector] public float WaitRefreshTime = 0;
        [HideInInspector] public bool IsWaitRefreshPage = false;
        /// <summary>
        /// Today's reward item and count, set by Init from the cell at _dayCount.
        /// </summary>
        [HideInInspector] public int GetItemID;
        [HideInInspector] public int GetItemCount;

        //沒有意義，動畵播放時需要手動關掉，判斷是否動畵結束;
        public bool IsAnimationEnd
        {
            get
            {
                // True only while the animator's base layer is in the chalk state.
                if (LoginAnimator.GetCurrentAnimatorStateInfo(0).IsName("Base Layer." + _chalkName)) { return true; }

                return false;
            }
        }

        public LoginBounsCell[] LoginBounsCells;
        public Animator LoginAnimator;
        public System.Action AnimationEndEvent = null;

        private UIPanel _uipanel;

        private string _playStateName;



        public void Init()
        {
            _currentDayCount = BasePlayerInfoMediator<MainUIMediator>.Instance.LoginCountNumber;
            int loopCount = LoginBounsCells.Length;

            // Count 20 takes this branch: restartDay 10, dayCount 6, round 1, beforeDay 14, so the
            // cells show keys 15 to 24 and the first six are stamped. Count 5 takes the else
            // branch: dayCount 5, round 0, beforeDay 0, keys 1 to 14. Count 14 also takes the else
            // branch: dayCount 0, round 1, beforeDay 14, keys 15 to 28.
            if (_currentDayCount > _restartFourteen)
            {
                _restartDay = _restartTen;
                _dayCount = (_currentDayCount - _restartFourteen) % _restartDay;
                _totalDayRound = ((_currentDayCount - _restartFourteen) / _restartDay) + 1;
                _beforeDay = _restartFourteen + ((_totalDayRound - 1) * _restartTen);
                loopCount = _restartTen;
            }
            else
            {
                _restartDay = _restartFourteen;
                _dayCount = _currentDayCount % _restartDay;
                _totalDayRound = (_currentDayCount / _restartDay);
                _beforeDay = _totalDayRound * _restartDay;
                loopCount = _restartFourteen;
            }

            _loginRewardData = LoginRewardData.Data;
            
            for (int i = 0; i < loopCount; i++)
            {
                // Reward keys are 1-based day numbers, hence the +1; a missing key logs an error
                // and leaves that cell as it was.
                if (_loginRewardData.ContainsKey(_beforeDay + i + 1)) { LoginBounsCells[i].BounsSpriteSetUp(_loginRewardData[_beforeDay + i + 1]); }
                else { Debug.LogError(string.Format("[LoginBounsPanel.Init] key {0} is not in dictionary.", (_beforeDay + i + 1))); }

                if (i < _dayCount) { LoginBounsCells[i].StampOn(); }
            }

            // Cells from index _restartDay upward are hidden, so the 10-day layout shows only the
            // first ten.
            for (int j = LoginBounsCells.Length - 1; j >= _restartDay; j--)
            {
                if (LoginBounsCells.Length > j) { LoginBounsCells[j].gameObject.SetActive(false); }
            }
            
            _uipanel = gameObject.GetComponent<UIPanel>();
            _originalDepth = _uipanel.depth;

            SetPanelSize();

            // _dayCount is the first cell the stamping loop skipped, which holds today's reward;
            // IsChangePage also stores the erase state that PlayAnimation plays.
            IsWaitRefreshPage = IsChangePage();
            GetItemID = LoginBounsCells[_dayCount].ItemID;
            GetItemCount = LoginBounsCells[_dayCount].RewardCount;
        }

        public void StampPlay()
        {
            LoginBounsCells[_dayCount].StampPlay();
            AudioPrefabController.Instance.PlayAudio("S_UI_Stamp", AudioPrefabController.AudioType.Sound, false);
        }

        public void CheckPlay()
        {
            if (_currentDayCount != _restartFourteen || ((_currentDayCount - _restartFourteen) % _restartTen) != 0)
            {
                LoginBounsCells[_dayCount + 1].StampPlay();
            }
        }

        public bool IsChangePage()
        {
            // Count 13 gives 14 % 14 == 0, so the 14-cell erase; count 23 gives (24 - 14) % 10 ==
            // 0, so the 10-cell erase. When false, _playStateName is left unchanged.
            if (_currentDayCount <= _restartFourteen)
            {
                if (((_currentDayCount + 1) % _restartFourteen) == 0) 
                {
                    _playStateName = _14EraseName;
    
                    return true; 
                }

                return false;
            }
            else
            {
                if ((((_currentDayCount + 1) - _restartFourteen) % _restartTen) == 0)
                {
                    _playStateName = _10EraseName;

                    return true;
                }
                
                return false;
            }
        }

        public void PlayAnimation()
        {
            // Input stays blocked through BlockingPanel until ChangeIcon sees a clip finish.
            LoginAnimator.enabled = true;
            LoginAnimator.Play(_playStateName);
            Zenlebex.Framework.Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.LoginbonusPlay, 50);
        }

        public void ChangeIcon()
        {
            if (IsWaitRefreshPage)
            {
                // Erase phase: once the erase clip has finished, disabling the animator stops this
                // branch from running again until the chalk clip re-enables it.
                if (!LoginAnimator.GetCurrentAnimatorStateInfo(0).IsName(_chalkName)) 
                {
                    if (LoginAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f && LoginAnimator.enabled)
                    {
                        LoginAnimator.StopPlayback();
                        LoginAnimator.enabled = false;
                        Zenlebex.Framework.Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.LoginbonusPlay);

                        ClearAllCell();

                        // The page switches to the 10-cell clip region, and its depth is set to -1
                        // during the refill and restored when the chalk clip starts 0.2 seconds
                        // later.
                        _uipanel.baseClipRegion = new Vector4(_centerVectorTen.x, _centerVectorTen.y, _sizeVectorTen.x, _sizeVectorTen.y);
                        _uipanel.depth = -1;


                        // With _totalDayRound 0 the next page starts at 14 and shows keys 15 to
                        // 24; with 1 it starts at 24, keys 25 to 34. Once the start reaches the
                        // reward count minus 10 it falls back to 14, so with 44 rewards a start of
                        // 34 restarts at 14.
                        int startDayCount = _restartFourteen + (_totalDayRound * _restartTen);

                        if (startDayCount >= _loginRewardData.Count - _restartTen)
                        {
                            startDayCount = _restartFourteen;
                        }
                        
                        for (int i = 0; i < _restartTen; i++)
                        {
                            if (_loginRewardData.ContainsKey(startDayCount + i + 1)) { LoginBounsCells[i].BounsSpriteSetUp(_loginRewardData[startDayCount + i + 1]); }
                            else { Debug.LogError(string.Format("[LoginBounsPanel.Init] key {0} is not in dictionary.", (startDayCount + i + 1))); }
                        }

                        BasePlayerInfoMediator<MainUIMediator>.Instance.LoginRewardRound++;

                        LoginBounsRoot.Instance.SetRoundLabel();

                        StartCoroutine(FpsChecker.WaitTimeThenExecute(this, 0.2f, delegate()
                            {
                                LoginAnimator.Play(_chalkName);
                                LoginAnimator.enabled = true;
                                _uipanel.depth = _originalDepth;
                                return;
                            } ));
                    }
                }
                else 
                {
                    // Chalk phase: when the clip has finished, input is unblocked and
                    // AnimationEndEvent runs once, being cleared after the call.
                    if (LoginAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f && LoginAnimator.enabled)
                    {
                        Zenlebex.Framework.Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.LoginbonusPlay);

                        if (AnimationEndEvent != null) 
                        {
                            AnimationEndEvent();
                            AnimationEndEvent = null;
                        }
                    }
                }
            }
        }

        public void SetPlaySpeed(float speed)
        {
            LoginAnimator.speed = speed;
        }

        //每幀執行;
        void Update()
        {
            // ChangeIcon does nothing unless Init found a page change.
            ChangeIcon();
        }

        //設定Panel大小;
        private void SetPanelSize()
        {
            // From day 14 on, the 10-cell clip region is used.
            if (_currentDayCount >= _restartFourteen)
            {
                _uipanel.baseClipRegion = new Vector4(_centerVectorTen.x, _centerVectorTen.y, _sizeVectorTen.x, _sizeVectorTen.y);
            }
            else
            {
                _uipanel.baseClipRegion = new Vector4(_centerVectorFourTeen.x, _centerVectorFourTeen.y, _sizeVectorFourTeen.x, _sizeVectorFourTeen.y);
            }
        }

        //關掉所有章;
        private void ClearAllCell()
        {
            foreach (LoginBounsCell Cell in LoginBounsCells)
            {
                Cell.StampClose();
            }
        }
    }
}
