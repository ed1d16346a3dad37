/*
 * Gives each concrete entity type T a reflection-built registry of synchronized fields marked with
 * EntityPropAttribute and remote-callable methods marked with EntityRPCAttribute, built once per
 * closed generic type and shared by all its instances. Each instance lazily wraps registered
 * fields in EntityPropUpdater objects, queues their serialized values in UpdateTable and hands
 * them to its attached view after a tree update. Outgoing RPC arguments are checked and serialized
 * against the registry and kept in RPCCacheList until SetSyncView attaches a view; incoming calls
 * are deserialized, checked again and invoked by reflection. A set of array helpers builds new
 * arrays for appending, removing, subtracting, intersecting and splitting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Zenlebex.Framework.Logging;

namespace Zenlebex.Framework.SyncEntityFramework
{
    /// <summary>
    /// The static constructor reflects over T rather than over an instance's runtime type, so the
    /// registry holds the marked members of T.
    /// </summary>
    public abstract class SyncEntityBase<T, TPeer, TView> : SyncEntityBase<TPeer>
        where T : SyncEntityBase
        where TPeer : class, ISyncPeer<TPeer>
        where TView : SyncViewBase<TPeer>
    {
        #region Static public:

        /// <summary>
        /// Each closed generic type runs this once and gets its own pair of tables. The scans use
        /// Instance | Public | NonPublic, so static members are skipped and private members
        /// declared on base classes of T are not returned by reflection.
        /// </summary>
        static SyncEntityBase()
        {
            var typeofT = typeof(T);

            {
                FieldInfo[] fieldInfoArray = typeofT.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                _entityPropInfoTable = new Dictionary<byte, EntityPropInfo>(fieldInfoArray == null ? 0 : fieldInfoArray.Length);

                if (fieldInfoArray != null && fieldInfoArray.Length > 0)
                {
                    foreach (var fi in fieldInfoArray)
                    {
                        // 過濾掉屬性中, 不是 EntityPropAttribute 的...
                        var attributeArray = fi.GetCustomAttributes(typeof(EntityPropAttribute), false);
                        if (attributeArray == null || attributeArray.Length == 0)
                            continue;

                        // ..並把 EntityPropAttribute 取出來...
                        var propAttr = attributeArray[0] as EntityPropAttribute;

                        // ..如果他的 ID 不存在於字典中, 就將他新增到字典中.
                        if (_entityPropInfoTable.ContainsKey(propAttr.ID))
                        {
                            // On a duplicate ID the entry already in the table is kept and this
                            // field is ignored; which field wins depends on reflection's field
                            // order, which is not guaranteed.
                            CommonLogger.Warn("[SyncEntityBase<" + typeofT.ToString() + ">.(static+)] Prop 重複註冊! propID=" + propAttr.ID.ToString());
                        }
                        else
                        {
                            var entityPropInfo = new EntityPropInfo();
                            entityPropInfo.Info = fi;
                            entityPropInfo.Delta = propAttr.Delta;
                            entityPropInfo.Comparer = GetComparer(fi.FieldType);
                            entityPropInfo.Serializer = GetSerializer(fi.FieldType);
                            entityPropInfo.Deserializer = GetDeserializer(fi.FieldType);

                            // Exactly one of the pair being null is only logged, and the entry is
                            // still registered; both null is accepted silently.
                            if ((entityPropInfo.Serializer == null) ^ (entityPropInfo.Deserializer == null))
                            {
                                CommonLogger.Warn("[SyncEntityBase<" + typeofT.ToString() + ">.(static+)] Serializer/Deserializer 不成對! propID=" + propAttr.ID.ToString());
                            }

                            _entityPropInfoTable.Add(propAttr.ID, entityPropInfo);
                        }
                    }
                }
            }

            {
                // GetMethods also returns inherited public and protected instance methods, so
                // marked methods on base classes register too. As with fields, a duplicate RPC ID
                // keeps the first method found.
                MethodInfo[] methodInfoArray = typeofT.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                _rpcMethodInfoTable = new Dictionary<byte, RPCMethodInfo>(methodInfoArray == null ? 0 : methodInfoArray.Length);

                if (methodInfoArray != null && methodInfoArray.Length > 0)
                {
                    foreach (var mi in methodInfoArray)
                    {
                        // 過濾掉屬性中, 不是 EntityRPCAttribute 的...
                        var attributeArray = mi.GetCustomAttributes(typeof(EntityRPCAttribute), false);
                        if (attributeArray == null || attributeArray.Length == 0)
                            continue;

                        // ..並把 EntityRPCAttribute 取出來...
                        var rpcAttr = attributeArray[0] as EntityRPCAttribute;

                        // ..如果他的 ID 不存在於字典中, 就將他新增到字典中.
                        if (_rpcMethodInfoTable.ContainsKey(rpcAttr.ID))
                        {
                            CommonLogger.Warn("[SyncEntityBase<" + typeofT.ToString() + ">.(static+)] RPC 重複註冊! funcID=" + rpcAttr.ID.ToString());
                            continue;
                        }

                        var rpcMethodInfo = new RPCMethodInfo();

                        // Parameter types are kept in declaration order; the serializer and
                        // deserializer arrays run parallel to ArgsType, and a null entry means
                        // that argument passes through unchanged when sending and invoking.
                        var methodParameterInfoCollection = mi.GetParameters();
                        var argsTypeList = new List<Type>(methodParameterInfoCollection.Length);
                        foreach (var pi in methodParameterInfoCollection)
                        {
                            argsTypeList.Add(pi.ParameterType);
                        }

                        rpcMethodInfo.Info = mi;
                        rpcMethodInfo.ArgsType = argsTypeList.ToArray();
                        rpcMethodInfo.SerializerArray = new SyncPropSerializer[rpcMethodInfo.ArgsType.Length];
                        rpcMethodInfo.DeserializerArray = new SyncPropDeserializer[rpcMethodInfo.ArgsType.Length];

                        for (int i = 0; i < rpcMethodInfo.ArgsType.Length; i++)
                        {
                            rpcMethodInfo.SerializerArray[i] = GetSerializer(rpcMethodInfo.ArgsType[i]);
                            rpcMethodInfo.DeserializerArray[i] = GetDeserializer(rpcMethodInfo.ArgsType[i]);
                        }

                        _rpcMethodInfoTable.Add(rpcAttr.ID, rpcMethodInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Keyed by prop ID, filled only by the static constructor and shared by every instance of
        /// this closed type; each updater receives the EntityPropInfo stored here.
        /// </summary>
        private static readonly Dictionary<byte, EntityPropInfo> _entityPropInfoTable;
        private static readonly Dictionary<byte, RPCMethodInfo> _rpcMethodInfoTable;

        public int RegisteredPropCount { get { return null == _entityPropInfoTable ? 0 : _entityPropInfoTable.Count; } }
        public int RegisteredRpcCount { get { return null == _rpcMethodInfoTable ? 0 : _rpcMethodInfoTable.Count; } }
        #endregion

        #region Instance public:

        /// <summary>
        /// Null until SetSyncView attaches a view, and set back to null by Destroy; RPC sending and
        /// update pushing both branch on it.
        /// </summary>
        public TView SyncView { get; internal set; }

        /// <summary>
        /// serializedProps maps prop IDs to serialized values, e.g. {3: v} writes field 3 through
        /// its updater; IDs not registered for T are logged and skipped, and a null map applies
        /// nothing.
        /// </summary>
        public SyncEntityBase(int entityID, byte entityType, Dictionary<byte, object> serializedProps)
        {
            this.EntityID = entityID;
            this.EntityType = entityType;
            this.SyncView = default(TView);

            this.UpdateTable = new Dictionary<byte, object>(_entityPropInfoTable.Count);
            this.PropUpdaterTable = new Dictionary<byte, EntityPropUpdater>(_entityPropInfoTable.Count);

            if (null != serializedProps)
            {
                foreach (var item in serializedProps)
                {
                    // Creating the updater also queues the prop in UpdateTable and marks the
                    // entity out of date.
                    var updater = this.GetPropUpdater(item.Key);
                    if (null != updater)
                    {
                        updater.SetSerializedValue(item.Value);
                    }
                }
            }

            // Discards everything queued while applying the initial values, so a newly built
            // entity starts with no pending updates to push.
            this.UpdateTable.Clear();

            this.PeerFilter = new Filter(this);
        }

        /// <summary>
        /// Updaters are created on first request and cached per prop ID. An unregistered ID is
        /// never cached, so it warns and returns null on every call.
        /// </summary>
        internal override EntityPropUpdater GetPropUpdater(byte propID)
        {
            EntityPropUpdater entityPropUpdater;
            if (false == this.PropUpdaterTable.TryGetValue(propID, out entityPropUpdater))
            {
                EntityPropInfo entityPropInfo;
                if (false == _entityPropInfoTable.TryGetValue(propID, out entityPropInfo))
                {
                    CommonLogger.Warn("[SyncEntityBase<" + typeof(T).ToString() + ">.TryGetPropUpdater] EntityPropInfo not found! propID=" + propID.ToString());
                    return null;
                }

                entityPropUpdater = new EntityPropUpdater(this, propID, entityPropInfo);
                this.PropUpdaterTable.Add(propID, entityPropUpdater);
                // A newly wrapped prop counts as changed: its current serialized value is queued
                // and the entity marked out of date, so the next tree update reports it.
                this.UpdateTable[propID] = entityPropUpdater.GetSerializedValue();

                this.SetOutOfDate();
            }

            return entityPropUpdater;
        }

        internal override void SetSyncView(object view)
        {
            if (!(view is TView))
            {
                throw new Exception("Wrong view type! need " + typeof(TView).ToString() + "(TView) got " + view.GetType().ToString());
            }

            // The view is stored before the filter and root are attached, and OnViewAttached runs
            // last so overrides see the entity fully attached.
            this.SyncView = (TView)view;
            this.PeerFilter.SetView(this.SyncView);
            this.AttachToRoot(this.SyncView);
            this.OnViewAttached();
        }

        protected virtual void OnViewAttached() { }

        /// <summary>
        /// Marks one prop for sending; unregistered IDs stop after GetPropUpdater's warning. With
        /// invokeChangeHandler true, the handler gets the field's current value, read by reflection
        /// from this instance.
        /// </summary>
        protected sealed override void SetPropOutOfDate(byte propID, bool invokeChangeHandler)
        {
            var updater = this.GetPropUpdater(propID);
            if (null == updater)
                return;

            updater.NeedUpdate();

            if (invokeChangeHandler && null != updater.ChangeHandler)
            {
                updater.ChangeHandler.Invoke(propID, updater.PropInfo.Info.GetValue(this));
            }

            // Assigning null clears any recorded setter peer and, when one was recorded, also
            // clears IsFirstSetter.
            this.PropsSetter = null;
        }

        /// <summary>
        /// Fires the handler without marking the prop out of date; false means the ID is
        /// unregistered or no handler is attached.
        /// </summary>
        public sealed override bool InvokePropertyChangeHandler(byte propID)
        {
            var updater = this.GetPropUpdater(propID);
            if (null == updater)
                return false;

            if (null == updater.ChangeHandler)
                return false;

            updater.ChangeHandler.Invoke(propID, updater.PropInfo.Info.GetValue(this));
            return true;
        }

        private TPeer _propsSetter;
        /// <summary>
        /// Holds at most one peer. Trace with IsFirstSetter true: set A gives A; set A again is a
        /// no-op; set B gives null, and later non-null values also give null until IsFirstSetter is
        /// true again. Every assignment that differs from the current value clears IsFirstSetter.
        /// </summary>
        internal override TPeer PropsSetter
        {
            get { return _propsSetter; }
            set
            {
                if (value == _propsSetter)
                    return;

                if (null == value)
                {
                    _propsSetter = null;
                }
                else if (this.IsFirstSetter)
                {
                    _propsSetter = value;
                }
                else if (value != _propsSetter)
                {
                    _propsSetter = null;
                }

                this.IsFirstSetter = false;
            }
        }

        #endregion

        #region Instance RPC:

        /// <summary>
        /// Checks arguments against the registered signature and serializes them in place, so the
        /// caller's array holds serialized values afterwards.
        /// </summary>
        private bool TrySerializeRPCParam(byte funcID, object[] param)
        {
            RPCMethodInfo rpcMethodInfo;
            if (false == _rpcMethodInfoTable.TryGetValue(funcID, out rpcMethodInfo))
            {
                CommonLogger.Warn("[SyncEntityBase<" + typeof(T).ToString() + ">.TrySerializeRPCParam] RPCMethodInfo not found! funcID=" + funcID.ToString());
                return false;
            }

            // 檢查參數數量
            if (rpcMethodInfo.ArgsType.Length != (null == param ? 0 : param.Length))
            {
                CommonLogger.Warn("[SyncEntityBase<" + typeof(T).ToString() + ">.TrySerializeRPCParam] param.Length not match! funcID=" + funcID.ToString() + " param.Length=" + ((null == param) ? "null" : param.Length.ToString()) + " not " + rpcMethodInfo.ArgsType.Length.ToString());
                return false;
            }

            for (int i = 0; i < rpcMethodInfo.ArgsType.Length; i++)
            {
                // Types must match exactly, not by assignability: an int for a long parameter, or
                // a string for an object parameter, is rejected. Null passes only for
                // reference-type parameters.
                Type argType = rpcMethodInfo.ArgsType[i];

                // 若 param[i] 是 null, 且型別是值型別時回傳 false
                if (null == param[i] && argType.IsValueType)
                {
                    CommonLogger.Warn("[SyncEntityBase<" + typeof(T).ToString() + ">.TrySerializeRPCParam] param is null! need value type! funcID=" + funcID.ToString());
                    return false;
                }

                // 檢查 param[i] 和 rpcMethodInfo.ArgsType[i] 的型別
                if (null != param[i] && param[i].GetType() != argType)
                {
                    //輸出錯誤訊息
                    CommonLogger.Warn("[SyncEntityBase<" + typeof(T).ToString() + ">.TrySerializeRPCParam] param type not match! funcID=" + funcID.ToString() + " i=" + i.ToString() + " got " + param[i].GetType().ToString() + " need " + argType.ToString());
                    // A failure here leaves arguments before index i already serialized in the
                    // caller's array.
                    return false;
                }

                // 呼叫對應的 SyncPropSerializer 序列化
                var serializer = rpcMethodInfo.SerializerArray[i];
                if (null != serializer)
                    param[i] = serializer(param[i]);
            }

            return true;
        }

        public sealed override void SendRPC(byte funcID, params object[] param)
        {
            this.SendRPC(false, funcID, param);
        }
        public sealed override void SendRPC(TPeer peer, byte funcID, params object[] param)
        {
            this.SendRPC(new TPeer[] { peer }, funcID, param);
        }
        /// <summary>
        /// Arguments are serialized once, then either cached with their target peers while no view
        /// is attached or handed to the view.
        /// </summary>
        public sealed override void SendRPC(TPeer[] peers, byte funcID, params object[] param)
        {
            if (!this.TrySerializeRPCParam(funcID, param))
                return;

            if (null == this.SyncView)
            {
                if (null == this.RPCCacheList)
                    this.RPCCacheList = new List<RPCCacheData>();

                this.RPCCacheList.Add(new RPCCacheData()
                {
                    TargetPeers = peers,
                    FuncID = funcID,
                    Param = param
                });
            }
            else
            {
                this.SyncView.EntitySyncRPC(peers, this, funcID, param);
            }
        }

        public sealed override void SendRPC(bool callback, byte funcID, params object[] param)
        {
            // Serialization comes before the local callback, and the callback gets a shallow copy
            // because InvokeRPC deserializes in place; without the copy the array sent below would
            // hold deserialized values. The local result is ignored, and a failed check skips both
            // the callback and the send.
            if (!this.TrySerializeRPCParam(funcID, param))
                return;

            // callback
            if (callback)
                this.InvokeRPC(funcID, null == param ? null : (object[])param.Clone());

            // send
            if (null == this.SyncView)
            {
                if (null == this.RPCCacheList)
                    this.RPCCacheList = new List<RPCCacheData>();

                // Null TargetPeers marks a cached broadcast.
                this.RPCCacheList.Add(new RPCCacheData()
                {
                    TargetPeers = null,
                    FuncID = funcID,
                    Param = param
                });
            }
            else
            {
                this.SyncView.EntitySyncRPC(this, funcID, param);
            }
        }

        /// <summary>
        /// Runs a received call: arguments are deserialized in place, then checked for null against
        /// value-type parameters and for an exact type match; the method is invoked only if every
        /// argument passes.
        /// </summary>
        internal override bool InvokeRPC(byte funcID, object[] param)
        {
            RPCMethodInfo rpcMethodInfo;
            if (false == _rpcMethodInfoTable.TryGetValue(funcID, out rpcMethodInfo))
            {
                CommonLogger.Warn("[SyncEntityBase<" + typeof(T).ToString() + ">.InvokeRPC] RPCMethodInfo not found! funcID=" + funcID.ToString());
                return false;
            }

            // 檢查參數數量
            if (rpcMethodInfo.ArgsType.Length != (null == param ? 0 : param.Length))
            {
                CommonLogger.Warn("[SyncEntityBase<" + typeof(T).ToString() + ">.InvokeRPC] param.Length not match! funcID=" + funcID.ToString() + " param.Length=" + ((null == param) ? "null" : param.Length.ToString()) + "(" + rpcMethodInfo.ArgsType.Length.ToString() + ")");
                return false;
            }

            // Deserializing before the checks means the checks apply to the decoded value, which
            // must come out as exactly ArgsType[i].
            for (int i = 0; i < rpcMethodInfo.ArgsType.Length; i++)
            {
                // 呼叫對應的 SyncPropDeserializer 反序列化
                var deserializer = rpcMethodInfo.DeserializerArray[i];
                if (null != deserializer)
                    param[i] = deserializer(param[i]);

                Type argType = rpcMethodInfo.ArgsType[i];

                // 若 param[i] 是 null, 且型別是值型別時回傳 false
                if (null == param[i] && argType.IsValueType)
                {
                    CommonLogger.Warn("[SyncEntityBase<" + typeof(T).ToString() + ">.InvokeRPC] param is null! need value type! funcID=" + funcID.ToString());
                    return false;
                }

                // 檢查 param[i] 和 rpcMethodInfo.ArgsType[i] 的型別
                if (!(null == param[i] || param[i].GetType() == argType))
                {
                    CommonLogger.Warn("[SyncEntityBase<" + typeof(T).ToString() + ">.InvokeRPC] param type not match! funcID=" + funcID.ToString() + " i=" + i.ToString() + " got " + param[i].GetType().ToString() + " need " + argType.ToString());
                    return false;
                }
            }

            var ret = rpcMethodInfo.Info.Invoke(this, param);
            // Only a method returning bool true yields true; a void method returns null here and
            // counts as false, as does any non-bool result.
            if (!(ret is Boolean))
                return false;

            return (bool)ret;
        }

        #endregion

        #region implemneted abstract methods:
        protected virtual bool BeforePropsUpdated() { return true; }
        /// <summary>
        /// Both tree hooks are sealed, so derived entities override BeforePropsUpdated and
        /// AfterPropsUpdated instead; BeforePropsUpdated returns true by default.
        /// </summary>
        protected sealed override bool OnBeforeTreeUpdated()
        {
            return BeforePropsUpdated();
        }
        protected sealed override void OnAfterTreeUpdated()
        {
            // Queued values go to the view only when there are some and a view is attached; this
            // method itself does not clear UpdateTable.
            if (this.UpdateTable.Count > 0 && null != this.SyncView)
            {
                this.SyncView.UpdateEntity(this, this.UpdateTable);
            }
            AfterPropsUpdated();
            // Runs after every tree update, so PropsSetter adopts a new peer only once
            // IsFirstSetter is set true again.
            this.IsFirstSetter = false;
        }
        protected virtual void AfterPropsUpdated() { }

        /// <summary>
        /// Without a view nothing happens; SyncView is not cleared here.
        /// </summary>
        public sealed override void Remove()
        {
            if (null != this.SyncView)
            {
                this.SyncView.RemoveEntity(this);
            }
        }

        public sealed override void Destroy()
        {
            if (null == this.SyncView)
            {
                // 如果沒有 this.SyncView ...表示這個 Entity 可能被移除掉了, 已經無法正常運行了, 不去走 DestroyTree(), 也不去觸發 OnDestroyed().
                return;
            }

            this.DestroyTree();
            // Cleared before OnDestroyed, so overrides see no view and a repeated Destroy stops at
            // the check above.
            this.SyncView = null;
            this.OnDestroyed();
        }

        #endregion
    }
    #region EXT:
    /// <summary>
    /// Each helper builds new arrays and leaves the source unchanged.
    /// </summary>
    internal static class ArrayExtention
    {
        /// <summary>
        /// Copies into an array one longer and puts item last, e.g. [a,b] plus c gives [a,b,c].
        /// </summary>
        public static T[] Appand<T>(this T[] source, T item)
        {
            var newArray = new T[source.Length + 1];

            int i = 0;
            foreach (var srcItem in source)
            {
                newArray[i++] = srcItem;
            }

            newArray[source.Length] = item;

            return newArray;
        }

        /// <summary>
        /// Expects item to occur exactly once, compared by reference: [a,b,c] minus b gives [a,c].
        /// A one-element source gives an empty array without comparing; if item is absent the copy
        /// runs past the shorter array and throws IndexOutOfRangeException, and an empty source
        /// fails creating a length -1 array.
        /// </summary>
        public static T[] Remove<T>(this T[] source, T item) where T : class
        {
            var newArray = new T[source.Length - 1];

            int i = 0;
            if (newArray.Length > 0)
            {
                foreach (var srcItem in source)
                {
                    if (srcItem != item)
                        newArray[i++] = srcItem;
                }
            }

            return newArray;
        }

        /// <summary>
        /// Keeps source items not in targetSet, in order, e.g. [a,b,c] with {b}: scratch
        /// [a,c,null], i=2, result [a,c]. An empty set returns a copy, and when nothing was removed
        /// the full scratch array is returned as is.
        /// </summary>
        public static T[] Substract<T>(this T[] source, HashSet<T> targetSet) where T : class
        {
            if (targetSet.Count == 0)
                return source.ToArray();

            var tmpArray = new T[source.Length];

            // 暫存結果 N -> tmpArray
            int i = 0;
            foreach (var srcItem in source)
            {
                if (!targetSet.Contains(srcItem))
                    tmpArray[i++] = srcItem;
            }

            // tmpArray -> resultArray
            if (i == tmpArray.Length)
                return tmpArray;

            //    要注意 0 長度的 Array 用於對應結構時會產生 null reference exception!
            var resultArray = new T[i];

            for (--i; i >= 0; -- i)
            {
                resultArray[i] = tmpArray[i];
            }

            return resultArray;
        }

        /// <summary>
        /// Keeps source items found in targetSet, in source order, e.g. [a,b,c] with {a,c,x}:
        /// scratch [a,c,null], result [a,c]. The scratch array is sized to the set, so if source
        /// holds more matches than the set has members, as with a repeated member, the write goes
        /// out of range.
        /// </summary>
        public static T[] Intersect<T>(this T[] source, HashSet<T> targetSet) where T : class
        {
            if (targetSet.Count == 0)
                return new T[0];

            var tmpArray = new T[targetSet.Count];

            // 暫存結果 N -> tmpArray
            int i = 0;
            foreach (var srcItem in source)
            {
                if (targetSet.Contains(srcItem))
                    tmpArray[i++] = srcItem;
            }

            // tmpArray -> resultArray
            if (i == tmpArray.Length)
                return tmpArray;

            //    要注意 0 長度的 Array 用於對應結構時會產生 null reference exception!
            var resultArray = new T[i];

            for (--i; i >= 0; --i)
            {
                resultArray[i] = tmpArray[i];
            }

            return resultArray;
        }

        /// <summary>
        /// Splits source into members and non-members of targetSet, both in source order, e.g.
        /// [a,b,c] with {b} gives [b] and [a,c]. Sizes come from the set count, so each set member
        /// must appear in source exactly once; otherwise an index goes out of range or slots stay
        /// at default.
        /// </summary>
        public static void SplitTo<T>(this T[] source, HashSet<T> targetSet, out T[] targetArray, out T[] inverseArray)
        {
            targetArray = new T[targetSet.Count];
            inverseArray = new T[source.Length - targetSet.Count];

            int i = 0;
            int j = 0;
            foreach (var srcItem in source)
            {
                if (targetSet.Contains(srcItem))
                {
                    targetArray[i++] = srcItem;
                }
                else
                {
                    inverseArray[j++] = srcItem;
                }
            }
        }
    }
    #endregion
}
