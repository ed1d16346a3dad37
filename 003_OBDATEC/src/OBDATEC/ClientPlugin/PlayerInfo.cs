namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// The main player's entity on the client. This is the ui branch's smallest version, only so
    /// that the mediators can name their owner; the login branch writes the real class.
    /// </summary>
    public class PlayerInfo
    {
    }
}
