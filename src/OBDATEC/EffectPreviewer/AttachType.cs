/*
 * Attachment target for effects; Caster is 0, so it is the default.
 */
namespace OBDATEC.EffectPreviewer
{
    public enum AttachType
    {
        Caster,
        Target
    }
}
