namespace OBDATEC.Common
{
    /// <summary>
    /// One tip of a loading page (LoadingPageTipData.Tips): the talker texture with its offset and
    /// mirroring, and the title and text keys.
    /// </summary>
    public class LoadingTip
    {
        public int TextureID;
        public float ShiftX;
        public float ShiftY;
        public bool TextureMirroring;
        public string Title;
        public string TipContent;
    }
}
