/*
 * Keeps one view of synchronized entities shared by a set of attached peers, giving out entity IDs
 * and sending create, update, remove and RPC messages through DefaultPeer, with the recipients
 * passed as an explicit peer array. Requests that come from a peer are applied locally first and
 * then relayed to the other peers, leaving out the sender. Property updates for NoFilter entities
 * are queued by UpdateEntity while the tree updates and flushed in OnAfterTreeUpdated, grouped by
 * the peer that set them; entities with other filter modes send at once. The scratch lists are
 * shared by several methods, and each method that flushes them clears what it sent. PeerTable
 * caches, for each peer, the array of all the other peers.
 */
using Zenlebex.Framework.Logging;
using System.Collections.Generic;
using System.Linq;

namespace Zenlebex.Framework.SyncEntityFramework
{
	/// <summary>
	/// TPeer must be a reference type, because peers are compared with null and used as dictionary
	/// and set keys.
	/// </summary>
	public abstract class SyncViewBase<TPeer> : TreeUpdaterBase, ISyncView<TPeer> where TPeer : class, ISyncPeer<TPeer>
	{
		public SyncViewBase(int viewType)
		{
			// ViewType is passed in every Send call and to AttachView/DetachView, so peers can
			// tell views apart.
			ViewType = viewType;
			PeerSet = new HashSet<TPeer>();
			// Starting with an empty array means Peers and the broadcast arrays work before any
			// peer attaches.
			PeerArray = new TPeer[0];
			EntityTable = new Dictionary<int, object>();
			// A null DefaultPeer means no peer is attached; CreateEntity, EntitySyncRPC and
			// RemoveEntity check it and then skip sending.
			DefaultPeer = null;
		}

		#region Peer Relative

		/// <summary>
		/// Every outgoing message goes through this peer's Send methods, while the recipients come
		/// from the array argument.
		/// </summary>
		internal TPeer DefaultPeer { get; private set; }
		/// <summary>
		/// PeerArray is a snapshot rebuilt from PeerSet on each attach or detach; it is replaced
		/// with a new array, never edited in place.
		/// </summary>
		internal TPeer[] PeerArray { get; private set; }
		internal HashSet<TPeer> PeerSet { get; private set; }
		/// <summary>
		/// Values are stored as object but are always cast to SyncEntityBase&lt;TPeer&gt; when
		/// read.
		/// </summary>
		internal Dictionary<int, object> EntityTable { get; private set; }

		public int ViewType { get; private set; }
		public IEnumerable<TPeer> Peers { get { return PeerArray; } }
		public int PeerCount { get { return PeerSet.Count; } }
		public int EntityCount { get { return EntityTable.Count; } }

		internal TPeer[] GetBroadcastArray()
		{
			// This returns the live array itself, so callers share one instance.
			return PeerArray;
		}

		/// <summary>
		/// For peers {A,B,C} and B, the result is [A,C]; a peer that is not attached (including
		/// null) gets the full array.
		/// </summary>
		internal TPeer[] GetBroadcastArrayExcept(TPeer peer)
		{
			if (!PeerSet.Contains(peer))
			{
				return PeerArray;
			}

			TPeer[] resultArray;
			// The entries are normally filled in by AttachPeer and DetachPeer; this fallback
			// builds the missing array once and caches it.
			if (!PeerTable.TryGetValue(peer, out resultArray))
			{
				resultArray = PeerArray.Remove(peer);
				PeerTable.Add(peer, resultArray);
			}

			return resultArray;
		}

		/// <summary>
		/// A duplicate attach is ignored. Otherwise the peer is linked, its per-peer batch lists
		/// are created, the exclusion arrays are updated, and it is sent one batched create message
		/// with every entity already in view that is visible to it.
		/// </summary>
		public void AttachPeer(TPeer peer)
		{
			CommonLogger.Debug("[SyncViewBase.AttachPeer] peer = " + peer);
			// PeerTable keys double as the record of attached peers.
			if (PeerTable.ContainsKey(peer))
			{
				return;
			}

			peer.AttachView(ViewType, this);
			if (DefaultPeer == null)
			{
				DefaultPeer = peer;
			}

			// These lists must exist before the peer can become an entity's PropsSetter, because
			// UpdateEntity indexes them by that peer.
			_updateEntityIDTable.Add(peer, new List<int>());
			_updateEntityTypeTable.Add(peer, new List<byte>());
			_updateEntityPropsTable.Add(peer, new List<Dictionary<byte, object>>());

			PeerSet.Add(peer);
			// The old PeerArray does not yet hold the new peer, so it is exactly the set of peers
			// other than the new one.
			PeerTable[peer] = PeerArray;

			foreach (var p in PeerArray)
			{
				// This iterates the old array, so it must run before PeerArray is replaced; each
				// existing peer's exclusion array gains the new peer.
				PeerTable[p] = PeerTable[p].Appand(peer);
			}
			PeerArray = PeerSet.ToArray();

			// 把视野内已存在的节点复制给新节点
			if (EntityCount > 0)
			{
				foreach (SyncEntityBase<TPeer> entity in EntityTable.Values)
				{
					// The new peer enters each entity's filter pool before visibility is checked.
					entity.PeerFilter.SetPeerPoolAdd(peer);

					// 可见才发送
					if (entity.PeerFilter.IsPeerVisible(peer))
					{
						_updateEntityIDList.Add(entity.EntityID);
						_updateEntityTypeList.Add(entity.EntityType);
						_updateEntityPropsList.Add(entity.GetAllSerializedProps());
					}
				}
				if (_updateEntityIDList.Count > 0)
				{
					// DefaultPeer cannot be null here because it was set above; the message goes
					// only to the new peer.
					DefaultPeer.SendSyncCreateEntities(ViewType, new[] { peer },
						_updateEntityIDList.ToArray(),
						_updateEntityTypeList.ToArray(),
						_updateEntityPropsList.ToArray());

					_updateEntityIDList.Clear();
					_updateEntityTypeList.Clear();
					_updateEntityPropsList.Clear();
				}
			}
			OnPeerAttached(peer);
		}

		/// <summary>
		/// The peer's state is removed in reverse of AttachPeer, and the OnPeerDetached hook runs
		/// last.
		/// </summary>
		public void DetachPeer(TPeer peer)
		{
			if (!PeerTable.ContainsKey(peer))
			{
				return;
			}

			_updateEntityIDTable.Remove(peer);
			_updateEntityTypeTable.Remove(peer);
			_updateEntityPropsTable.Remove(peer);

			PeerSet.Remove(peer);
			PeerArray = PeerSet.ToArray();
			PeerTable.Remove(peer);

			// Instead of being patched, the exclusion arrays of the remaining peers are all
			// rebuilt from the new PeerArray.
			foreach (var p in PeerArray)
			{
				PeerTable[p] = PeerArray.Remove(p);
			}
			if (DefaultPeer == peer)
			{
				// Any remaining peer becomes the sender; with none left, DefaultPeer becomes null
				// and the null-checked send paths stop sending.
				DefaultPeer = PeerSet.FirstOrDefault();
			}

			foreach (SyncEntityBase<TPeer> entity in EntityTable.Values)
			{
				// If this were not cleared, a later UpdateEntity would index the per-peer lists
				// that were removed above.
				if (entity.PropsSetter == peer)
				{
					entity.PropsSetter = null;
				}
				entity.PeerFilter.SetPeerPoolRemove(peer);
			}

			// The view is detached from the peer only after the view's own state has been cleaned
			// up.
			peer.DetachView(ViewType);
			OnPeerDetached(peer);
		}

		protected abstract void OnPeerAttached(TPeer peer);
		protected abstract void OnPeerDetached(TPeer peer);

		#endregion Peer Relative


		#region Entity Relative

		/// <summary>
		/// 创建节点实例
		/// </summary>
		/// <param name="entityType">节点类型</param>
		protected SyncEntityBase<TPeer> CreateEntity(byte entityType)
		{
			return CreateEntity(entityType, null);
		}

		/// <summary>
		/// 创建节点实例
		/// </summary>
		/// <param name="entityType">节点类型</param>
		protected SyncEntityBase<TPeer> CreateEntity(byte entityType, object state)
		{
			// The counter starts at 0 and advances by one per call; IDs already in use, such as
			// ones chosen by peers, are skipped, wrapping from int.MaxValue to int.MinValue.
			// Example: with _serialID 5 and IDs 5 and 6 taken, id becomes 7 and _serialID becomes
			// 6.
			int id = _serialID++;
			while (EntityTable.ContainsKey(id))
			{
				id = (id == int.MaxValue ? int.MinValue : id + 1);
			}

			// If the subclass returns null, nothing is registered, but the ID counter has still
			// advanced.
			SyncEntityBase<TPeer> entity = OnCreateEntityFromView(id, entityType, state);
			if (entity == null)
			{
				return null;
			}

            entity.Update();
			entity.SetSyncView(this);

			EntityTable.Add(id, entity);

			// With no peer attached, any cached RPCs are discarded rather than kept.
			if (DefaultPeer == null) // 虚拟场景等不需要同步给客户端的情况
			{
				if (entity.RPCCacheList != null)
				{
					entity.RPCCacheList = null;
				}

				return entity;
			}

			// 同步给客户端
			DefaultPeer.SendSyncCreateEntity(ViewType,
				entity.PeerFilter.GetBroadcastArray(),
				entity.EntityID,
				entity.EntityType,
				entity.GetAllSerializedProps());

            // 播放此之前的RPC
            if (entity.RPCCacheList != null)
            {
				// RPCs cached before the entity joined the view are replayed after the create
				// message, so recipients already know the entity; entries with their own
				// TargetPeers use those peers.
				TPeer[] peerArray = entity.PeerFilter.GetBroadcastArray();

                foreach (var data in entity.RPCCacheList)
                {
                    DefaultPeer.SendSyncEntityRPC(ViewType, data.TargetPeers ?? peerArray, id, data.FuncID, data.Param);
                }
                entity.RPCCacheList = null;
            }

			return entity;
		}

		/// <summary>
		/// 刷新节点
		/// </summary>
		/// <returns>如果返回值为 false, 则发送过程终止, 剩余节点将不会被刷新</returns>
		protected sealed override bool OnBeforeTreeUpdated()
		{
			return OnBeforeViewUpdated();
		}

		protected virtual bool OnBeforeViewUpdated()
		{
			return true;
		}

        /// <summary>
        /// The same dictionary instance is queued, not copied, and is cleared after it is sent;
        /// with no peers it is cleared at once so changes do not build up.
        /// </summary>
        internal void UpdateEntity(SyncEntityBase<TPeer> entity, Dictionary<byte, object> updateTable)
        {
			if (updateTable == null || updateTable.Count == 0)
			{
				return;
			}

			if (PeerCount == 0)
			{
				updateTable.Clear();
				return;
			}

			// NoFilter updates are batched until OnAfterTreeUpdated; other modes are sent now,
			// without the peer that set the props.
			if (entity.PeerFilter.Mode == EntityFilterMode.NoFilter)
			{
				// With no setter, the props join the batch that goes to every peer.
				if (entity.PropsSetter == null)
				{
	                _updateEntityIDList.Add(entity.EntityID);
	                _updateEntityPropsList.Add(updateTable);
				}
				else
				{
					// Updates set by a peer are batched under that peer, to be sent later to every
					// peer except it, so the setter gets no echo.
					_updateExcludePeerSet.Add(entity.PropsSetter);
					_updateEntityIDTable[entity.PropsSetter].Add(entity.EntityID);
					_updateEntityPropsTable[entity.PropsSetter].Add(updateTable);
				}
			}
			else
			{
				DefaultPeer.SendSyncUpdateEntity(ViewType,
					entity.PeerFilter.GetBroadcastArrayExcept(entity.PropsSetter),
					entity.EntityID, updateTable);

				updateTable.Clear(); // 清空要修改的列表
			}
        }

		/// <summary>
		/// 刷新节点
		/// </summary>
		protected sealed override void OnAfterTreeUpdated()
		{
			if (_updateEntityIDList.Count > 0)
			{
				DefaultPeer.SendSyncUpdateEntities(ViewType, PeerArray,
					_updateEntityIDList.ToArray(),
					_updateEntityPropsList.ToArray());

				_updateEntityIDList.Clear();
				// Clearing the queued dictionaries empties the entities' own update tables once
				// they have been sent.
				foreach (var props in _updateEntityPropsList)
				{
					props.Clear();
				}
				_updateEntityPropsList.Clear();
			}

			if (_updateExcludePeerSet.Count > 0)
			{
				foreach (var peer in _updateExcludePeerSet)
				{
					List<int> idList = _updateEntityIDTable[peer];
					List<Dictionary<byte, object>> propsList = _updateEntityPropsTable[peer];

					DefaultPeer.SendSyncUpdateEntities(ViewType, GetBroadcastArrayExcept(peer),
						idList.ToArray(),
						propsList.ToArray());

					idList.Clear();
					foreach (var props in propsList)
					{
						props.Clear();
					}
					propsList.Clear();
				}
				// The per-peer lists stay in place for reuse; only the set of pending setters is
				// reset.
				_updateExcludePeerSet.Clear();
			}

			OnAfterViewUpdated();
		}

		protected virtual void OnAfterViewUpdated()
		{
		}

        /// <summary>
        /// This sends to the given peers instead of the entity's filter list, and does nothing
        /// while no peer is attached.
        /// </summary>
        internal void EntitySyncRPC(TPeer[] peers, SyncEntityBase<TPeer> entity, byte funcID, object[] param)
        {
			if (DefaultPeer != null)
			{
            DefaultPeer.SendSyncEntityRPC(ViewType, peers, entity.EntityID, funcID, param);
			}
        }

        internal void EntitySyncRPC(SyncEntityBase<TPeer> entity, byte funcID, object[] param)
        {
			if (DefaultPeer != null)
			{
            DefaultPeer.SendSyncEntityRPC(ViewType, entity.PeerFilter.GetBroadcastArray(), entity.EntityID, funcID, param);
			}
        }

		/// <summary>
		/// The remove message is sent before the entity is unregistered and destroyed; with no
		/// DefaultPeer, the removal is only local.
		/// </summary>
		internal void RemoveEntity(SyncEntityBase<TPeer> entity)
		{
			if (DefaultPeer != null)
			{
			DefaultPeer.SendSyncRemoveEntity(ViewType, entity.PeerFilter.GetBroadcastArray(), entity.EntityID);
			}

			EntityTable.Remove(entity.EntityID);
			entity.Destroy();
		}

		protected void RemoveEntities(IEnumerable<SyncEntityBase<TPeer>> entities)
		{
			// NoFilter removals are batched into one message to all peers; others go out at
			// once to their filtered peers.
			bool noPeer = PeerCount == 0;
			foreach (SyncEntityBase<TPeer> entity in entities)
			{
				if (!noPeer)
				{
					if (entity.PeerFilter.Mode == EntityFilterMode.NoFilter)
					{
						_updateEntityIDList.Add(entity.EntityID);
					}
					else
					{
						DefaultPeer.SendSyncRemoveEntity(ViewType,
							entity.PeerFilter.GetBroadcastArray(), entity.EntityID);
					}
				}

				EntityTable.Remove(entity.EntityID);
				entity.Destroy();
			}

			if (_updateEntityIDList.Count > 0)
			{
				// One batched message takes every NoFilter removal to all peers.
				DefaultPeer.SendSyncRemoveEntities(ViewType, GetBroadcastArray(), _updateEntityIDList.ToArray());
				_updateEntityIDList.Clear();
			}
		}

		/// <summary>
		/// 销毁所有节点
		/// </summary>
		protected virtual void DestroyAllEntities()
		{
			foreach (SyncEntityBase<TPeer> entity in EntityTable.Values)
			{
				entity.Destroy();
			}
			EntityTable.Clear();
		}

		/// <summary>
		/// Next candidate ID for entities created by the view itself.
		/// </summary>
		private int _serialID;
		private List<int> _updateEntityIDList = new List<int>();
		private List<byte> _updateEntityTypeList = new List<byte>();
		private List<Dictionary<byte, object>> _updateEntityPropsList = new List<Dictionary<byte, object>>();
		/// <summary>
		/// Peers that have per-peer update batches waiting for OnAfterTreeUpdated.
		/// </summary>
		private HashSet<TPeer> _updateExcludePeerSet = new HashSet<TPeer>();
		private Dictionary<TPeer, List<int>> _updateEntityIDTable = new Dictionary<TPeer, List<int>>();
		private Dictionary<TPeer, List<byte>> _updateEntityTypeTable = new Dictionary<TPeer, List<byte>>();
		private Dictionary<TPeer, List<Dictionary<byte, object>>> _updateEntityPropsTable = new Dictionary<TPeer, List<Dictionary<byte, object>>>();
		/// <summary>
		/// Entities created in PeerCreateEntities whose cached RPCs must wait until after the
		/// batched create message.
		/// </summary>
		private List<SyncEntityBase<TPeer>> _createEntityWithRPCCache = new List<SyncEntityBase<TPeer>>();
		/// <summary>
		/// Each attached peer maps to the array of all the other peers.
		/// </summary>
		private Dictionary<TPeer, TPeer[]> PeerTable = new Dictionary<TPeer, TPeer[]>();

		/// <summary>
		/// The subclass builds the entity for a view-assigned ID and may return null to refuse.
		/// </summary>
		protected abstract SyncEntityBase<TPeer> OnCreateEntityFromView(int entityID, byte entityType, object state);

		/// <summary>
		/// The ID comes from the peer, so a conflict with an existing entity rejects the request.
		/// </summary>
		public virtual void PeerCreateEntity(TPeer peer, int entityID, byte entityType, Dictionary<byte, object> props)
		{
			if (peer == null)
			{
				CommonLogger.Warn("[SyncViewBase.PeerCreateEntity] Wrong argument! peer=null");
				return;
			}
			if (EntityTable.ContainsKey(entityID))
			{
				CommonLogger.Warn("[SyncViewBase.PeerCreateEntity] entityID conflict! entityType=" +
					entityType + " peer=" + peer);
				return;
			}

			SyncEntityBase<TPeer> entity = OnCreateEntityFromPeer(peer, entityID, entityType, props);
			if (entity == null)
			{
				return;
			}
			entity.Update();
			entity.SetSyncView(this);

			EntityTable.Add(entityID, entity);

			// The create is relayed only if some other peer exists, and the sender is left out.
			if (PeerCount > 1)
			{
				DefaultPeer.SendSyncCreateEntity(ViewType,
					entity.PeerFilter.GetBroadcastArrayExcept(peer),
					entityID, entityType, props);
			}

            // 播放此之前的RPC
            if (entity.RPCCacheList != null)
            {
				TPeer[] peerArray = entity.PeerFilter.GetBroadcastArray();

                foreach (var data in entity.RPCCacheList)
                {
                    DefaultPeer.SendSyncEntityRPC(ViewType, data.TargetPeers ?? peerArray, entityID, data.FuncID, data.Param);
                }
                entity.RPCCacheList = null;
            }
		}

		/// <summary>
		/// The three arrays are parallel and must be the same, non-zero length; bad entries are
		/// skipped one by one, and the rest are still created.
		/// </summary>
		public virtual void PeerCreateEntities(TPeer peer,
			int[] entityIDArray, byte[] typeArray, Dictionary<byte, object>[] propsArray)
		{
			if (peer == null || entityIDArray == null || typeArray == null || propsArray == null)
			{
				CommonLogger.Warn("[SyncViewBase.PeerCreateEntities] Wrong argument! " +
					(peer == null ? "peer=null " : "") +
					(entityIDArray == null ? "peer=null " : "") +
					(typeArray == null ? "peer=null " : "") +
					(propsArray == null ? "peer=null " : ""));
				return;
			}
			if (entityIDArray.Length != typeArray.Length || typeArray.Length != propsArray.Length)
			{
				CommonLogger.Warn("[SyncViewBase.PeerCreateEntities] Wron argument! entityIDArray.Length=" +
					entityIDArray.Length + " typeArray.Length=" + typeArray.Length + " propsArray.Length=" + propsArray.Length);
				return;
			}
			if (entityIDArray.Length == 0)
			{
				CommonLogger.Warn("[SyncViewBase.PeerCreateEntities] entityIDArray.Length is 0!");
				return;
			}

			// With exactly one peer attached, only the sender is there, so nothing is relayed.
			bool singlePeerMode = PeerCount == 1;

			for (int i = 0; i < entityIDArray.Length; ++i)
			{
				int entityID = entityIDArray[i];
				byte entityType = typeArray[i];
				Dictionary<byte, object> props = propsArray[i];

				if (EntityTable.ContainsKey(entityID))
				{
					CommonLogger.Warn("[SyncViewBase.PeerCreateEntities] entityID conflict! i=" + i +
						" entityType=" + entityType + " peer=" + peer);
					continue;
				}

				SyncEntityBase<TPeer> entity = OnCreateEntityFromPeer(peer, entityID, entityType, props);
				if (entity == null)
				{
					continue;
				}
				entity.Update();
				entity.SetSyncView(this);

				EntityTable.Add(entityID, entity);

				// The RPC replay is deferred until after the batched create below, so recipients
				// already have the entity.
				if (entity.RPCCacheList != null)
				{
					_createEntityWithRPCCache.Add(entity);
				}

				if (singlePeerMode)
				{
					continue;
				}

				if (entity.PeerFilter.Mode == EntityFilterMode.NoFilter)
				{
					_updateEntityIDList.Add(entity.EntityID);
					_updateEntityTypeList.Add(entity.EntityType);
					// The props received from the peer are relayed as given.
					_updateEntityPropsList.Add(props);
				}
				else
				{
					DefaultPeer.SendSyncCreateEntity(ViewType,
						entity.PeerFilter.GetBroadcastArrayExcept(peer),
						entityID, entityType, props);
				}
			}

			if (!singlePeerMode && _updateEntityIDList.Count > 0)
			{
				DefaultPeer.SendSyncCreateEntities(ViewType, GetBroadcastArrayExcept(peer),
					_updateEntityIDList.ToArray(),
					_updateEntityTypeList.ToArray(),
					_updateEntityPropsList.ToArray());

				_updateEntityIDList.Clear();
				_updateEntityTypeList.Clear();
				_updateEntityPropsList.Clear();
			}

            // 播放此之前的RPC
			foreach (var entity in _createEntityWithRPCCache)
			{
				int entityID = entity.EntityID;
				TPeer[] peerArray = entity.PeerFilter.GetBroadcastArray();

				foreach (var data in entity.RPCCacheList)
                {
                    DefaultPeer.SendSyncEntityRPC(ViewType, data.TargetPeers ?? peerArray, entityID, data.FuncID, data.Param);
                }

                entity.RPCCacheList = null;
			}
            _createEntityWithRPCCache.Clear();
		}

		/// <summary>
		/// The checks run in order: the subclass gate, entity lookup, non-empty props, visibility,
		/// then the entity's own UpdateFromPeer filter.
		/// </summary>
		public virtual void PeerUpdateEntity(TPeer peer, int entityID, Dictionary<byte, object> props)
		{
			if (peer == null)
			{
				CommonLogger.Warn("[SyncViewBase.PeerUpdateEntity] Wrong argument! peer=null");
				return;
			}
			if (!OnUpdateEntityFromPeer(peer))
			{
				return;
			}

			object objEntity;
			if (!EntityTable.TryGetValue(entityID, out objEntity))
			{
				CommonLogger.Warn("[SyncViewBase.PeerUpdateEntity] entity not found! peer=" + peer);
				return;
			}
			SyncEntityBase<TPeer> entity = objEntity as SyncEntityBase<TPeer>;

			if (props == null || props.Count == 0)
			{
				CommonLogger.Warn("[SyncViewBase.PeerUpdateEntity] props is empty! entityType=" + entity.EntityType.ToString() + " peer=" + peer);
				return;
			}

			if (!entity.PeerFilter.IsPeerVisible(peer))
			{
				CommonLogger.Warn("[SyncViewBase.PeerUpdateEntity] update entity filtered! peer=" + peer);
				return;
			}

            // UpdateFromPeer returns the props to apply, and a null or empty result drops the
            // update.
            props = entity.UpdateFromPeer(peer, props);
            if (props == null || props.Count == 0)
            {
                return;
            }

			// Recording the setter lets UpdateEntity later exclude this peer from the relay.
			entity.PropsSetter = peer;
			// With no other peer to relay to, the props are not marked for sending.
			entity.SetSerializedProps(props, PeerCount <= 1);
		}

		/// <summary>
		/// A failing entry skips only that entity, but a false OnUpdateEntityFromPeer drops the
		/// whole request.
		/// </summary>
		public virtual void PeerUpdateEntities(TPeer peer, int[] entityIDArray, Dictionary<byte, object>[] propsArray)
		{
			if (peer == null || entityIDArray == null || propsArray == null)
			{
				CommonLogger.Warn("[SyncViewBase.PeerUpdateEntities] Wrong argument! " +
					(peer == null ? "peer=null " : "") +
					(entityIDArray == null ? "peer=null " : "") +
					(propsArray == null ? "peer=null " : ""));
				return;
			}
			if (!OnUpdateEntityFromPeer(peer))
			{
				return;
			}
			if (entityIDArray.Length != propsArray.Length)
			{
				CommonLogger.Warn("[SyncViewBase.PeerUpdateEntities] Wron argument! entityIDArray.Length=" +
					entityIDArray.Length + " propsArray.Length=" + propsArray.Length);
				return;
			}
			if (entityIDArray.Length == 0)
			{
				CommonLogger.Warn("[SyncViewBase.PeerUpdateEntities] entityIDArray.Length is 0!");
				return;
			}

			// This passes true when at most one peer is attached, as PeerUpdateEntity does.
			bool singlePeerMode = PeerCount <= 1;

			for (int i = 0; i < entityIDArray.Length; ++i)
			{
				int entityID = entityIDArray[i];
				Dictionary<byte, object> props = propsArray[i];

				object objEntity;
				if (!EntityTable.TryGetValue(entityID, out objEntity))
				{
					CommonLogger.Warn("[SyncViewBase.PeerUpdateEntities] entity not found! i=" + i + " peer=" + peer);
					continue;
				}
				SyncEntityBase<TPeer> entity = objEntity as SyncEntityBase<TPeer>;

				if (props == null || props.Count == 0)
				{
					CommonLogger.Warn("[SyncViewBase.PeerUpdateEntities] props is empty! i=" + i +
						" entityType=" + entity.EntityType + " peer=" + peer);
					continue;
				}

				if (!entity.PeerFilter.IsPeerVisible(peer))
				{
					CommonLogger.Warn("[SyncViewBase.PeerUpdateEntities] update entity filtered! peer=" + peer);
					continue;
				}

                props = entity.UpdateFromPeer(peer, props);
                if (props == null || props.Count == 0)
                {
                    continue;
                }

				entity.PropsSetter = peer;
				entity.SetSerializedProps(props, singlePeerMode);
			}
		}

		/// <summary>
		/// Subclasses return false to reject every update request from this peer.
		/// </summary>
		protected virtual bool OnUpdateEntityFromPeer(TPeer peer)
		{
			return true;
		}

		protected abstract SyncEntityBase<TPeer> OnCreateEntityFromPeer(
			TPeer peer, int entityID, byte entityType, Dictionary<byte, object> serializedProps);

		/// <summary>
		/// The RPC runs locally and is then relayed to the visible peers other than the caller, but
		/// only if InvokeRPC returns true and some peer is attached.
		/// </summary>
		public virtual void PeerEntityRPC(TPeer peer, int entityID, byte funcID, object[] param)
		{
			if (peer == null)
			{
				CommonLogger.Warn("[SyncViewBase.PeerEntityRPC] peer is null! peer=" + peer);
				return;
			}
			if (!OnEntityRPCFromPeer(peer))
			{
				return;
			}

			object entity;
			if (!EntityTable.TryGetValue(entityID, out entity))
			{
				CommonLogger.Warn("[SyncViewBase.PeerEntityRPC] entity not found! entityID=" + entityID + " peer=" + peer);
				return;
			}

			SyncEntityBase<TPeer> syncEntity = entity as SyncEntityBase<TPeer>;
			if (!syncEntity.PeerFilter.IsPeerVisible(peer))
			{
				CommonLogger.Warn("[SyncViewBase.PeerEntityRPC] entity RPC filtered! peer=" + peer);
				return;
			}
			// InvokeRPCFromPeer returning false stops the call before it runs locally.
			if (!syncEntity.InvokeRPCFromPeer(peer, funcID, param))
			{
				return;
			}

			// InternalRPCCaller is set only for the length of the local invoke, so the handler can
			// see which peer made the call.
			syncEntity.InternalRPCCaller = peer;
			// Array.Clone gives a shallow copy, so if the local handler replaces array elements,
			// the relayed param stays unchanged.
			if (syncEntity.InvokeRPC(funcID, null == param ? null : (object[])param.Clone()) && PeerCount != 0)
			{
				DefaultPeer.SendSyncEntityRPC(ViewType, syncEntity.PeerFilter.GetBroadcastArrayExcept(peer), syncEntity.EntityID, funcID, param);
			}
			syncEntity.InternalRPCCaller = null;
		}

		protected virtual bool OnEntityRPCFromPeer(TPeer peer)
		{
			return true;
		}

		/// <summary>
		/// RemoveFromPeer lets the entity refuse the removal; the relay goes out only if another
		/// peer exists.
		/// </summary>
		public virtual void PeerRemoveEntity(TPeer peer, int entityID)
		{
			if (peer == null)
			{
				CommonLogger.Warn("[SyncViewBase.PeerRemoveEntity] Wrong arguments! peer=null");
				return;
			}

			if (!OnRemoveEntityFromPeer(peer))
			{
				return;
			}

			object objEntity;
			if (!EntityTable.TryGetValue(entityID, out objEntity))
			{
				CommonLogger.Warn("[SyncViewBase.PeerRemoveEntity] entity not found! entityID=" + entityID + "peer=" + peer);
				return;
			}
			SyncEntityBase<TPeer> entity = objEntity as SyncEntityBase<TPeer>;

			if (!entity.RemoveFromPeer(peer))
			{
				return;
			}

			if (PeerCount > 1)
			{
				DefaultPeer.SendSyncRemoveEntity(ViewType, entity.PeerFilter.GetBroadcastArrayExcept(peer), entityID);
			}

			EntityTable.Remove(entityID);
			entity.Destroy();
		}

		/// <summary>
		/// NoFilter removals are gathered into one message to all peers except the sender, while
		/// filtered entities send at once.
		/// </summary>
		public virtual void PeerRemoveEntities(TPeer peer, int[] entityIDArray)
		{
			if (peer == null || entityIDArray == null || entityIDArray.Length == 0)
			{
				CommonLogger.Warn("[SyncViewBase.PeerRemoveEntities] Wrong arguments!" +
					(peer == null ? " peer=null" : "") +
					(entityIDArray == null ? " entityIDArray=null" : entityIDArray.Length.ToString()));
				return;
			}

			if (!OnRemoveEntityFromPeer(peer))
			{
				return;
			}

			foreach (int entityID in entityIDArray)
			{
				object objEntity;
				if (!EntityTable.TryGetValue(entityID, out objEntity))
				{
					CommonLogger.Warn("[SyncViewBase.PeerRemoveEntities] entity not found! entityID=" + entityID + "peer=" + peer);
					continue;
				}
				SyncEntityBase<TPeer> entity = objEntity as SyncEntityBase<TPeer>;

				if (!entity.RemoveFromPeer(peer))
				{
					continue;
				}

				if (PeerCount > 1)
				{
					if (entity.PeerFilter.Mode == EntityFilterMode.NoFilter)
					{
						_updateEntityIDList.Add(entityID);
					}
					else
					{
						DefaultPeer.SendSyncRemoveEntity(ViewType, entity.PeerFilter.GetBroadcastArrayExcept(peer), entityID);
					}
				}

				EntityTable.Remove(entityID);
				entity.Destroy();
			}

			// Nothing was batched, either because only the sender is attached or because every
			// entity was filtered or skipped.
			if (_updateEntityIDList.Count == 0)
			{
				return;
			}
			DefaultPeer.SendSyncRemoveEntities(ViewType, GetBroadcastArrayExcept(peer), _updateEntityIDList.ToArray());
			_updateEntityIDList.Clear();
		}

		protected virtual bool OnRemoveEntityFromPeer(TPeer peer)
		{
			return true;
		}

		#endregion Entity Relative
	}
}
