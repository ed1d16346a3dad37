/*
 * List cell that shows one quest party and forwards clicks to MainUIMediator. Init reads a
 * dictionary with SceneMainID, ID and MemberList entries and decodes the member list into match
 * data. It then looks up the scene row and hands both to PartyDisplayer. OnQuestCellClicked passes
 * the same team ID, match data and scene row on.
 */
using System.Collections.Generic;
using Zenlebex.Framework.Logging;
using Protocol;
using OBDATEC;
using OBDATEC.Common;

public class UIMissionPartyBehavior : InfiniteItemBehavior
{
    public UIMissionPartyDisplay PartyDisplayer;

    private int _curSceneMainID;
    private string _curQuestTeamUID;
    private SceneMain _curSceneMainData;
    private MatchData _curMatchData;
    private System.Guid _curGuid;

    /// <summary>
    /// Uses whatever Init last stored. After an early return in Init, the team ID is new, but the
    /// match or scene data may be from earlier data or empty.
    /// </summary>
    public void OnQuestCellClicked()
    {
        BasePlayerInfoMediator<MainUIMediator>.Instance.OnPartyQuestCellClicked(_curQuestTeamUID, _curMatchData, _curSceneMainData);
    }

    public override void Init(object data)
    {
        // A MatchData is created only on the first call, so an early return below still leaves a
        // non-null value.
        if (_curMatchData == null)
        {
            _curMatchData = new MatchData();
        }

        Dictionary<string, object> tempData = data as Dictionary<string, object>;
        // int.Parse throws on a non-numeric SceneMainID. A missing SceneMainID or ID key throws
        // before the MemberList check is reached.
        _curSceneMainID = int.Parse(tempData["SceneMainID"].ToString());
        _curQuestTeamUID = tempData["ID"].ToString();

        if (!tempData.ContainsKey("MemberList"))
        {
            CommonLogger.Error("[UIMissionPartyBehavior.Init] QuestData not contain key [MemberList]");
            return;
        }

        // Decode can rewrite _curSceneMainID and _curGuid through ref. The scene row below is
        // checked and read with the ID as Decode leaves it.
        _curMatchData = MatchData.Decode(tempData["MemberList"].ToString(), ref _curSceneMainID, ref _curGuid);

        if (!BaseData<int, SceneMain>.Data.ContainsKey(_curSceneMainID))
        {
            CommonLogger.Error("[UIMissionPartyBehavior.Init] SceneMain not contain key [" + _curSceneMainID + "]");
            return;
        }

        _curSceneMainData = BaseData<int, SceneMain>.Data[_curSceneMainID];

        PartyDisplayer.SetQuestPartyInfo(_curMatchData, _curSceneMainData);
    }
}
