/*
 * Describes a message updating one entity in one view: a view type, an entity ID and one
 * byte-keyed property dictionary, stored in the inherited Parameters dictionary under Param's
 * keys. The static constructor registers their types, and the properties cast values in and out of
 * the dictionary directly.
 */
using System.Collections.Generic;
using System.Linq;

namespace Zenlebex.Framework.SyncEntityFramework.ProtocolContract
{
    public class SyncUpdateEntityContract : Zenlebex.Framework.ProtocolContract.ProtocolContractBase<SyncUpdateEntityContract>, ISyncContract
    {
        #region Spec of protocol:

        public enum Param : byte
        {
            ViewType,           // int
            EntityID,           // int
            Properties,         // Dictionary<byte, object>

            /// <summary>
            /// Last (3) counts the keys and is the dictionary capacity.
            /// </summary>
            Last
        }

        #endregion

        /// <summary>
        /// 自動註冊序列化方法, 讓 Parameters 序列化時可以自動序列化 SyncUpdateEntityContract 的成員.
        /// </summary>
        static SyncUpdateEntityContract()
        {
            RegisterParameterInfo((byte)Param.ViewType, typeof(int));
            RegisterParameterInfo((byte)Param.EntityID, typeof(int));
            RegisterParameterInfo((byte)Param.Properties, typeof(Dictionary<byte, object>));
        }

        public SyncUpdateEntityContract() : base() { }
        public SyncUpdateEntityContract(byte code)
            : base()
        {
            this.Code = code;
            // Fresh dictionary sized for the three keys; the parameterless constructor does not
            // create one here.
            this.Parameters = new Dictionary<byte, object>((int)Param.Last);
        }

        public override string ToString()
        {
            if (this.IsValid)
            {
                var viewType = this.ViewType;
                var entityID = this.EntityID;
                var properties = this.Properties;
                // Properties is shown by its entry count, e.g. {ViewType=1, EntityID=7,
                // Properties.Count=4}.
                return "{ViewType=" + viewType.ToString() + ", EntityID=" + entityID.ToString() + ", Properties.Count=" + properties.Count.ToString() + "}";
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
            // Both int properties unbox directly; a null stored value throws.
            get { return (int)this.Parameters[(byte)Param.EntityID]; }
            set { this.Parameters[(byte)Param.EntityID] = value; }
        }

        /// <summary>
        /// <byte, object>
        /// </summary>
        public Dictionary<byte, object> Properties
        {
            // This getter casts without a null test; a stored null still comes back as null, since
            // a reference cast allows it.
            get { return (Dictionary<byte, object>)this.Parameters[(byte)Param.Properties]; }
            set { this.Parameters[(byte)Param.Properties] = value; }
        }
        #endregion
    }
}
