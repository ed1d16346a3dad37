/*
 * Describes a message for removing several entities from one view: a view type and an ID array
 * kept in the inherited Parameters dictionary under Param's byte keys, registered with their types
 * by the static constructor and read or written through the typed properties.
 */
using System.Collections.Generic;
using System.Linq;

namespace Zenlebex.Framework.SyncEntityFramework.ProtocolContract
{
    public class SyncRemoveEntitiesContract : Zenlebex.Framework.ProtocolContract.ProtocolContractBase<SyncRemoveEntitiesContract>, ISyncContract
    {
        #region Spec of protocol:

        public enum Param : byte
        {
            ViewType,       //int
            EntityIDArray,  //int[]

            /// <summary>
            /// Last (2) counts the keys above and is used as the dictionary capacity, not as a
            /// parameter.
            /// </summary>
            Last
        }

        #endregion

        /// <summary>
        /// 自動註冊序列化方法, 讓 Parameters 序列化時可以自動序列化 SyncRemoveEntitiesContract 的成員.
        /// </summary>
        static SyncRemoveEntitiesContract()
        {
            RegisterParameterInfo((byte)Param.ViewType, typeof(int));
            RegisterParameterInfo((byte)Param.EntityIDArray, typeof(int[]));
        }

        public SyncRemoveEntitiesContract() : base() { }
        public SyncRemoveEntitiesContract(byte code)
            : base()
        {
            this.Code = code;
            // The parameterless constructor does not create Parameters here; this one does, sized
            // for both keys.
            this.Parameters = new Dictionary<byte, object>((int)Param.Last);
        }

        public override string ToString()
        {
            if (this.IsValid)
            {
                var viewType = this.ViewType;
                var entityIDArray = this.EntityIDArray;
                // Prints the array's length, or null for a missing array, e.g. {ViewType=0,
                // EntityIDArray.Length=5}.
                return "{ViewType=" + viewType.ToString() + ", EntityIDArray.Length=" + ((null == entityIDArray) ? "null" : entityIDArray.Length.ToString()) + "}";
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
            // Unboxing means the key must hold an int; a stored null throws.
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
                // Null passes through; a non-null value of another type throws
                // InvalidCastException.
                return null == retVal ? null : (int[])retVal; 
            }
            set { this.Parameters[(byte)Param.EntityIDArray] = value; }
        }
        #endregion
    }
}
