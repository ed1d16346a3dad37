/*
 * Drives one cell of the class member list. Init receives a member dictionary from the list
 * populator, unpacks its fields and fills the labels and icons through UIClassHelper. Clicking a
 * cell starts a character-info download, guarded by a static flag shared by every cell, so further
 * clicks on any cell are ignored while one download is pending. The download callback or the
 * cell's destruction clears that flag. A received character record replaces the mood line only
 * when its role name matches this cell's member.
 */
using UnityEngine;
using OBDATEC;
using System.Collections.Generic;
using Protocol;

/// <summary>
/// This class is attach to UIClassRankPageCell.prefab
/// </summary>
public class UIClassBehavior : InfiniteItemBehavior
{
    public UILabel MemberName;
    public UILabel MemberLevel;
    public UILabel MemberLevelLabel;
    public UILabel MemberRank;
    public UILabel MemberOnline;
    public UILabel MemberReroute;
    public UILabel MemberDescription;
    public UILabel MemberRP;
    public UISprite MemberCareer;
    public Color SelfPlayerColor;
    public BoxCollider ButtonCollider;

    private OBDATEC.ClientPlugin.PlayerInfo _info;
    private GuildData _guildData;
    private Dictionary<string, object> _memberData;
    private int _memberRank;
    private int _isOnline;
    private int _mapSerial;
    private int _career;
    private int _roleLevel;
    private long _lastQuit;
    private string _memberName;
    private int _personaTotallRP;
    
    private float _time = 0.01f;
    /// <summary>
    /// Static, so a pending download blocks clicks on every cell, not just the one clicked.
    /// </summary>
    private static bool _isLoading = false;

    public void OnClickCell()
    {
        if (_isLoading || UICharacterInfo.IsDownloading)
        {
            return;
        }

        _isLoading = true;
        StartCoroutine(UICharacterInfo.Download(_memberName, this, DownloadCallBack));
    }

    //---------------data controller----------------------
    public override void Init(object data)
    {
        _info = MainPlayerInfoComponent.Current.Info as OBDATEC.ClientPlugin.PlayerInfo;
        _guildData = Protocol.GuildData.Decode(MainUIMediator.Instance.PlayerGuildData);
        // Each cast below needs its key present with exactly that boxed type; for example
        // last_quit must be boxed as a long, and a boxed int there throws InvalidCastException.
        _memberData = (Dictionary<string, object>)data;
        _personaTotallRP = (int)_memberData["personal_total_rp"];
        _memberRank = (int)_memberData["guild_pos"];
        _isOnline = (int)_memberData["is_online"];
        _mapSerial = (int)_memberData["map_serial"];
        _lastQuit = (long)_memberData["last_quit"];
        _career = (int)_memberData["role_career"];
        _roleLevel = (int)_memberData["role_level"];
        _memberName = (string)_memberData["role_name"];
        MemberDescription.text = (string)_memberData["mood_msg"];  // Init Member Sentence

        // The player's own row cannot be clicked and its name takes SelfPlayerColor; other rows
        // keep the label's existing color.
        ButtonCollider.enabled = _memberName != _info.PlayerName;
        MemberName.color = _memberName != _info.PlayerName ? MemberName.color : SelfPlayerColor;
        MemberName.text = _memberName;
        MemberLevel.text = _roleLevel.ToString();

        UIClassHelper.SetCareerSprite(MemberCareer, _career);
        UIClassHelper.SetMemberRank(MemberRank, _memberRank);
        UIClassHelper.SetLoginStatus(new LoginParams(_isOnline, _mapSerial, _lastQuit), MemberReroute, MemberOnline);
        UIClassHelper.SetPlayerRp(MemberRP, _personaTotallRP);
    }

    private void OnDestroy()
    {
        SkillMediator.Instance.OwnerInfo.PeopleViewCallBack -= OnReceiveCharacterData;
        // Clearing the static flag here means a cell destroyed mid-download does not leave every
        // other cell unable to start one.
        _isLoading = false;
    }

    private void OnReceiveCharacterData(string encodeData)
    {
        Dictionary<string, object> receiveData = OBDATEC.Protocol.NormalDictCodec.Decode(encodeData);
        // The mood line sits inside miscel_data, which is itself an encoded dictionary and so is
        // decoded a second time.
        Dictionary<string, object> miscelData = OBDATEC.Protocol.NormalDictCodec.Decode(receiveData["miscel_data"].ToString());
        string name = receiveData["role_name"].ToString();
        string description = miscelData["mood_msg"].ToString(); // Refresh Member Sentence

        // Records for other members are ignored, so a reply for another player does not overwrite
        // this cell's line.
        if (_memberName == name)
        {
            MemberDescription.text = description;
        }
    }
    //---------------data controller----------------------

    private void DownloadCallBack()
    {
        _isLoading = false;
    }
}
