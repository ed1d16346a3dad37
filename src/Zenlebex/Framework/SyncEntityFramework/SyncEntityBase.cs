/*
 * Holds the per-type conversion tables shared by all synced entities, along with the property
 * handling that every entity has. The static constructor fills the comparer, serializer and
 * deserializer tables by reflecting over attributed static methods, and the Register methods can
 * add more entries later. The Get methods look entries up by type and return null when none is
 * registered. For each entity, PropUpdaterTable maps property IDs to EntityPropUpdaters, whose
 * change handlers are managed here, while UpdateTable collects the serialized values of changed
 * properties. GetAllSerializedProps and SetSerializedProps move whole property sets out of and
 * into the entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Zenlebex.Framework.Logging;


namespace Zenlebex.Framework.SyncEntityFramework
{
    public abstract class SyncEntityBase : TreeUpdaterBase
    {
        // Static Members
        // -----------------------------------------------------------------------//
        internal static Dictionary<Type, SyncPropComparer> ComparerTable { get; private set; }
        internal static Dictionary<Type, SyncPropSerializer> SerializerTable { get; private set; }
        internal static Dictionary<Type, SyncPropDeserializer> DeserializerTable { get; private set; }
        /// <summary>
        /// Each table is keyed by the Type named in the method's attribute, and methods without the
        /// attribute are ignored. The first method found for a type wins; later ones are logged and
        /// skipped.
        /// </summary>
        static SyncEntityBase()
        {
            object[] attrs;

            MethodInfo[] allComparer = typeof(SyncPropComparerCollection).GetMethods(BindingFlags.Public | BindingFlags.Static);
            SyncEntityBase.ComparerTable = new Dictionary<Type, SyncPropComparer>(allComparer == null ? 0 : allComparer.Length);
            if (allComparer != null && allComparer.Length > 0)
            {
                foreach (MethodInfo method in allComparer)
                {
                    attrs = method.GetCustomAttributes(typeof(PropComparerAttribute), false);
                    if (attrs != null && attrs.Length > 0)
                    {
                        PropComparerAttribute attr = (PropComparerAttribute)attrs[0];
                        if (SyncEntityBase.ComparerTable.ContainsKey(attr.Type))
                        {
                            CommonLogger.Warn("[SyncEntityBase.(static+)] ComparerTable 重複註冊! Type=" + attr.Type.ToString());
                            continue;
                        }
                        // Because throwOnBindFailure is false, a method whose signature doesn't
                        // fit the delegate yields null instead of throwing. That null is stored,
                        // so GetComparer returns null for the type, the same as for an
                        // unregistered type.
                        SyncEntityBase.ComparerTable.Add(attr.Type, (SyncPropComparer)Delegate.CreateDelegate(typeof(SyncPropComparer), method, false));
                    }
                }
            }

            MethodInfo[] allSerializer = typeof(SyncPropSerializerCollection).GetMethods(BindingFlags.Public | BindingFlags.Static);
            SyncEntityBase.SerializerTable = new Dictionary<Type, SyncPropSerializer>(allSerializer == null ? 0 : allSerializer.Length);
            if (allSerializer != null && allSerializer.Length > 0)
            {
                foreach (MethodInfo method in allSerializer)
                {
                    attrs = method.GetCustomAttributes(typeof(PropSerializerAttribute), false);
                    if (attrs != null && attrs.Length > 0)
                    {
                        PropSerializerAttribute attr = (PropSerializerAttribute)attrs[0];
                        if (SyncEntityBase.SerializerTable.ContainsKey(attr.Type))
                        {
                            CommonLogger.Warn("[SyncEntityBase.(static+)] SerializerTable 重複註冊! Type=" + attr.Type.ToString());
                            continue;
                        }
                        SyncEntityBase.SerializerTable.Add(attr.Type, (SyncPropSerializer)Delegate.CreateDelegate(typeof(SyncPropSerializer), method, false));
                    }
                }
            }

            MethodInfo[] allDeserializer = typeof(SyncPropDeserializerCollection).GetMethods(BindingFlags.Public | BindingFlags.Static);
            SyncEntityBase.DeserializerTable = new Dictionary<Type, SyncPropDeserializer>(allDeserializer == null ? 0 : allDeserializer.Length);
            if (allDeserializer != null && allDeserializer.Length > 0)
            {
                foreach (MethodInfo method in allDeserializer)
                {
                    attrs = method.GetCustomAttributes(typeof(PropDeserializerAttribute), false);
                    if (attrs != null && attrs.Length > 0)
                    {
                        PropDeserializerAttribute attr = (PropDeserializerAttribute)attrs[0];
                        if (SyncEntityBase.DeserializerTable.ContainsKey(attr.Type))
                        {
                            CommonLogger.Warn("[SyncEntityBase.(static+)] DeserializerTable 重複註冊! Type=" + attr.Type.ToString());
                            continue;
                        }
                        SyncEntityBase.DeserializerTable.Add(attr.Type, (SyncPropDeserializer)Delegate.CreateDelegate(typeof(SyncPropDeserializer), method, false));
                    }
                }
            }

            // Only the counts of the two tables are compared, not which types each one holds.
            if (SyncEntityBase.SerializerTable.Count != SyncEntityBase.DeserializerTable.Count)
                CommonLogger.Warn("[SyncEntityBase.(static+)] SerializerTable DeserializerTable 註冊數量不同!");
        }

        /// <summary>
        /// Returns false without replacing anything when the type already has a comparer; a null
        /// comparer is accepted.
        /// </summary>
        public static bool RegisterComparer(Type type, SyncPropComparer comparer)
        {
            if (SyncEntityBase.ComparerTable.ContainsKey(type)) return false;
            SyncEntityBase.ComparerTable.Add(type, comparer);
            return true;
        }
        /// <summary>
        /// Serializer and deserializer are registered as a pair. Both must be non-null and the type
        /// must be absent from both tables; otherwise nothing is added.
        /// </summary>
        public static bool RegisterSerializer(Type type, SyncPropSerializer serializer, SyncPropDeserializer deserializer)
        {
            if (serializer == null || deserializer == null) return false;
            if (SyncEntityBase.SerializerTable.ContainsKey(type)) return false;
            if (SyncEntityBase.DeserializerTable.ContainsKey(type)) return false;
            SyncEntityBase.SerializerTable.Add(type, serializer);
            SyncEntityBase.DeserializerTable.Add(type, deserializer);
            return true;
        }
        /// <summary>
        /// An unregistered type gives null.
        /// </summary>
        internal static SyncPropComparer GetComparer(Type type)
        {
            SyncPropComparer res;
            SyncEntityBase.ComparerTable.TryGetValue(type, out res);
            return res;
        }
        internal static SyncPropSerializer GetSerializer(Type type)
        {
            SyncPropSerializer res;
            SyncEntityBase.SerializerTable.TryGetValue(type, out res);
            return res;
        }
        internal static SyncPropDeserializer GetDeserializer(Type type)
        {
            SyncPropDeserializer res;
            SyncEntityBase.DeserializerTable.TryGetValue(type, out res);
            return res;
        }
        // -----------------------------------------------------------------------//
    


        internal bool IsFirstSetter = true;

        // Public Methods
        public abstract bool InvokePropertyChangeHandler(byte propID);
        protected abstract void SetPropOutOfDate(byte propID, bool invokeChangeHandler);
        public abstract void SendRPC(byte funcID, params object[] param);
        public abstract void SendRPC(bool callback, byte funcID, params object[] param);


        internal abstract void SetSyncView(object view);
        internal abstract EntityPropUpdater GetPropUpdater(byte propID);

        public void AddPropertyChangeHandler(byte propID, Action<byte, object> handler)
        {
            // Unknown property IDs are ignored. Handlers are multicast, so each added handler runs
            // every time SetSerializedValue writes the property.
            EntityPropUpdater updater = this.GetPropUpdater(propID);
            if (updater != null)
                if (updater.ChangeHandler == null) updater.ChangeHandler = handler;
                else updater.ChangeHandler += handler;
        }
        public void RemovePropertyChangeHandler(byte propID, Action<byte, object> handler)
        {
            EntityPropUpdater updater = this.GetPropUpdater(propID);
            // Removes one occurrence of the handler; removing a handler that was never added
            // leaves the others in place.
            if (updater != null && updater.ChangeHandler != null) updater.ChangeHandler -= handler;
        }
        /// <summary>
        /// Drops every handler for that one property.
        /// </summary>
        public void RemovePropertyChangeHandler(byte propID)
        {
            EntityPropUpdater updater = this.GetPropUpdater(propID);
            if (updater != null) updater.ChangeHandler = null;
        }
        /// <summary>
        /// Drops the handlers on all properties.
        /// </summary>
        public void RemovePropertyChangeHandler()
        {
            foreach (EntityPropUpdater updater in this.PropUpdaterTable.Values)
                updater.ChangeHandler = null;
        }

        public abstract void Remove();
        public abstract void Destroy();

        // Protected Methods
        protected void SetPropOutOfDate(byte propID)
        {
            this.SetPropOutOfDate(propID, false);
        }

        // Internal Methods
        internal Dictionary<byte, object> GetAllSerializedProps()
        {
            // new Dictionary<codeType VS dataType>(initCapacity)
            Dictionary<byte, object> res = new Dictionary<byte, object>(this.PropUpdaterTable.Count);
            // Collects each property's current field value, run through its serializer if it has
            // one, keyed by property ID. The filter sends this snapshot with its create messages.
            foreach (KeyValuePair<byte, EntityPropUpdater> entry in this.PropUpdaterTable)
                res.Add(entry.Key, entry.Value.GetSerializedValue());
            return res;
        }
        /// <summary>
        /// Unknown property IDs are skipped. When dontSetOutOfDate is false, each property is also
        /// marked for the next update pass; otherwise any value queued for it is dropped.
        /// </summary>
        internal virtual void SetSerializedProps(Dictionary<byte, object> serializedProps, bool dontSetOutOfDate)
        {
            EntityPropUpdater updater;
            foreach (KeyValuePair<byte, object> entry in serializedProps)
            {
                updater = this.GetPropUpdater(entry.Key);
                if (updater == null) continue;
                updater.SetSerializedValue(entry.Value);
                // A value that SetSerializedValue rejects for its type is still marked, or still
                // has its queued entry dropped. SetSerializedValue leaves the updater's last
                // synced value unchanged, so a marked property whose new value differs from that
                // value is queued into UpdateTable on the next pass.
                if (!dontSetOutOfDate) updater.NeedUpdate();
                else this.UpdateTable.Remove(entry.Key);
            }
        }
        internal void Update()
        {
            this.UpdateTree();
        }


        /// <summary>
        /// Maps each property ID to its updater; handler removal and GetAllSerializedProps iterate
        /// this table.
        /// </summary>
        internal Dictionary<byte, EntityPropUpdater> PropUpdaterTable;
        public int EntityID { get; internal set; }
        public byte EntityType { get; internal set; }
        /// <summary>
        /// Maps property IDs to the serialized values of properties that changed since they were
        /// last synced; EntityPropUpdater.OnAfterTreeUpdated writes these entries.
        /// </summary>
        internal Dictionary<byte, object> UpdateTable { get; set; }



        /// <summary>
        /// Empty by default.
        /// </summary>
        protected virtual void OnDestroyed()
        {
        }
    }
}
