/// <summary>
/// Whether a business screen (an NPC menu, a dialog that stands for one) is open over the game.
/// The smallest version, for the dialogs that open and close it; the NPC menu itself is not here.
/// </summary>
public partial class BusinessMenu
{
    public static bool IsOpen { get; private set; }

    public static void SetOpen()
    {
        IsOpen = true;
    }

    public static void Close()
    {
        IsOpen = false;
    }
}
