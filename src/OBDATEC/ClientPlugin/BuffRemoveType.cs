using OBDATEC.Common;

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// How a buff is handled on death, logout and level change, read from its table row.
    /// </summary>
    public sealed class BuffRemoveType : BaseBuff
    {
        private BuffMainData _data;

        public BuffRemoveType(BuffMainData data)
        {
            _data = data;
        }

        public override int BuffProcessType(CheckBuffType type)
        {
            if (type == CheckBuffType.Duration)
                return base.BuffProcessType(type);
            return int.Parse(_data.BuffData[(int)BuffMainDataParam.DeathHandle + (int)type]);
        }
    }
}
