/*
 * Two wire contracts for synchronised entities: one carries a remote call on an entity, the other
 * the creation of an entity with its properties. Each class registers a type for every parameter
 * slot in its static constructor and keeps the values in the inherited byte-keyed Parameters
 * dictionary. Typed properties cast values into and out of that dictionary. Both expose ViewType
 * through ISyncContract, so callers can route either contract by view without knowing which one it
 * is.
 */
using System.Collections.Generic;
using System.Linq;
using Zenlebex.Framework.ProtocolContract;
using Zenlebex.Framework.SyncEntityFramework;

namespace Zenlebex.Framework.SyncEntityFramework.ProtocolContract
{
    /// <summary>
    /// Lets code read or set the view a contract belongs to without knowing the concrete contract;
    /// both classes below implement it over slot 0.
    /// </summary>
    public interface ISyncContract
    {
        int ViewType { get; set; }
    }

    public class SyncEntityRPCContract : ProtocolContractBase<SyncEntityRPCContract>, ISyncContract
    {
        /// <summary>
        /// Slot keys in the Parameters dictionary; Last is not a parameter but the slot count, 4,
        /// used to size the dictionary.
        /// </summary>
        public enum Param : byte
        {
            ViewType = 0,
            EntityID,
            FunctionID,
            FunctionParameters,
            Last,
        }

        /// <summary>
        /// Runs once before the first instance is made or a static member is used. The types it
        /// registers (int, int, byte, object[]) match the casts in the properties below.
        /// </summary>
        static SyncEntityRPCContract()
        {
            RegisterParameterInfo((byte)Param.ViewType, typeof(int), Param.ViewType.ToString());
            RegisterParameterInfo((byte)Param.EntityID, typeof(int), Param.EntityID.ToString());
            RegisterParameterInfo((byte)Param.FunctionID, typeof(byte), Param.FunctionID.ToString());
            RegisterParameterInfo((byte)Param.FunctionParameters, typeof(object[]), Param.FunctionParameters.ToString());
        }

        public SyncEntityRPCContract()
        {
        }

        /// <summary>
        /// Sets the code and creates a dictionary presized to (int)Param.Last, which is 4, one
        /// entry for each slot from ViewType to FunctionParameters. The parameterless constructor
        /// leaves both to the base class.
        /// </summary>
        public SyncEntityRPCContract(byte code)
        {
            Code = code;
            Parameters = new Dictionary<byte, object>((int)Param.Last);
        }

        /// <summary>
        /// Reads the properties only when IsValid, because each getter casts a stored value. A null
        /// parameter array prints as "null" in place of a length.
        /// </summary>
        public override string ToString()
        {
            if (IsValid)
            {
                int vt = this.ViewType;
                int ei = this.EntityID;
                byte fi = this.FunctionID;
                object[] fp = this.FunctionParameters;

                return string.Format("{{ViewType={0}, EntityID={1}, FunctionID={2}, FunctionParameters.Length={3}}}",
                    vt.ToString(), ei.ToString(), fi.ToString(), (fp == null) ? "null" : fp.Length.ToString());

            }
            else
            {
                return "{Invalid}";
            }
        }

        public int ViewType
        {
            // This is an unboxing cast, so the stored object must be a boxed int; a value stored
            // as another numeric type throws InvalidCastException.
            get { return (int)this.Parameters[(byte)Param.ViewType]; }
            set { this.Parameters[(byte)Param.ViewType] = value; }
        }

        public int EntityID
        {
            get { return (int)this.Parameters[(byte)Param.EntityID]; }
            set { this.Parameters[(byte)Param.EntityID] = value; }
        }

        public byte FunctionID
        {
            get { return (byte)this.Parameters[(byte)Param.FunctionID]; }
            set { this.Parameters[(byte)Param.FunctionID] = value; }
        }

        public object[] FunctionParameters
        {
            get
            {
                // A null entry comes back as null; any other value must be an object[] or the cast
                // throws.
                object m = this.Parameters[(byte)Param.FunctionParameters];
                if (m != null)
                {
                    return (object[])m;
                }

                return null;
            }

            set { this.Parameters[(byte)Param.FunctionParameters] = value; }
        }

    }

    public class SyncCreateEntityContract : ProtocolContractBase<SyncCreateEntityContract>, ISyncContract
    {
        /// <summary>
        /// Same layout as the RPC slots, with ViewType at key 0 in both contracts.
        /// </summary>
        public enum Param : byte
        {
            ViewType = 0,
            EntityID,
            EntityType,
            Properties,
            Last,
        }

        /// <summary>
        /// Unlike the RPC contract, no name argument is passed here. Properties is its own
        /// byte-keyed dictionary nested inside Parameters.
        /// </summary>
        static SyncCreateEntityContract()
        {
            RegisterParameterInfo((byte)Param.ViewType, typeof(int));
            RegisterParameterInfo((byte)Param.EntityID, typeof(int));
            RegisterParameterInfo((byte)Param.EntityType, typeof(byte));
            RegisterParameterInfo((byte)Param.Properties, typeof(Dictionary<byte, object>));
        }

        public SyncCreateEntityContract()
        {
        }

        public SyncCreateEntityContract(byte code)
        {
            Code = code;
            Parameters = new Dictionary<byte, object>((int)Param.Last);
        }

        /// <summary>
        /// Builds the summary from the four typed getters, so each slot must hold its registered
        /// type; an example result is {ViewType=1, EntityID=42, EntityType=3, Properties.Count=2}.
        /// </summary>
        public override string ToString()
        {
            if (IsValid)
            {
                int vt = this.ViewType;
                int ei = this.EntityID;
                byte et = this.EntityType;
                Dictionary<byte, object> props = this.Properties;
                string str = string.Format("{{ViewType={0}, EntityID={1}, EntityType={2}, Properties.Count={3}}}",
                    vt.ToString(), ei.ToString(), et.ToString(), props.Count.ToString());

                return str;
            }
            else
            {
                return "{Invalid}";
            }
        }

        public int ViewType
        {
            get { return (int)this.Parameters[(byte)Param.ViewType]; }
            set { this.Parameters[(byte)Param.ViewType] = value; }
        }

        public int EntityID
        {
            get { return (int)this.Parameters[(byte)Param.EntityID]; }
            set { this.Parameters[(byte)Param.EntityID] = value; }
        }

        public byte EntityType
        {
            get { return (byte)this.Parameters[(byte)Param.EntityType]; }
            set { this.Parameters[(byte)Param.EntityType] = value; }
        }

        public Dictionary<byte, object> Properties
        {
            // Returns the stored dictionary itself, not a copy, so changes made through the result
            // change this contract's parameters.
            get { return (Dictionary<byte, object>)this.Parameters[(byte)Param.Properties]; }
            set { this.Parameters[(byte)Param.Properties] = value; }
        }
    }
}
