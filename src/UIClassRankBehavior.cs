/*
 * One row of the guild ranking list. It shows name, rank, status and raid points from the row
 * dictionary, tints the row when it is the player's own guild, and has helpers style the rank
 * icon, status icon and top-three name label.
 */
using Protocol;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC;
using OBDATEC.ClientPlugin;

public class UIClassRankBehavior : InfiniteItemBehavior
{
    #region Field
    public Color SelfClassCellColor = Color.gray;
    public UISprite CellSprite;
    public UILabel ClassNameLabel;
    public UILabel ClassRankLabel;
    public UISprite ClassRankIcon;
    public UILabel ClassStatusLabel;
    public UISprite ClassStatusIcon;
    public UILabel ClassRainPointLabel;
    /// <summary>
    /// Passed to SetTheFirstThreeLabel with the rank.
    /// </summary>
    public int FontSize = 45;

    private PlayerInfo CurrentPlayer { get { return MainPlayerInfoComponent.Current.Info as PlayerInfo; } }
    private Dictionary<string, object> _classRankData;
    private Protocol.GuildData _guildData;
    private string _className;
    private int _classRank;
    private int _classStatus;
    private int _classRaidPoint;
    #endregion


    public override void Init(object data)
    {
        // data must hold guild_name as string and thisrank, rank_status and guild_rp as boxed int,
        // or the casts throw.
        _classRankData = (Dictionary<string, object>)data;    
        _className = (string)_classRankData["guild_name"];
        _classRank = (int)_classRankData["thisrank"];
        _classStatus = (int)_classRankData["rank_status"];
        _classRaidPoint = (int)_classRankData["guild_rp"];   

        ClassNameLabel.text = _className;
        ClassRankLabel.text = _classRank.ToString();
        ClassRainPointLabel.text = _classRaidPoint.ToString();
        ClassStatusLabel.text = UIClassHelper.GetStatusText(_classStatus);

        // Guild data is decoded only for players in a guild; the highlight then compares guild
        // names.
        if (!string.IsNullOrEmpty(CurrentPlayer.GuildName))
        {
            _guildData = Protocol.GuildData.Decode(MainUIMediator.Instance.PlayerGuildData);
            UIClassHelper.SetSelfCellColor(_className, _guildData.GuildName, CellSprite, SelfClassCellColor);
        }

        UIClassHelper.SetRankIcon(_classRank, ClassRankIcon);
        UIClassHelper.SetStatusIcon(_classStatus, ClassStatusIcon, ClassStatusLabel);
        UIClassHelper.SetTheFirstThreeLabel(_classRank, FontSize, ClassNameLabel);
    }
}
