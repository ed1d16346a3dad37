/*
 * Holds a single string key whose value equals its own name.
 */
namespace OBDATEC.Common
{
    public static class TutorialMiscDataKey
    {
        public const string TutorialPara = "TutorialPara";
    }
}
