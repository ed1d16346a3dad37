using UnityEngine;
using Protocol;

/// <summary>
/// This class is attach to UIClassMessageBoardCell.prefab
/// </summary>
public class UIClassMessageBoardBehavior : MonoBehaviour
{
    /// <summary>
    /// Label for the Message Content
    /// </summary>
    public UILabel MessageLabel;
    /// <summary>
    /// Label for the PlayerName
    /// </summary>
    public UILabel PlayerNameLabel;
    /// <summary>
    /// Parent Widget of Background Sprite
    /// </summary>
    public UIWidget Anchor;
    /// <summary>
    /// Background Image of the Content
    /// </summary>
    public UISprite MsgSprite;

    private void Awake()
    {
        MessageLabel.text = string.Empty;
        PlayerNameLabel.text = string.Empty;
        // Anchor and MsgSprite are resolved from the Msg_Player/Anchor/Msg_Player path, overriding
        // inspector values; a missing child throws here.
        GameObject playerMsgBoard = this.transform.Find("Msg_Player").gameObject;
        playerMsgBoard = playerMsgBoard.transform.Find("Anchor").gameObject;
        this.Anchor = playerMsgBoard.GetComponent<UIWidget>();
        playerMsgBoard = playerMsgBoard.transform.Find("Msg_Player").gameObject;
        this.MsgSprite = playerMsgBoard.GetComponent<UISprite>();
        // This offset is subtracted from the row width budget in
        // UIClassMessageBoardList.SetLabelDimenstions.
        this.MsgSprite.rightAnchor.absolute = 17;
    }
}
