/*
 * Fills the guild manage info bar with the player's guild name, UID and member count, all decoded
 * from MainUIMediator.Instance.PlayerGuildData. OnTurnOn sets every label once, then subscribes so
 * that later manage page list updates decode the data again and refresh only the count. OnTurnOff
 * removes that subscription.
 */
using OBDATEC;
using OBDATEC.ClientPlugin;

public class UIClassManagerInfoBar : UIObject
{
    public UILabel GuildTitle;
    public UILabel GuildID;
    public UILabel GuildMemberCountLabel;
    public UILabel GuildMemberCountTitle;

    /// <summary>
    /// Decoded anew on each refresh instead of being kept up to date.
    /// </summary>
    private Protocol.GuildData _guildData;

    protected override void OnTurnOn()
    {
        Init();
        MainUIMediator.Instance.OnGuildManagePageListUpdate += OnManagePageListUpdate;
    }

    protected override void OnTurnOff()
    {
        // Pairs with the subscription in OnTurnOn, so a closed bar gets no updates.
        MainUIMediator.Instance.OnGuildManagePageListUpdate -= OnManagePageListUpdate;
    }

    private void OnManagePageListUpdate()
    {
	    // After a list update the label shows the entry count, e.g. 12 entries read
	    // 12/30.
	    _guildData = Protocol.GuildData.Decode(MainUIMediator.Instance.PlayerGuildData);
	    GuildMemberCountLabel.text = _guildData.MemberDict.Count + "/30";
    }

   private void Init()
    {
        _guildData = Protocol.GuildData.Decode(MainUIMediator.Instance.PlayerGuildData);
        GuildTitle.text = _guildData.GuildName;
        GuildID.text = _guildData.GuildUID.ToString();
        // 30 is the same cap that UIClassListBehavior treats as a full guild.
        GuildMemberCountLabel.text = _guildData.MemberDict.Count.ToString() + "/30";
        GuildMemberCountTitle.text = Localization.Get("330");
    }
}
