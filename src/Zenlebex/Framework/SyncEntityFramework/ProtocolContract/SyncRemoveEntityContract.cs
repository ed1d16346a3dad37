/*
 * Describes a message removing one entity from one view, holding two ints under Param's byte keys
 * in the inherited Parameters dictionary; the static constructor registers both as int and the
 * properties unbox them directly.
 */
using System.Collections.Generic;
using System.Linq;

namespace Zenlebex.Framework.SyncEntityFramework.ProtocolContract
{
    public class SyncRemoveEntityContract : Zenlebex.Framework.ProtocolContract.ProtocolContractBase<SyncRemoveEntityContract>, ISyncContract
    {
        #region Spec of protocol:

        public enum Param : byte
        {
            ViewType,       //int
            EntityID,       //int

            /// <summary>
            /// Last (2) is the key count, used as the dictionary capacity, not a parameter.
            /// </summary>
            Last
        }

        #endregion

        /// <summary>
        /// 自動註冊序列化方法, 讓 Parameters 序列化時可以自動序列化 SyncRemoveEntityContract 的成員.
        /// </summary>
        static SyncRemoveEntityContract()
        {
            RegisterParameterInfo((byte)Param.ViewType, typeof(int));
            RegisterParameterInfo((byte)Param.EntityID, typeof(int));
        }

        public SyncRemoveEntityContract() : base() { }
        public SyncRemoveEntityContract(byte code)
            : base()
        {
            this.Code = code;
            // Fresh dictionary sized for both keys; the parameterless constructor does not create
            // one here.
            this.Parameters = new Dictionary<byte, object>((int)Param.Last);
        }

        public override string ToString()
        {
            if (this.IsValid)
            {
                var viewType = this.ViewType;
                var entityID = this.EntityID;
                // Both properties are unboxed here, so a valid message needs both keys set to
                // ints, e.g. {ViewType=1, EntityID=42}.
                return "{ViewType=" + viewType.ToString() + ", EntityID=" + entityID.ToString() + "}";
            }
            else
                return "{Invalid}";
        }

        #region Fast access properties:
        /// <summary>
        /// ViewType<int>
        /// </summary>
        public int ViewType
        {
            get { return (int)this.Parameters[(byte)Param.ViewType]; }
            set { this.Parameters[(byte)Param.ViewType] = value; }
        }

        /// <summary>
        /// EntityID<int>
        /// </summary>
        public int EntityID
        {
            // A null stored value throws on unboxing rather than returning 0.
            get { return (int)this.Parameters[(byte)Param.EntityID]; }
            set { this.Parameters[(byte)Param.EntityID] = value; }
        }
        #endregion
    }
}
