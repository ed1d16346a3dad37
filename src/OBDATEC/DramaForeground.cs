/*
 * Marked obsolete as an error, so any use fails to compile; DramaDialogue is named in its place.
 */
namespace OBDATEC
{
    [System.Obsolete("Use Class DramaDialogue", true)]
    public class DramaForeground : BaseDramaActor
    {

    }
}
