/*
 * Describes a message carrying a view type and three entity arrays, all stored in the inherited
 * Parameters dictionary under the byte keys of Param. The static constructor registers each key
 * with its expected type, the byte constructor sets the message code and an empty dictionary, and
 * the typed properties cast values in and out of that dictionary.
 */
using System.Collections.Generic;
using System.Linq;

namespace Zenlebex.Framework.SyncEntityFramework.ProtocolContract
{
    public class SyncCreateEntitiesContract : Zenlebex.Framework.ProtocolContract.ProtocolContractBase<SyncCreateEntitiesContract>, ISyncContract
    {
        #region Spec of protocol:

        /// <summary>
        /// A member's numeric value is its dictionary key, counted from 0, so inserting a member
        /// renumbers every key after it, e.g. PropertiesArray would move from 3 to 4.
        /// </summary>
        public enum Param : byte
        {
            ViewType,           // int
            EntityIDArray,      // int[]
            EntityTypeArray,    // byte[]
            PropertiesArray,    // Dictionary<byte, object>[]

            /// <summary>
            /// Not a parameter: its value 4 equals the number of keys above and serves as the
            /// initial dictionary capacity.
            /// </summary>
            Last
        }

        #endregion

        /// <summary>
        /// 自動註冊序列化方法, 讓 Parameters 序列化時可以自動序列化 SyncCreateEntitiesContract 的成員.
        /// </summary>
        static SyncCreateEntitiesContract()
        {
            // Runs once per type before first use; the registered types match the casts in the
            // properties below.
            RegisterParameterInfo((byte)Param.ViewType, typeof(int));
            RegisterParameterInfo((byte)Param.EntityIDArray, typeof(int[]));
            RegisterParameterInfo((byte)Param.EntityTypeArray, typeof(byte[]));
            RegisterParameterInfo((byte)Param.PropertiesArray, typeof(Dictionary<byte, object>[]));
        }

        public SyncCreateEntitiesContract() : base() { }
        public SyncCreateEntitiesContract(byte code)
            : base()
        {
            this.Code = code;
            // The parameterless constructor leaves Parameters to the base; this one gives a fresh
            // dictionary sized for all four keys.
            this.Parameters = new Dictionary<byte, object>((int)Param.Last);
        }

        public override string ToString()
        {
            if (this.IsValid)
            {
                var viewType = this.ViewType;
                var entityIDArray = this.EntityIDArray;
                var entityTypeArray = this.EntityTypeArray;
                var propertiesArray = this.PropertiesArray;
                // Arrays are shown by length and a null array as the text null, e.g. {ViewType=1,
                // EntityIDArray.Length=2, EntityTypeArray.Length=2, PropertiesArray.Length=null}.
                return "{ViewType=" + viewType.ToString() + ", EntityIDArray.Length=" + ((null == entityIDArray) ? "null" : entityIDArray.Length.ToString()) + ", EntityTypeArray.Length=" + ((null == entityTypeArray) ? "null" : entityTypeArray.Length.ToString()) + ", PropertiesArray.Length=" + ((null == propertiesArray) ? "null" : propertiesArray.Length.ToString()) + "}";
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
            // Unboxes the stored value, so the key must hold a boxed int; a stored null throws
            // instead of yielding 0.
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
                // A stored null comes back as null; any other value must be an int[] or the cast
                // throws InvalidCastException.
                return null == retVal ? null : (int[])retVal; 
            }
            set { this.Parameters[(byte)Param.EntityIDArray] = value; }
        }

        /// <summary>
        /// EntityTypeArray<byte[]>
        /// </summary>
        public byte[] EntityTypeArray
        {
            get
            {
                var retVal = this.Parameters[(byte)Param.EntityTypeArray];
                return null == retVal ? null : (byte[])retVal;
            }
            set { this.Parameters[(byte)Param.EntityTypeArray] = value; }
        }

        /// <summary>
        /// PropertiesArray<Dictionary<byte, object>[]>
        /// </summary>
        public Dictionary<byte, object>[] PropertiesArray
        {
            get
            {
                var retVal = this.Parameters[(byte)Param.PropertiesArray];
                return null == retVal ? null : (Dictionary<byte, object>[])retVal;
            }
            set { this.Parameters[(byte)Param.PropertiesArray] = value; }
        }
        #endregion
    }
}
