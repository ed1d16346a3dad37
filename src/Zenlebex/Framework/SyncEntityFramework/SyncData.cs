/*
 * Each synced field of an entity gets an EntityPropUpdater, which reads and writes that field by
 * reflection using the comparer, serializer and deserializer stored in its EntityPropInfo.
 * Incoming values go through SetSerializedValue, which writes the field and notifies
 * ChangeHandler. Outgoing changes are found in OnAfterTreeUpdated, which compares the field with
 * the last synced value and queues the serialized value in the entity's UpdateTable under the
 * property key.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Zenlebex.Framework.SyncEntityFramework
{
    internal sealed class EntityPropInfo
    {
        public FieldInfo Info;
        public SyncPropComparer Comparer;
        public SyncPropSerializer Serializer;
        public SyncPropDeserializer Deserializer;

        /// <summary>
        /// Extra argument handed to Comparer together with the old and new values.
        /// </summary>
        public object Delta;
    }

    internal class RPCMethodInfo
    {
        public MethodInfo Info;
        public Type[] ArgsType;
        public SyncPropSerializer[] SerializerArray;
        public SyncPropDeserializer[] DeserializerArray;
    }

    internal sealed class EntityPropUpdater : TreeUpdaterBase
    {
        public EntityPropInfo PropInfo { get; private set; }

        private readonly SyncEntityBase _entity;
        private readonly byte _key;
        /// <summary>
        /// Value last queued for sending. It starts as the field value at construction and is
        /// changed only by OnAfterTreeUpdated, never by incoming values.
        /// </summary>
        private object _syncedValue;

        public Action<byte, object> ChangeHandler;

        public EntityPropUpdater(SyncEntityBase entity, byte key, EntityPropInfo propInfo) : base(entity)
        {
            this._entity = entity;
            this._key = key;
            this._syncedValue = propInfo.Info.GetValue(this._entity);
            this.PropInfo = propInfo;
        }

        public void SetSerializedValue(object value)
        {
            if (this.PropInfo.Deserializer != null) value = this.PropInfo.Deserializer(value);
            // The deserialized value must have exactly the field's type, so a value of a derived
            // type is rejected; null is rejected for value-type fields but allowed for reference
            // fields.
            if ((value == null && this.PropInfo.Info.FieldType.IsValueType) || (value != null && value.GetType() != this.PropInfo.Info.FieldType))
            {
                Zenlebex.Framework.Logging.CommonLogger.Warn("[EntityPropUpdater.SetSerializedValue] Wrong value type! valueType=" + (value == null ? "null" : value.GetType().ToString()) + " fieldType=" + this.PropInfo.Info.FieldType.ToString());
                return;
            }
            this.PropInfo.Info.SetValue(this._entity, value);

            if (this.ChangeHandler != null) this.ChangeHandler(this._key, value);
        }

        public void NeedUpdate()
        {
            this.SetOutOfDate();
        }

        public object GetSerializedValue()
        {
            object value = this.PropInfo.Info.GetValue(this._entity);
            if (this.PropInfo.Serializer != null) value = this.PropInfo.Serializer(value);
            return value;
        }

        protected override void OnAfterTreeUpdated()
        {
            object value = this.PropInfo.Info.GetValue(this._entity);
            // 基本值 有Operator覆載無"=", 所以值一样(==,!=)時先作快速判斷以提高效率
            // 有Comparer時直接Skip IfTrue判斷以提高效率
            if (this.PropInfo.Info.FieldType.IsValueType && value.Equals(this._syncedValue)) return;
            // A comparer returning true means the change is treated as no change. A reference-type
            // field with no comparer is queued every time this runs.
            if (this.PropInfo.Comparer != null && this.PropInfo.Comparer(this._syncedValue, value, this.PropInfo.Delta)) return;

            // 值不相同
            this._entity.UpdateTable[this._key] = (this.PropInfo.Serializer == null) ? value : this.PropInfo.Serializer(value);
            this._syncedValue = value;
        }
    }
}
