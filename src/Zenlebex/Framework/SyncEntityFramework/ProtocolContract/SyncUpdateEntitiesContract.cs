/*
 * Describes a message updating several entities in one view: a view type, an ID array and a
 * properties array, kept in the inherited Parameters dictionary under Param's byte keys. The
 * static constructor registers each key with its type, the byte constructor sets the code and an
 * empty dictionary, and the properties cast values in and out.
 */
using System.Collections.Generic;
using System.Linq;

namespace Zenlebex.Framework.SyncEntityFramework.ProtocolContract
{
    public class SyncUpdateEntitiesContract : Zenlebex.Framework.ProtocolContract.ProtocolContractBase<SyncUpdateEntitiesContract>, ISyncContract
    {
        #region Spec of protocol:

        public enum Param : byte
        {
            ViewType,           // int
            EntityIDArray,      // int[]
            PropertiesArray,    // Dictionary<byte, object>[]

            /// <summary>
            /// Last (3) equals the key count and sizes the dictionary; adding a member before it
            /// shifts its value.
            /// </summary>
            Last
        }

        #endregion

        /// <summary>
        /// 自動註冊序列化方法, 讓 Parameters 序列化時可以自動序列化 SyncUpdateEntitiesContract 的成員.
        /// </summary>
        static SyncUpdateEntitiesContract()
        {
            RegisterParameterInfo((byte)Param.ViewType, typeof(int));
            RegisterParameterInfo((byte)Param.EntityIDArray, typeof(int[]));
            // Each element of the properties array is itself a byte-keyed dictionary; the key is
            // registered with the whole array type.
            RegisterParameterInfo((byte)Param.PropertiesArray, typeof(Dictionary<byte, object>[]));
        }

        public SyncUpdateEntitiesContract() : base() { }
        public SyncUpdateEntitiesContract(byte code)
            : base()
        {
            this.Code = code;
            // Only this constructor creates the dictionary; the parameterless one leaves
            // Parameters to the base.
            this.Parameters = new Dictionary<byte, object>((int)Param.Last);
        }

        public override string ToString()
        {
            if (this.IsValid)
            {
                var viewType = this.ViewType;
                var entityIDArray = this.EntityIDArray;
                var propertiesArray = this.PropertiesArray;
                // Arrays show as lengths or null, e.g. {ViewType=2, EntityIDArray.Length=3,
                // PropertiesArray.Length=3}.
                return "{ViewType=" + viewType.ToString() + ", EntityIDArray.Length=" + ((null == entityIDArray) ? "null" : entityIDArray.Length.ToString()) + ", PropertiesArray.Length=" + ((null == propertiesArray) ? "null" : propertiesArray.Length.ToString()) + "}";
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
            // The key must hold a boxed int; a null value throws on unboxing.
            get { return (int)this.Parameters[(byte)Param.ViewType]; }
            set { this.Parameters[(byte)Param.ViewType] = value; }
        }

        /// <summary>
        /// EntityIDArray<int[]>
        /// </summary>
        public int[] EntityIDArray
        {
            get
            {
                var retVal = this.Parameters[(byte)Param.EntityIDArray];
                return null == retVal ? null : (int[])retVal; 
            }
            set { this.Parameters[(byte)Param.EntityIDArray] = value; }
        }

        /// <summary>
        /// PropertiesArray<Dictionary<byte, object>[]>
        /// </summary>
        public Dictionary<byte, object>[] PropertiesArray
        {
            get
            {
                var retVal = this.Parameters[(byte)Param.PropertiesArray];
                // Null passes through; any value that is not a Dictionary<byte, object>[] throws
                // InvalidCastException.
                return null == retVal ? null : (Dictionary<byte, object>[])retVal; 
            }
            set { this.Parameters[(byte)Param.PropertiesArray] = value; }
        }
        #endregion
    }
}
