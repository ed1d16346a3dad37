/*
 * Adds peer awareness to a synced entity: per-peer visibility filtering, RPC sending, and hooks
 * for updates, RPCs and removals that arrive from a peer. The nested Filter decides which peers of
 * its view see the entity, in no-filter, whitelist or blacklist mode. It keeps precomputed
 * broadcast arrays so that sends need not rebuild peer lists. Those caches exist only once a view
 * is attached through SetView; after that, list edits and peer-pool changes patch them step by
 * step. Mode changes also send create or remove messages through the view's default peer. The
 * internal FromPeer methods only forward to protected virtual hooks that subclasses override.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenlebex.Framework.SyncEntityFramework;
using Zenlebex.Framework.Logging;


namespace Zenlebex.Framework.SyncEntityFramework
{
    public abstract class SyncEntityBase<TPeer> : SyncEntityBase where TPeer : class, ISyncPeer<TPeer>
    {
        /// <summary>
        /// One queued RPC call: its target peers, function ID and arguments.
        /// </summary>
        internal class RPCCacheData
        {
            public TPeer[] TargetPeers;
            public byte FuncID;
            public object[] Param;
        }
        public class Filter
        {
            private SyncViewBase<TPeer> _view;
            private SyncEntityBase _entity;

            private EntityFilterMode _mode;

            private HashSet<TPeer> _whiteList;
            /// <summary>
            /// Whitelisted peers of the view, which is the whitelist-mode broadcast array. It is
            /// non-null only once the caches are built, and that is what WhiteListReady tests.
            /// </summary>
            private TPeer[] _whiteNullCache;
            /// <summary>
            /// Peers of the view that are not whitelisted, meaning the peers that don't see the
            /// entity in whitelist mode.
            /// </summary>
            private TPeer[] _whiteInverseCache;
            /// <summary>
            /// Per-peer arrays holding the whitelisted peers minus that peer, filled lazily by
            /// GetBroadcastArrayExcept; only whitelisted peers ever become keys.
            /// </summary>
            private Dictionary<TPeer, TPeer[]> _whiteCacheTable;

            private HashSet<TPeer> _blackList;
            /// <summary>
            /// Peers of the view that are not blacklisted, which is the blacklist-mode broadcast
            /// array. SplitTo receives the two out arrays in the opposite order from the whitelist
            /// call.
            /// </summary>
            private TPeer[] _blackNullCache;
            /// <summary>
            /// Blacklisted peers of the view, meaning those hidden in blacklist mode.
            /// </summary>
            private TPeer[] _blackInverseCache;
            /// <summary>
            /// Per-peer arrays holding the visible peers minus that peer, kept only for peers that
            /// are not blacklisted.
            /// </summary>
            private Dictionary<TPeer, TPeer[]> _blackCacheTable;


            /// <summary>
            /// A new filter starts in NoFilter mode with no view, no lists and no caches. Until
            /// SetView runs, IsPeerVisible answers false and the broadcast getters return null.
            /// </summary>
            internal Filter(SyncEntityBase entity)
            {
                this._entity = entity;
                this._mode = EntityFilterMode.NoFilter;
            }

            // 只能由View主動要求建立Filter
            internal void SetView(SyncViewBase<TPeer> view)
            {
                // The view is bound once; a null view or any later call is ignored.
                if (view == null || this._view != null) return;

                this._view = view;
                // Lists filled before the view arrived are split against the view's peers here.
                // For example, peers {A,B,C} with whitelist {A} give whiteNullCache [A] and
                // whiteInverseCache [B,C].
                if (this._whiteList != null)
                {
                    this._view.PeerArray.SplitTo(this._whiteList, out this._whiteNullCache, out this._whiteInverseCache);
                    this._whiteCacheTable = new Dictionary<TPeer, TPeer[]>();
                }
                if (this._blackList != null)
                {
                    this._view.PeerArray.SplitTo(this._blackList, out this._blackInverseCache, out this._blackNullCache);
                    this._blackCacheTable = new Dictionary<TPeer, TPeer[]>();
                }
            }

            // 過濾方法
            public bool IsPeerVisible(TPeer peer)
            {
                // With no view attached, no peer is visible, whatever the mode.
                if (this._view == null) return false;

                if (this._mode == EntityFilterMode.NoFilter) return true;
                if (this._mode == EntityFilterMode.UseWhiteList) return this._whiteList.Contains(peer);
                else return !this._blackList.Contains(peer);
            }

            internal TPeer[] GetBroadcastArray()
            {
                if (this._view == null) return null;

                if (this._mode == EntityFilterMode.NoFilter) return this._view.GetBroadcastArray();
                if (this._mode == EntityFilterMode.UseWhiteList) return this._whiteNullCache;
                return this._blackNullCache;
            }

            // RPC除Caller以外的receiver
            internal TPeer[] GetBroadcastArrayExcept(TPeer peer)
            {
                if (this._view == null) return null;
                // A null peer means there is no caller to exclude, so the full broadcast array is
                // returned.
                if (peer == null) return this.GetBroadcastArray();

                TPeer[] res = null;

                if (this._mode == EntityFilterMode.NoFilter) res = this._view.GetBroadcastArrayExcept(peer);
                else if (this._mode == EntityFilterMode.UseWhiteList)
                {
                    // try cache
                    if (this._whiteCacheTable.TryGetValue(peer, out res)) return res;

                    // get
                    if (!this._whiteList.Contains(peer)) return this._whiteNullCache;
                    // A whitelisted peer's array is built once and cached. A non-whitelisted peer
                    // is already absent from whiteNullCache, so that shared array is returned
                    // above without caching.
                    res = this._whiteNullCache.Remove(peer);

                    // cache
                    this._whiteCacheTable.Add(peer, res);
                }
                else
                {
                    // try cache
                    if (this._blackCacheTable.TryGetValue(peer, out res)) return res;

                    // get
                    if (this._blackList.Contains(peer)) return this._blackNullCache;
                    // Same rule inverted: a blacklisted peer is already missing from
                    // blackNullCache, so only visible peers get a cached array. With blacklist {B}
                    // over {A,B,C}, excluding A gives [C], which is cached, while excluding B
                    // returns [A,C].
                    res = this._blackNullCache.Remove(peer);
                    
                    // cache
                    this._blackCacheTable.Add(peer, res);
                }
                return res;
            }

            // 更新Cache
            internal void SetPeerPoolAdd(TPeer peerAdded)
            {
                // Handles a peer added to the view's pool. The code treats the newcomer as
                // unlisted, so it is hidden under the whitelist and visible under the blacklist.
                if (this._whiteList != null && this.WhiteListReady)
                {
                    // update white array
                    // WhiteCacheTable and WhiteNullCache dont need update
                    this._whiteInverseCache = this._whiteInverseCache.Appand(peerAdded);
                }
                if (this._blackList != null && this.BlackListReady)
                {
                    // update black array
                    this._blackNullCache = this._blackNullCache.Appand(peerAdded);
                    // Every cached except-array must now include the newcomer, so each one is
                    // rebuilt from the new blackNullCache.
                    foreach (TPeer peer in this._blackCacheTable.Keys.ToArray())
                        this._blackCacheTable[peer] = this._blackNullCache.Remove(peer);
                }
            }
            /// <summary>
            /// Handles a peer leaving the pool. The peer is dropped from both lists outright, not
            /// just from the caches, so a peer that returns starts unlisted.
            /// </summary>
            internal void SetPeerPoolRemove(TPeer peerRemoved)
            {
                bool isPeerContainedByWhiteList;
                if (this._whiteList != null)
                {
                    isPeerContainedByWhiteList = this._whiteList.Remove(peerRemoved); // need remove from white list
                    if (this.WhiteListReady)
                    {
                        if (isPeerContainedByWhiteList)
                        {
                            // whiteNullCache is rebuilt from the set rather than patched, and then
                            // every remaining per-peer array is recomputed from it.
                            this._whiteNullCache = this._whiteList.ToArray();
                            this._whiteCacheTable.Remove(peerRemoved);
                            foreach (TPeer peer in this._whiteCacheTable.Keys.ToArray())
                                this._whiteCacheTable[peer] = this._whiteNullCache.Remove(peer);
                        }
                        else
                        {
                            this._whiteInverseCache = this._whiteInverseCache.Remove(peerRemoved);
                        }
                    }
                }
                if (this._blackList != null)
                {
                    // The flag is reused here, and now holds whether the peer was blacklisted.
                    isPeerContainedByWhiteList = this._blackList.Remove(peerRemoved); // need remove from black list
                    if (this.BlackListReady)
                    {
                        if (isPeerContainedByWhiteList)
                        {
                            // A departing blacklisted peer was never in blackNullCache or in the
                            // cache table, so only the hidden array changes.
                            this._blackInverseCache = this._blackList.ToArray();
                        }
                        else
                        {
                            // A departing visible peer is taken out of the broadcast array and its
                            // own cache entry is dropped; all other entries are then rebuilt.
                            this._blackNullCache = this._blackNullCache.Remove(peerRemoved);
                            this._blackCacheTable.Remove(peerRemoved);
                            foreach (TPeer peer in this._blackCacheTable.Keys.ToArray())
                                this._blackCacheTable[peer] = this._blackNullCache.Remove(peer);
                        }
                    }
                }
            }

            // Mode Setter
            public EntityFilterMode Mode
            {
                get { return this._mode; }
                // Changing mode brings clients in line with the new visibility. Peers that become
                // hidden get SendSyncRemoveEntity, and peers that become visible get
                // SendSyncCreateEntity with a full property snapshot, both sent through the view's
                // DefaultPeer. Without a view, nothing is sent: leaving NoFilter only creates the
                // chosen list, and then the mode is stored.
                set
                {
                    // Setting the current mode again sends nothing.
                    if (this._mode == value) return;

                    // Setup List
                    if (this._mode == EntityFilterMode.NoFilter)
                    {
                        if (value == EntityFilterMode.UseWhiteList)
                        {
                            if (this._whiteList == null) this._whiteList = new HashSet<TPeer>();
                            if (this._view != null)
                            {
                                // Caches left over from an earlier whitelist period are reused,
                                // not rebuilt, because list edits keep them current in every mode.
                                if (!this.WhiteListReady) 
                                {
                                    this._view.PeerArray.SplitTo(this._whiteList, out this._whiteNullCache, out this._whiteInverseCache);
                                    this._whiteCacheTable = new Dictionary<TPeer, TPeer[]>();
                                }
                                // init状態whiteNullCache為空
                                // set to white mode 要把不在wlList的peer刪除
                                TPeer peerServiceProvider = this._view.DefaultPeer;
                                // For example, with view peers {A,B,C} and whitelist {A}, the
                                // entity is removed on B and C.
                                peerServiceProvider.SendSyncRemoveEntity(this._view.ViewType, this._whiteInverseCache, this._entity.EntityID);
                            }
                        }
                        else
                        {
                            if (this._blackList == null) this._blackList = new HashSet<TPeer>();
                            if (this._view != null)
                            {
                                if (!this.BlackListReady)
                                {
                                    this._view.PeerArray.SplitTo(this._blackList, out this._blackInverseCache, out this._blackNullCache);
                                    this._blackCacheTable = new Dictionary<TPeer, TPeer[]>();
                                }
                                // init状態blackInverseCache為空
                                // set to black mode 要把不在blList的peer刪除
                                TPeer peerServiceProvider = this._view.DefaultPeer;
                                // Only blacklisted peers lose the entity; every other peer already
                                // had it under NoFilter.
                                peerServiceProvider.SendSyncRemoveEntity(this._view.ViewType, this._blackInverseCache, this._entity.EntityID);
                            }
                        }
                    }
                    else // except NoFilter
                    {
                        if (this._view != null)
                        {
                            if (this._mode == EntityFilterMode.UseWhiteList)
                            {
                                if (value == EntityFilterMode.NoFilter)
                                {
                                    // dismiss white list, send create to all
                                    // NoFilter下whiteNullCache為空
                                    TPeer peerServiceProvider = this._view.DefaultPeer;
                                    // Peers outside the whitelist were hidden and now see the
                                    // entity again, so each gets a create carrying all current
                                    // props.
                                    peerServiceProvider.SendSyncCreateEntity(
                                        this._view.ViewType, this._whiteInverseCache,
                                        this._entity.EntityID, this._entity.EntityType, this._entity.GetAllSerializedProps());
                                }
                                else // BlackList
                                {
                                    if (this._blackList == null) this._blackList = new HashSet<TPeer>();
                                    if (!this.BlackListReady)
                                    {
                                        this._view.PeerArray.SplitTo(this._blackList, out this._blackInverseCache, out this._blackNullCache);
                                        this._blackCacheTable = new Dictionary<TPeer, TPeer[]>();
                                    }

                                    // send create
                                    // 對於whiteList沒有的,肯定不在blackList中! 所以由blackNullCache substract whitelist
                                    TPeer peerServiceProvider = this._view.DefaultPeer;
                                    // Newly visible peers are those neither blacklisted nor
                                    // whitelisted, since they were hidden before and are shown
                                    // now.
                                    peerServiceProvider.SendSyncCreateEntity(
                                        this._view.ViewType, this._blackNullCache.Substract(this._whiteList),
                                        this._entity.EntityID, this._entity.EntityType, this._entity.GetAllSerializedProps());

                                    // send remove
                                    peerServiceProvider = this._view.DefaultPeer;
                                    // Newly hidden peers are those both whitelisted and
                                    // blacklisted. For example, with peers {A,B,C}, whitelist
                                    // {A,B} and blacklist {B}, C gets a create, B gets a remove,
                                    // and A keeps the entity.
                                    peerServiceProvider.SendSyncRemoveEntity(
                                        this._view.ViewType, this._whiteNullCache.Intersect(this._blackList),
                                        this._entity.EntityID);
                                }
                            }
                            else // original as black list
                            {
                                if (value == EntityFilterMode.NoFilter)
                                {
                                    // dismiss black list, send create to all
                                    // NoFilter下blackNullCache為空
                                    TPeer peerServiceProvider = this._view.DefaultPeer;
                                    // Blacklisted peers were hidden and now see the entity again.
                                    peerServiceProvider.SendSyncCreateEntity(
                                        this._view.ViewType, this._blackInverseCache,
                                        this._entity.EntityID, this._entity.EntityType, this._entity.GetAllSerializedProps());
                                }
                                else // WhiteList
                                {
                                    if (this._whiteList == null) this._whiteList = new HashSet<TPeer>();
                                    if (!this.WhiteListReady)
                                    {
                                        this._view.PeerArray.SplitTo(this._whiteList, out this._whiteNullCache, out this._whiteInverseCache);
                                        this._whiteCacheTable = new Dictionary<TPeer, TPeer[]>();
                                    }

                                    // send create
                                    TPeer peerServiceProvider = this._view.DefaultPeer;
                                    // Newly visible peers are those that are whitelisted and were
                                    // blacklisted.
                                    peerServiceProvider.SendSyncCreateEntity(
                                        this._view.ViewType, this._whiteNullCache.Intersect(this._blackList),
                                        this._entity.EntityID, this._entity.EntityType, this._entity.GetAllSerializedProps());

                                    // send remove
                                    peerServiceProvider = this._view.DefaultPeer;
                                    // Newly hidden peers are those that were visible under the
                                    // blacklist but are not whitelisted.
                                    peerServiceProvider.SendSyncRemoveEntity(
                                        this._view.ViewType, this._blackNullCache.Substract(this._whiteList),
                                        this._entity.EntityID);
                                }
                            }
                        }
                    }

                    // chage mode
                    this._mode = value;
                }
            }
            /// <summary>
            /// True once the whitelist caches exist, which requires an attached view; before that,
            /// list edits touch only the set.
            /// </summary>
            private bool WhiteListReady { get { return this._whiteNullCache != null; } }
            public bool WhiteListAdd(TPeer peer)
            {
                // Once a view exists, only peers in its pool can be listed; any other peer is
                // logged and refused.
                if (this._view != null && !this._view.PeerSet.Contains(peer))
                {
                    CommonLogger.Warn("[SyncEntityBase<" + typeof(TPeer).ToString() + ">.Filter.WhiteListAdd] Wrong peer! peer=" + peer.ToString());
                    return false;
                }

                if (this._whiteList == null) this._whiteList = new HashSet<TPeer>();
                else if (this._whiteList.Contains(peer)) return false;

                this._whiteList.Add(peer);
                // Edits here change visibility for later sends only; no create or remove message
                // is sent from the list methods.
                if (this.WhiteListReady)
                {
                    this._whiteNullCache = this._whiteNullCache.Appand(peer);
                    this._whiteInverseCache = this._whiteInverseCache.Remove(peer);
                    // Every per-peer array must now include the added peer, so all of them are
                    // rebuilt; the added peer gets its own entry lazily on its next query.
                    foreach (TPeer key in this._whiteCacheTable.Keys.ToArray())
                        this._whiteCacheTable[key] = this._whiteNullCache.Remove(key);
                }
                return true;
            }
            public bool WhiteListRemove(TPeer peer)
            {
                if (this._whiteList == null) return false;
                bool res = this._whiteList.Remove(peer);
                if (res && this.WhiteListReady)
                {
                    this._whiteNullCache = this._whiteNullCache.Remove(peer);
                    this._whiteInverseCache = this._whiteInverseCache.Appand(peer);
                    // The removed peer loses its entry, because non-whitelisted peers are never
                    // cached.
                    this._whiteCacheTable.Remove(peer);
                    foreach (TPeer key in this._whiteCacheTable.Keys.ToArray())
                        this._whiteCacheTable[key] = this._whiteNullCache.Remove(key);
                }
                return res;
            }
            public void WhiteListClear()
            {
                if (this._whiteList == null || this._whiteList.Count == 0) return;
                this._whiteList.Clear();
                if (this.WhiteListReady)
                {
                    // With nobody whitelisted, the broadcast array is empty and every view peer is
                    // hidden, so no peer keeps a cache entry.
                    this._whiteNullCache = new TPeer[0];
                    this._whiteInverseCache = this._view.PeerArray;
                    this._whiteCacheTable.Clear();
                }
            }
            public bool WhiteListContains(TPeer peer)
            {
                return this._whiteList != null && this._whiteList.Contains(peer);
            }
            public int WhiteListCount()
            {
                if (this._whiteList != null) return this._whiteList.Count;
                return 0;
            }

            private bool BlackListReady { get { return this._blackNullCache != null; } }
            public bool BlackListAdd(TPeer peer)
            {
                if (this._view != null && !this._view.PeerSet.Contains(peer))
                {
                    CommonLogger.Warn("[SyncEntityBase<" + typeof(TPeer).ToString() + ">.Filter.BlackListAdd] Wrong peer! peer=" + peer.ToString());
                    return false;
                }

                if (this._blackList == null) this._blackList = new HashSet<TPeer>();
                else if (this._blackList.Contains(peer)) return false;

                this._blackList.Add(peer);
                if (this.BlackListReady)
                {
                    // A blacklisted peer leaves the broadcast array and loses its cache entry, and
                    // every other entry is rebuilt without it.
                    this._blackNullCache = this._blackNullCache.Remove(peer);
                    this._blackInverseCache = this._blackInverseCache.Appand(peer);
                    this._blackCacheTable.Remove(peer);
                    foreach (TPeer key in this._blackCacheTable.Keys.ToArray())
                        this._blackCacheTable[key] = this._blackNullCache.Remove(key);
                }
                return true;
            }
            public bool BlackListRemove(TPeer peer)
            {
                if (this._blackList == null) return false;
                bool res = this._blackList.Remove(peer);
                if (res && this.BlackListReady)
                {
                    // The unlisted peer is visible again, and its own cache entry is created on
                    // demand.
                    this._blackNullCache = this._blackNullCache.Appand(peer);
                    this._blackInverseCache = this._blackInverseCache.Remove(peer);
                    foreach (TPeer key in this._blackCacheTable.Keys.ToArray())
                        this._blackCacheTable[key] = this._blackNullCache.Remove(key);
                }
                return res;
            }
            public void BlackListClear()
            {
                if (this._blackList == null || this._blackList.Count == 0) return;
                this._blackList.Clear();
                if (this.BlackListReady)
                {
                    // Nobody is blacklisted any more, so the broadcast array becomes the view's
                    // full peer array, and each cached entry is fetched from the view.
                    this._blackNullCache = this._view.PeerArray;
                    foreach (TPeer peer in this._blackCacheTable.Keys.ToArray())
                        this._blackCacheTable[peer] = this._view.GetBroadcastArrayExcept(peer);
                }
            }
            public bool BlackListContains(TPeer peer)
            {
                return this._blackList != null && this._blackList.Contains(peer);
            }
            public int BlackListCount()
            {
                if (this._blackList != null) return this._blackList.Count;
                return 0;
            }

            /// <summary>
            /// Drops only the per-peer except-arrays. The lists, the broadcast arrays and the mode
            /// all stay, and the entries are rebuilt lazily on the next query.
            /// </summary>
            public void Clean()
            {
                if (this._whiteCacheTable != null) this._whiteCacheTable.Clear();
                if (this._blackCacheTable != null) this._blackCacheTable.Clear();
            }
        }

        internal List<RPCCacheData> RPCCacheList;

        internal abstract TPeer PropsSetter { get; set; }

        public Filter PeerFilter;

        // Public API
        public abstract void SendRPC(TPeer targetPeer, byte funcID, params object[] param);
        public abstract void SendRPC(TPeer[] targetPeers, byte funcID, params object[] param);

        // Internal API
        internal Dictionary<byte, object> UpdateFromPeer(TPeer senderPeer, Dictionary<byte, object> serializedProps)
        {
            // The hook's return value is the result, so an override can drop or replace entries in
            // the props a peer sent.
            return this.OnUpdateFromPeer(senderPeer, serializedProps);
        }
        internal abstract bool InvokeRPC(byte funcID, object[] param);

        internal bool InvokeRPCFromPeer(TPeer senderPeer, byte funcID, object[] param)
        {
            return this.OnInvokeRPCFromPeer(senderPeer, funcID, param);
        }
        internal bool RemoveFromPeer(TPeer peer)
        {
            return this.OnRemoveFromPeer(peer);
        }

        // Protected API
        protected virtual Dictionary<byte, object> OnUpdateFromPeer(TPeer senderPeer, Dictionary<byte, object> serializedProps)
        {
            // By default, every property the peer sent is kept.
            return serializedProps;
        }
        protected virtual bool OnInvokeRPCFromPeer(TPeer senderPeer, byte funcID, object[] param)
        {
            // By default, returns true for any peer and function ID.
            return true;
        }
        protected virtual bool OnRemoveFromPeer(TPeer peer)
        {
            // By default, returns true for every peer.
            return true;
        }

        /// <summary>
        /// Gives subclasses read-only access to InternalRPCCaller.
        /// </summary>
        protected TPeer RPCCaller { get { return this.InternalRPCCaller; } }
        internal TPeer InternalRPCCaller;
    }
}
