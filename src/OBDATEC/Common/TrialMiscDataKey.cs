/*
 * String keys for trial skill entries, three for Warrior and two for Mage; each value equals its
 * constant's name.
 */
namespace OBDATEC.Common
{
    public static class TrialMiscDataKey
    {
        public const string TrialSkillWarriorLong  = "TrialSkillWarriorLong";
        public const string TrialSkillWarriorShort = "TrialSkillWarriorShort";
        public const string TrialSkillWarriorGreat = "TrialSkillWarriorGreat";
        public const string TrialSkillMageStaff    = "TrialSkillMageStaff";
        public const string TrialSkillMageStick    = "TrialSkillMageStick";
    }
}
