/*
 * Runs the class message board. On turn-on it decodes the class data, fills the notice input,
 * decides from the player's position whether the notice can be edited, asks the server for
 * messages and subscribes to mediator events; turn-off drops those subscriptions. Received message
 * lists are reversed into pre-made cells under MessageTable, each label is sized to fit the bubble
 * width, and after the table repositions the scroll bar jumps to its end. Sending checks disabled
 * words first and refuses any text that held one. A notice edit needs a confirm dialog, whose
 * answer either sends the new text or restores the previous one.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenlebex.Framework.Logging;
using Protocol;
using OBDATEC;
using OBDATEC.Common;

/// <summary>
/// This class is attach to UIClassMessageBoard.ClassMassageBoardbilboard object
/// </summary>
public class UIClassMessageBoardList : UIObject
{
    /// <summary>
    /// Total width shared by the name label, both anchor offsets and the message text; see
    /// SetLabelDimenstions.
    /// </summary>
    private const int _messageLabelMaxWidth = 823;

    public UIScrollBar MessageScrollBar;
    public UILabel StickyPost;
    public UIInput StickyPostInput;
    public UIInput MessageInput;
    public BoxCollider StickyPostCollider;
    public BoxCollider BlockCollider;
    public UIScrollView ScrollView;
    public UITable MessageTable;

    private GuildData _guildData;
    private List<Dictionary<string, object>> _guildMessageDataList;
    private UIClassMessageBoardBehavior[] _messageBoardCells;

    [SerializeField]
    private SystemMessageType _showMessageType;
    /// <summary>
    /// Last notice text known to be on the server; used to skip unchanged edits and to restore the
    /// input after a cancelled one.
    /// </summary>
    private string _beforeString;
    /// <summary>
    /// Static so that other code can ask through IsOpenGuildMessageBoard whether the board is open
    /// without holding a reference to it.
    /// </summary>
    private static bool _isOpenGuildMessageBoard = false;

    public static bool IsOpenGuildMessageBoard()
    {
        return _isOpenGuildMessageBoard;
    }

    // Send Btn Down
    public void OnClickSend()
    {
        string msg = MessageInput.value;

        // Each disabled word is replaced with four asterisks. If any replacement changed the text,
        // the message is refused rather than sent censored: the input is cleared and
        // IncludeProhibitText is shown.
        foreach (KeyValuePair<int, DisableWord> IDandData in BaseData<int, DisableWord>.Data)
        {
            msg = msg.Replace(IDandData.Value.word, "****");
        }

        if (msg.CompareTo(MessageInput.value) != 0)
        {
            MessageInput.value = string.Empty;
            MessageManager.Instance.SendMessage(SystemMessageType.IncludeProhibitText);
            return;
        }

        CurrentPlayer.SendRPCGuildSendMessage(msg);
        MessageInput.value = string.Empty;
    }

    // Notice widget Down
    public void OnClickStickyPost()
    {
        // Members are refused here, in addition to the collider state set in OnTurnOn.
        if ((int)_guildData.MemberDict[CurrentPlayer.PlayerName]["guild_pos"] == (int)global::Protocol.GuildPosition.Member)
        {
            MessageManager.Instance.SendMessage(SystemMessageType.UnableChangeClassMessage);
            return;
        }

        // Any validation result other than SUCCESS clears the input and reports prohibited text.
        int isValidString = StringValidationWB.isValidString(1, StickyPostInput.value);

        if (isValidString != (int)StringValidationWB.buildResult.SUCCESS)
        {
            StickyPostInput.value = string.Empty;
            MessageManager.Instance.SendMessage(SystemMessageType.IncludeProhibitText);
            return;
        }

        // An unchanged notice raises no dialog; a changed one opens a two-button confirm whose
        // answer comes back in InputAction.
        if (_beforeString != StickyPostInput.value)
        {
            Message2ButtonManager.Instance.Init("1122", "666", InputAction, StickyPostInput.value);
        }
    }

    /// <summary>
    /// Inspector context-menu action that installs the same block-collider click handler that
    /// OnTurnOn sets.
    /// </summary>
    [ContextMenu ("ResetSystemMessageType")]
    public void ResetSystemMessageType()
    {
        UIEventListener.Get(BlockCollider.gameObject).onClick = delegate (GameObject colliderObject)
        {
            MessageManager.Instance.SendMessage(_showMessageType);
            return;
        };
    }

    protected override void OnTurnOn()
    {
        _isOpenGuildMessageBoard = true;
        _guildData = Protocol.GuildData.Decode(MainUIMediator.Instance.PlayerGuildData);
        // Inactive children are included, since SetCellContents activates cells as it fills them.
        _messageBoardCells = MessageTable.gameObject.GetComponentsInChildren<UIClassMessageBoardBehavior>(true);
        MessageInput.value = string.Empty;
        _beforeString = _guildData.TopMessage;
        StickyPostInput.value = _guildData.TopMessage;
        // BlockCollider takes the notice's shape and the opposite state, so members who click the
        // notice get _showMessageType instead; so does a player in no class (not in MemberDict).
        StickyPostCollider.enabled = !_guildData.MemberDict.ContainsKey(CurrentPlayer.PlayerName) || (int)_guildData.MemberDict[CurrentPlayer.PlayerName]["guild_pos"] == (int)global::Protocol.GuildPosition.Member ? false : true;

        // Without a block collider, a disabled notice gets no click handler and shows no message.
        if (BlockCollider != null)
        {
            BlockCollider.enabled = !StickyPostCollider.enabled;
            BlockCollider.size = StickyPostCollider.size;
            BlockCollider.center = StickyPostCollider.center;

            UIEventListener.Get(BlockCollider.gameObject).onClick = delegate (GameObject colliderObject)
            {
                MessageManager.Instance.SendMessage(_showMessageType);
                return;
            };
        }

        // The unread count is zeroed as the board opens; the message list itself arrives later
        // through OnMessageBoardUpdate.
        CurrentPlayer.SendRPCGuildGetMessage();
        MainUIMediator.Instance.GuildUnreadMessageCount = 0;
        MainUIMediator.Instance.OnGuildMiscDataUpdate += OnGuildMiscDataUpdate;
        MainUIMediator.Instance.OnMessageBoardListUpdate += OnMessageBoardUpdate;
        // Each handler added here is removed in OnTurnOff, so reopening the board does not stack
        // subscriptions.
        MainUIMediator.Instance.OnMessageBoardCellFinishReposition += OnMessageListLoadFinish;
    }

    // Close Btn down
    protected override void OnTurnOff()
    {
        _isOpenGuildMessageBoard = false;

        MainUIMediator.Instance.OnGuildMiscDataUpdate -= OnGuildMiscDataUpdate;
        MainUIMediator.Instance.OnMessageBoardListUpdate -= OnMessageBoardUpdate;
        MainUIMediator.Instance.OnMessageBoardCellFinishReposition -= OnMessageListLoadFinish;
    }

    private void OnGuildMiscDataUpdate()
    {
        _guildData = Protocol.GuildData.Decode(MainUIMediator.Instance.PlayerGuildData);
        StickyPost.text = _guildData.TopMessage;
        StickyPostInput.defaultText = _guildData.TopMessage;
    }

    private void OnMessageListLoadFinish()
    {
        // When the mediator raises its cell-reposition event, the unread count is reset and the
        // message list is requested again.
        MainUIMediator.Instance.GuildUnreadMessageCount = 0;
        CurrentPlayer.SendRPCGuildGetMessage();
    }

    //---------------data controller----------------------
    private void OnMessageBoardUpdate(string messageList)
    {
        _guildMessageDataList = OBDATEC.Protocol.ListOfDictCodec.Decode(messageList);
        SetCellContents();
        RepositionTable();
    }

    private void RepositionTable()
    {
        // repositionNow makes the table lay out its cells; the handler added next then scrolls to
        // the end.
        MessageTable.repositionNow = true;
        MessageTable.onReposition += OnMessageUpdateFinished;
    }

    private void OnMessageUpdateFinished()
    {
        // 1 is the far end of the scroll bar, so the view shows the last cells.
        MessageScrollBar.value = 1.0f;
    }

    private void SetCellContents()
    {
        // The decoded list is reversed in place before filling, so cell 0 gets the last entry
        // received.
        _guildMessageDataList.Reverse();

        for (int i = 0; i < _guildMessageDataList.Count; ++i)
        {
            _messageBoardCells[i].gameObject.SetActive(true);
            _messageBoardCells[i].PlayerNameLabel.text = _guildMessageDataList[i]["role_name"].ToString();
            SetLabelDimenstions(_messageBoardCells[i], _guildMessageDataList[i]["message"].ToString());
        }
    }

    /// <summary>
    /// Trim-> |---| | | <-fin 
    /// label size:255 => 772 px(initial Label size) + 72 px(Resize) = 824 px
    /// </summary>
    /// <param name="messageBoardBehavior"></param>
    /// <param name="message"></param>
    private void SetLabelDimenstions(UIClassMessageBoardBehavior messageBoardBehavior, string message)
    {
        // The label first grows to the message's natural width and is then capped: the room left
        // is 823 minus the name width and both anchor offsets. For example, a 120 px name with
        // offsets of 10 and 17 leaves 676 px, so a longer message is fixed at 676 px and grows in
        // height instead.
        UILabel label = messageBoardBehavior.MessageLabel;
        label.text = message;
        label.overflowMethod = UILabel.Overflow.ResizeFreely;

        int fixSize = messageBoardBehavior.PlayerNameLabel.width;
        int leftDirFix = messageBoardBehavior.Anchor.leftAnchor.absolute;
        int rightDirFix = messageBoardBehavior.MsgSprite.rightAnchor.absolute;

        int inputMaxWidth = _messageLabelMaxWidth - (fixSize + leftDirFix + rightDirFix);

        if (label.printedSize.x >= inputMaxWidth)
        {
            label.width = inputMaxWidth;
            label.overflowMethod = UILabel.Overflow.ResizeHeight;
            // The text is set again after the width and overflow change, so the label lays out
            // under the new settings.
            label.text = message;
        }
    }
    //---------------data controller----------------------

    private void InputAction(bool result)
    {
        if (result)
        {
            // Confirming sends the new notice plus a second RPC carrying a localized text, then
            // makes the input's value the baseline for later comparisons.
            CurrentPlayer.SendRPCGuildEditTopMessage(StickyPostInput.value);
            CurrentPlayer.SendRPC((byte)15, new object[] { (byte)10, Localization.Get("SYS000417"), string.Empty });
            StickyPostInput.defaultText = StickyPostInput.value;
            _beforeString = StickyPostInput.value;
        }
        else
        {
            // Cancelling puts back the last confirmed notice in both the value and the
            // placeholder.
            StickyPostInput.value = _beforeString;
            StickyPostInput.defaultText = _beforeString;
        }
    }
}
