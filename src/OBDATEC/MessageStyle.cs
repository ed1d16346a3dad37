/*
 * Four message display styles numbered 0 to 3, with Broadcast as the default.
 */
namespace OBDATEC
{
    public enum MessageStyle
    {
        Broadcast,
        MessageBox,
        Chat,
        ChatBroadCast,
    }
}
