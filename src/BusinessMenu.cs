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

    /// <summary>
    /// Closes an open business menu and shows the battle UI (the HUD) again; CloseNotTurnOnBattle
    /// leaves it as it is.
    /// </summary>
    public static void Close()
    {
        if (IsOpen)
        {
            IsOpen = false;
            Zenlebex.Framework.UserInputManager.Instance.UIEvent.UIVisiable(0, true, "BusinessMenu.Close");
        }
    }
}
