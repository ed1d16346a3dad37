/*
 * Drives the PVP score overlay: two PVPScoreUnit panels, a multi-kill label per team, a countdown
 * timer and a double-score hint. Awake builds the team-keyed lookup tables and publishes the
 * singleton only in the PVP scene, and the public setters do nothing until then. Spawn, despawn
 * and life-state events from PVPMediator update a per-team table of player names flagged as
 * counted. PlayerLightBallSet then recounts the flags and lights that many balls per team. Update
 * watches the time given to SetFeverTime and plays the double-score hint once it passes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Zenlebex.Framework;
using OBDATEC.ClientPlugin;

namespace OBDATEC
{
    /// <summary>
    /// PVP分数Controller
    /// </summary>
    public class PVPScoreController : MonoBehaviour
    {
        #region Const & Enum
        /// <summary>
        /// Own is 1 and Opponent is -1, so negating the integer value of one team yields the other,
        /// as SetMutilKillLabel does.
        /// </summary>
        public enum TeamType
        {
            Own = 1,
            Opponent = -1
        }
        #endregion

        #region SerializeField

        [SerializeField]
        private PVPScoreUnit _ownTeamUnit;

        [SerializeField]
        private PVPScoreUnit _opponentTeamUnit;

        [SerializeField]
        private TweenLabelController _ownMutilKillTweenLabelController;

        [SerializeField]
        private TweenLabelController _opponentMutilKillTweenLabelController;

        [SerializeField]
        private TweenLabelController _scoreDoubleHintTweenLabelController;

        [SerializeField]
        private UILabel _timeLabel;
        #endregion

        #region Private Properties
        /// <summary>
        /// Filled only on the PVP path of Awake; the public setters check for the key before using
        /// it.
        /// </summary>
        private Dictionary<TeamType, PVPScoreUnit> _teamScoreDic =
            new Dictionary<TeamType, PVPScoreUnit>();
        private Dictionary<TeamType, TweenLabelController> _teamTweenLabelDic =
            new Dictionary<TeamType, TweenLabelController>();
        /// <summary>
        /// Per team, maps a player name to whether that player counts toward the team's lit balls;
        /// entries set to false stay in the table and are skipped when counting.
        /// </summary>
        private Dictionary<TeamType, Dictionary<string, bool>> _teamGuidCurrentNumberDic =
            new Dictionary<TeamType, Dictionary<string, bool>>();

        /// <summary>
        /// Mirrors the last Start visibility from OnUIVisiable; SetTeamMemberIndex lights a ball
        /// only while this is true.
        /// </summary>
        private bool _isVisible;
        /// <summary>
        /// MaxValue keeps the check in Update from passing until SetFeverTime supplies a real time.
        /// </summary>
        private DateTime _feverTime = DateTime.MaxValue;

        /// <summary>
        /// Compared against 0.5 seconds in SetMutilKillLabel to space out consecutive multi-kill
        /// labels; reset to zero when one team's label replaces the other's.
        /// </summary>
        private float _playingTime;

        /// <summary>
        /// Makes the double-score hint play once; nothing here clears it, so a later SetFeverTime
        /// does not replay the hint.
        /// </summary>
        private bool _isDoubleSet = false;
        #endregion

        /// <summary>
        /// Guards InitTeamMemberNumber so the initial counts are applied at most once.
        /// </summary>
        private bool _isInited;
        #region Singleton
        private static PVPScoreController _instance;
        /// <summary>
        /// Set only in Awake in the PVP scene; outside that scene the object destroys itself
        /// without setting it.
        /// </summary>
        public static PVPScoreController Instance
        {
            get
            {
                return _instance;
            }
        }
        #endregion

        #region Public
        /// <summary>
        /// 设置队伍分数
        /// </summary>
        public void SetTeamScoreData(TeamType targetTeam, int totalScore, int addScore)
        {
            if (_instance != null && _teamScoreDic.ContainsKey(targetTeam))
            {
                // Sets the total first, then shows the given increment; SetAddScore shows nothing
                // for an increment of zero or less.
                _teamScoreDic[targetTeam].SetTotalScore(totalScore);
                _teamScoreDic[targetTeam].SetAddScore(addScore, true);
            }
        }

        /// <summary>
        /// 设置队伍分数(会根据目前分数与传入分数之分数差距计算为累加分数, 1秒内来多次会用累计分数显示增加分数)
        /// </summary>
        public void SetTeamScoreData(TeamType targetTeam, int totalScore)
        {
            if (_instance != null && _teamScoreDic.ContainsKey(targetTeam))
            {
                // The unit derives the increment from its last shown total, e.g. 10 then 15 shows
                // +5.
                _teamScoreDic[targetTeam].SetTotalScoreAndAddScoreByCount(totalScore);
            }
        }

        /// <summary>
        /// 设置队伍成员是否亮起
        /// </summary>
        public void SetTeamMemberIndex(TeamType targetTeam, int index, bool isShow)
        {
            if (_instance != null && _teamScoreDic.ContainsKey(targetTeam))
            {
                // A ball is lit only when requested and the overlay is visible, so while hidden
                // this call switches the ball off.
                _teamScoreDic[targetTeam].SetPlayerLightByIndex(index, isShow && _isVisible);
            }
        }

        /// <summary>
        /// 初始化队伍成员total数量
        /// </summary>
        public void InitTeamMemberNumber(int ownTeamNumber, int opponentTeamNumber)
        {
            if (_instance != null && !_isInited)
            {
                // Set first so any later call is ignored.
                _isInited = true;
                _teamScoreDic[TeamType.Own].SetPlayerLightByNumber(ownTeamNumber);
                if (MainPlayerInfoComponent.Current != null && MainPlayerInfoComponent.Current.PlayerInfo.TeamData != null)
                {
                    // Marks every member of the local team as counted, so recounts include them
                    // even before any spawn event has arrived for them.
                    var memberList = MainPlayerInfoComponent.Current.PlayerInfo.TeamData.MemberList;
                    foreach (var member in memberList)
                    {
                        _teamGuidCurrentNumberDic[TeamType.Own][member] = true;
                    }
                }
                _teamScoreDic[TeamType.Opponent].SetPlayerLightByNumber(opponentTeamNumber);
            }
        }

        /// <summary>
        /// 设置队伍成员total数量
        /// </summary>
        public void SetTeamMemberTotalNumber(TeamType targetTeam, int number)
        {
            if (_instance != null && _teamScoreDic.ContainsKey(targetTeam))
            {
                _teamScoreDic[targetTeam].SetPlayerLightByNumber(number);
            }
        }

        /// <summary>
        /// 设置连杀Message
        /// </summary>
        public void SetMutilKillLabel(TeamType targetTeam, string text, bool playTween = false)
        {
            // Awake adds both team keys together, so the opposite-team lookup below finds an entry
            // whenever this one does.
            if (_teamTweenLabelDic.ContainsKey(targetTeam) && _teamTweenLabelDic[targetTeam] != null)
            {
                // (TeamType)((int)targetTeam * -1) is the other team: Own 1 becomes -1, Opponent.
                // If that label is still animating, this one replaces it only after at least 0.5
                // seconds, hiding the other label and restarting the spacing.
                if (_teamTweenLabelDic[(TeamType)((int)targetTeam * -1)].IsPlayingTween)
                {
                    if (_playingTime >= 0.5f)
                    {
                        _teamTweenLabelDic[targetTeam].SetLableAndPlay(text, playTween);
                        _teamTweenLabelDic[(TeamType)((int)targetTeam * -1)].SetLabelActive(false);
                        _playingTime = 0;
                    }
                    else
                    {
                        // Less than 0.5 seconds elapsed: starts a coroutine from
                        // FpsChecker.WaitTimeThenExecute with the remaining gap and a callback
                        // that repeats this same call, e.g. _playingTime 0.2 gives a 0.3-second
                        // delay; the retry re-checks which label is playing.
                        StartCoroutine(FpsChecker.WaitTimeThenExecute(this, 0.5f - _playingTime, () =>
                        {
                            SetMutilKillLabel(targetTeam, text, playTween);
                        }));
                    }
                }
                else if (_teamTweenLabelDic[targetTeam].IsPlayingTween)
                {
                    // The same team's label is still animating: its text is replaced after the
                    // 0.5-second gap, leaving the other label and _playingTime as they are.
                    if (_playingTime >= 0.5f)
                    {
                        _teamTweenLabelDic[targetTeam].SetLableAndPlay(text, playTween);
                    }
                    else
                    {
                        StartCoroutine(FpsChecker.WaitTimeThenExecute(this, 0.5f - _playingTime, () =>
                        {
                            SetMutilKillLabel(targetTeam, text, playTween);
                        }));
                    }
                }
                else
                {
                    // No label is animating, so the text plays at once.
                    _teamTweenLabelDic[targetTeam].SetLableAndPlay(text, playTween);
                }
            }
        }

        /// <summary>
        /// Shows the time left until endTime as minutes and zero-padded seconds, clamped to zero
        /// once endTime has passed.
        /// </summary>
        public void SetTime(DateTime endTime)
        {
            TimeSpan time = endTime - DateTime.Now;
            if (time.TotalSeconds < 0)
            {
                time = TimeSpan.Zero;
            }
            // Color bands: above 120 seconds white, 31 to 120 yellow, 30 or less red; e.g. 95
            // seconds shows 1:35 in yellow.
            SetColor((int)time.TotalSeconds);
            SetTimeLabel(time.Minutes + ":" + time.Seconds.ToString("00"));
        }
        /// <summary>
        /// 设置Fever时间
        /// </summary>
        /// <param name="feverTime"></param>
        public void SetFeverTime(DateTime feverTime)
        {
            // Only stored here; Update compares it with the clock every frame.
            _feverTime = feverTime;
        }

        public void SetTime(int remainSecond)
        {
            // Builds a span of about remainSecond seconds so the same clamping and formatting as
            // the DateTime overload apply; a negative count shows 0:00 in red.
            TimeSpan time = DateTime.Now.AddSeconds(remainSecond) - DateTime.Now;
            if (time.TotalSeconds < 0)
            {
                time = TimeSpan.Zero;
            }
            SetColor((int)time.TotalSeconds);
            SetTimeLabel(time.Minutes + ":" + time.Seconds.ToString("00"));
        }
        #endregion

        #region LifeCycle
        void Awake()
        {
            // Outside the PVP scene the controller destroys its own GameObject, so no table,
            // singleton or subscription is set up there.
            if (Singleton<SceneManager>.Instance.CurrentSceneType == SceneType.PVP)
            {
                _teamScoreDic.Add(TeamType.Own, _ownTeamUnit);
                _teamScoreDic.Add(TeamType.Opponent, _opponentTeamUnit);
                _teamTweenLabelDic.Add(TeamType.Own, _ownMutilKillTweenLabelController);
                _teamTweenLabelDic.Add(TeamType.Opponent, _opponentMutilKillTweenLabelController);
                _teamGuidCurrentNumberDic.Add(TeamType.Own, new Dictionary<string, bool>());
                _teamGuidCurrentNumberDic.Add(TeamType.Opponent, new Dictionary<string, bool>());
                // The instance is published only after both lookup tables are filled, so the
                // guarded setters never see a half-built controller.
                _instance = this;
                // Registered here and removed in OnDestroy, along with the PVPMediator handlers
                // from SetEvent.
                Singleton<UserInputManager>.Instance.UIEvent.AddUIVisiableEvent(OnUIVisiable);
                SetEvent(true);
            }
            else
            {
                GameObject.Destroy(this.gameObject);
            }
        }

        void OnDestroy()
        {
            SetEvent(false);
            Singleton<UserInputManager>.Instance.UIEvent.RemoveUIVisiableEvent(OnUIVisiable);
        }

        void Update()
        {
            // Fires once when the clock passes the fever time; _isDoubleSet stops a replay on
            // later frames.
            if (DateTime.Now > _feverTime && !_isDoubleSet)
            {
                _isDoubleSet = true;
                _scoreDoubleHintTweenLabelController.Play(true);
            }
        }
        #endregion

        #region Event
        /// <summary>
        /// Adds or removes the three PVPMediator handlers using the same method references, so a
        /// true call and a false call pair up.
        /// </summary>
        private void SetEvent(bool isSet)
        {
            if (isSet)
            {
                PVPMediator.Instance.PlayerSpawn += PlayerSpawn;
                PVPMediator.Instance.PlayerDespawn += PlayerDespawn;
                PVPMediator.Instance.PlayerStateChange += PlayerStateChange;
            }
            else
            {
                PVPMediator.Instance.PlayerSpawn -= PlayerSpawn;
                PVPMediator.Instance.PlayerDespawn -= PlayerDespawn;
                PVPMediator.Instance.PlayerStateChange -= PlayerStateChange;
            }
        }

        void OnUIVisiable(int type, bool isVisible, string callerName)
        {
            // Only the Start visibility type matters; it records the flag and turns the whole
            // overlay object on or off.
            if (type == (int)UIVisiableType.Start)
            {
                _isVisible = isVisible;
                UIUtility.TurnAll(this.gameObject, isVisible);
            }
        }
        #endregion

        private void SetTimeLabel(string time)
        {
            UIUtility.SetLabelText(_timeLabel, time);
        }

        private void SetColor(int remainSecond)
        {
            if (remainSecond > 120)
            {
                _timeLabel.color = Color.white;
            }
            else if (remainSecond <= 120 && remainSecond > 30)
            {
                _timeLabel.color = Color.yellow;
            }
            else if (remainSecond <= 30)
            {
                _timeLabel.color = Color.red;
            }
        }

        #region PlayerInfoEvent

        /// <summary>
        /// 玩家客户端视野添加时被触发
        /// </summary>
        private void PlayerSpawn(PlayerInfo playerInfo)
        {
            // Teammates go to the Own table and everyone else to Opponent, keyed by player name; a
            // repeated spawn just sets the same key again.
            if (PVPMediator.Instance.IsTeammate(playerInfo.PlayerName))
            {
                _teamGuidCurrentNumberDic[TeamType.Own][playerInfo.PlayerName] = true;
            }
            else
            {
                _teamGuidCurrentNumberDic[TeamType.Opponent][playerInfo.PlayerName] = true;
            }
            // The local player's entry is forced to counted, so it is included even though no
            // spawn event marks it.
            _teamGuidCurrentNumberDic[TeamType.Own][MainPlayerInfoComponent.Current.PlayerInfo.PlayerName] = true;
            PlayerLightBallSet();
        }

        /// <summary>
        /// 玩家客户端视野移除时被触发(客户端称作为Despawn)
        /// </summary>
        void PlayerDespawn(PlayerInfo playerInfo)
        {
            if (PVPMediator.Instance.IsTeammate(playerInfo.PlayerName))
            {
                // A despawned player keeps its key but is flagged false, so it drops out of the
                // count without being removed.
                _teamGuidCurrentNumberDic[TeamType.Own][playerInfo.PlayerName] = false;
            }
            else
            {
                _teamGuidCurrentNumberDic[TeamType.Opponent][playerInfo.PlayerName] = false;
            }
            // The local player stays counted whoever despawned.
            _teamGuidCurrentNumberDic[TeamType.Own][MainPlayerInfoComponent.Current.PlayerInfo.PlayerName] = true;
            PlayerLightBallSet();
        }

        /// <summary>
        /// 双方玩家死亡和复活会被触发, 注意!!此事件不会被自己的死亡触发
        /// </summary>
        void PlayerStateChange(PlayerInfo playerInfo)
        {
            // Alive means the HP_CUR attribute is above zero; such a player is flagged counted,
            // otherwise uncounted.
            if (playerInfo.CombatInfo.FinalAttrData["HP_CUR"] > 0)
            {
                if (PVPMediator.Instance.IsTeammate(playerInfo.PlayerName))
                {
                    _teamGuidCurrentNumberDic[TeamType.Own][playerInfo.PlayerName] = true;
                }
                else
                {
                    _teamGuidCurrentNumberDic[TeamType.Opponent][playerInfo.PlayerName] = true;
                }
            }
            else if (playerInfo.CombatInfo.FinalAttrData["HP_CUR"] <= 0)
            {
                if (PVPMediator.Instance.IsTeammate(playerInfo.PlayerName))
                {
                    _teamGuidCurrentNumberDic[TeamType.Own][playerInfo.PlayerName] = false;
                }
                else
                {
                    _teamGuidCurrentNumberDic[TeamType.Opponent][playerInfo.PlayerName] = false;
                }
            }
            // The local player's flag is refreshed from its own HP_CUR on every state change of
            // any player.
            if (MainPlayerInfoComponent.Current.PlayerInfo.CombatInfo.FinalAttrData["HP_CUR"] > 0)
            {
                _teamGuidCurrentNumberDic[TeamType.Own][MainPlayerInfoComponent.Current.PlayerInfo.PlayerName] = true;
            }
            else if (MainPlayerInfoComponent.Current.PlayerInfo.CombatInfo.FinalAttrData["HP_CUR"] <= 0)
            {
                _teamGuidCurrentNumberDic[TeamType.Own][MainPlayerInfoComponent.Current.PlayerInfo.PlayerName] = false;
            }

            PlayerLightBallSet();
        }

        /// <summary>
        /// Recounts the names flagged true in each team and lights that many balls from the start
        /// of the row via SetTeamMemberTotalNumber; e.g. Own {A: true, B: false, local: true}
        /// lights two balls.
        /// </summary>
        private void PlayerLightBallSet()
        {
            foreach (var team in _teamGuidCurrentNumberDic)
            {
                
                int playerNumber = 0;
                foreach (var guid in team.Value)
                {
                    if (guid.Value)
                    {
                        playerNumber++;
                    }
                }

                SetTeamMemberTotalNumber(team.Key, playerNumber);
            }
        }
        #endregion

        /// <summary>
        /// True only when the current player and its team data exist and the team id matches.
        /// </summary>
        private bool IsCurrentTeam(Guid teamID)
        {
            if (MainPlayerInfoComponent.Current != null && MainPlayerInfoComponent.Current.PlayerInfo.TeamData != null)
            {
                return MainPlayerInfoComponent.Current.PlayerInfo.TeamData.TeamUID == teamID;
            }
            return false;
        }
    }
}
