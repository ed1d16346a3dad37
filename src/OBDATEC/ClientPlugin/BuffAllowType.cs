/*
 * Stores the buff's data and the character it applies to, as passed to the constructor; the class
 * adds no behavior beyond holding them.
 */
using OBDATEC.Common;

namespace OBDATEC.ClientPlugin
{
    public sealed class BuffAllowType : BaseBuff
    {
        private ICharacterBase _character;
        private BuffMainData _data;

        public BuffAllowType(BuffMainData data, ICharacterBase character)
        {
            _data = data;
            _character = character;
        }
    }
}
