/*
 * Column positions for a mob's main data row, numbered implicitly from 0 in declaration order, so
 * NpcId is 0, MobName is 1, and each later member is one more than the member before it, blank
 * lines included.
 */
namespace OBDATEC.Common
{
    public enum MobMainDataIndex
    {
        NpcId,
        MobName,
        NpcType,
        Faction,
        ModelId,
        Size,
        ObjCtrl,
        MobTargetLocalizeID,
        HitSVEnergy,
        KillSVEnergy,
        HP_MAX_P,
        SP_MAX_P,
        ATK_LIGHT_P,
        ATK_DARK_P,
        DEF_LIGHT_P,
        DEF_DARK_P,

        MoveSpeed,
        CRITICAL,
        ResistOfFire,
        ResistOfWater,
        ResistOfIce,
        ResistOfEarth,
        ResistOfElec,
        ResistOfWind,

        BornSkill,
        SkillFeatures,

        ViewDist,
        ChaseDistLBound,
        ChaseDistUBound,
        ChaseRange,
        PassiveHelpPartner,
        Behavior,
        FightAiId,
        ImmunityBack,
        ImmunityRoot,
        ImmunitySilence,
        ImmunityStun,
        ImmunityStrengthen,
        ImmunityTaunt,
        ImmunityDOT,
        ImmunityReduceAttr,
        Scale,
        Height,
        MobType,
        GenMobEffec,
        DeadMobEffec,
        DestroyMobEffec,

        /// <summary>
        /// Count is not a column. With implicit numbering it equals the number of members above it,
        /// 47 here (16 + 8 + 2 + 21), so it can size a row array or bound a loop. Inserting a
        /// member anywhere shifts every later index and Count.
        /// </summary>
        Count,
    }
}
