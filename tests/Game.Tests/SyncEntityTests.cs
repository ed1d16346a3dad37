using System.Collections.Generic;
using ExitGames.Client.Photon;
using Xunit;
using Zenlebex.Framework.PhotonClientUtility;
using Zenlebex.Framework.SyncEntityFramework;

namespace Game.Tests
{
    /// <summary>
    /// A client peer and view over the Photon stand-in, against a small in-test server that
    /// speaks the sync event codes 0 to 6.
    /// </summary>
    public class SyncEntityTests
    {
        public class Peer : SyncPhotonPeerBase<Peer>
        {
            public Peer() : base(ConnectionProtocol.Udp, true, 0, false)
            {
            }
        }

        /// <summary>
        /// The 1 passed to the base is the same number the server puts under key 0 of each event it
        /// sends.
        /// </summary>
        public class View : SyncViewBase<Peer>
        {
            public List<Entity> Created = new List<Entity>();

            public View() : base(1)
            {
            }

            /// <summary>
            /// Exposes the base's UpdateTree to the test; Pump calls it only after peer.Update.
            /// </summary>
            public void Update()
            {
                UpdateTree();
            }

            protected override void OnPeerAttached(Peer peer)
            {
            }

            protected override void OnPeerDetached(Peer peer)
            {
            }

            /// <summary>
            /// Returns null because this View is never asked to create an entity itself: all its
            /// entities arrive from the server.
            /// </summary>
            protected override SyncEntityBase<Peer> OnCreateEntityFromView(int entityID, byte entityType, object state)
            {
                return null;
            }

            /// <summary>
            /// Builds the entity from the server's property dictionary: the create event's {0: 100}
            /// leaves Hp at 100. Created is how the test gets hold of it.
            /// </summary>
            protected override SyncEntityBase<Peer> OnCreateEntityFromPeer(Peer peer, int entityID, byte entityType, Dictionary<byte, object> serializedProps)
            {
                Entity entity = new Entity(entityID, entityType, serializedProps);
                Created.Add(entity);
                return entity;
            }
        }

        public class Entity : SyncEntityBase<Entity, Peer, View>
        {
            /// <summary>
            /// The ID is the key under which this field travels: key 0 is Hp and key 1 is Speed in
            /// every dictionary the test sends or reads.
            /// </summary>
            [EntityProp(ID = 0)]
            public int Hp;
            [EntityProp(ID = 1)]
            public float Speed;
            public List<string> Calls = new List<string>();

            public Entity(int entityID, byte entityType, Dictionary<byte, object> serializedProps)
                : base(entityID, entityType, serializedProps)
            {
            }

            /// <summary>
            /// Hp alone is marked out of date, so only key 0 goes out. Speed, which was set by the
            /// server's update, is not sent back.
            /// </summary>
            public void SetHp(int hp)
            {
                Hp = hp;
                SetPropOutOfDate(0);
            }

            /// <summary>
            /// The server's RPC event names this method by ID 3 and passes its arguments in order:
            /// [5, "boss"] records "boss:5".
            /// </summary>
            [EntityRPC(ID = 3)]
            private void Hit(int damage, string from)
            {
                Calls.Add(from + ":" + damage);
            }
        }

        /// <summary>
        /// Keeps the last client that connected and every request it sends. Send uses Client, which
        /// stays null until OnConnected has run.
        /// </summary>
        public class Server : InProcessServer
        {
            public ServerConnection Client;
            public List<OperationRequest> Requests = new List<OperationRequest>();

            public override void OnConnected(ServerConnection connection)
            {
                Client = connection;
            }

            public override void OnOperationRequest(ServerConnection connection, OperationRequest request)
            {
                Requests.Add(request);
            }

            public void Send(byte code, Dictionary<byte, object> parameters)
            {
                Client.SendEvent(new EventData { Code = code, Parameters = parameters });
            }
        }

        private static void Pump(Peer peer, View view)
        {
            peer.Update();
            view.Update();
        }

        [Fact]
        public void EntityIsCreatedUpdatedAndCalledByServer()
        {
            Server server = new Server();
            // The server listens before the peer connects, on the same address that Connect and
            // Close use.
            InProcessServer.Listen("127.0.0.1:5901", server);
            Peer peer = new Peer();
            View view = new View();
            view.AttachPeer(peer);
            // Connect returning true only starts the connection: IsConnected is asserted after the
            // next Pump.
            Assert.True(peer.Connect("127.0.0.1:5901", "Game"));
            Pump(peer, view);
            Assert.True(peer.IsConnected);

            // Keys of a create event: 0 holds the view's number, 1 the entity ID (7), 2 the entity
            // type (3) and 3 the property dictionary.
            server.Send(0, new Dictionary<byte, object> { { 0, 1 }, { 1, 7 }, { 2, (byte)3 }, { 3, new Dictionary<byte, object> { { 0, 100 } } } });
            Pump(peer, view);
            Entity entity = Assert.Single(view.Created);
            Assert.Equal(7, entity.EntityID);
            Assert.Equal(100, entity.Hp);

            // An update event names the view and entity the same way, with the changed properties
            // under key 2: key 1 sets Speed to 1.5.
            server.Send(2, new Dictionary<byte, object> { { 0, 1 }, { 1, 7 }, { 2, new Dictionary<byte, object> { { 1, 1.5f } } } });
            Pump(peer, view);
            Assert.Equal(1.5f, entity.Speed);

            // An RPC event puts the method ID under key 2 and the argument array under key 3.
            server.Send(4, new Dictionary<byte, object> { { 0, 1 }, { 1, 7 }, { 2, (byte)3 }, { 3, new object[] { 5, "boss" } } });
            Pump(peer, view);
            Assert.Equal(new[] { "boss:5" }, entity.Calls);

            entity.SetHp(80);
            entity.SendRPC((byte)3, 1, "me");
            Pump(peer, view);
            Pump(peer, view);

            // The client sends its RPC and its own change, never the server's values back.
            Assert.Equal(new byte[] { 4, 3 }, server.Requests.ConvertAll(r => r.OperationCode).ToArray());
            // The client's RPC request uses the same layout as event 4, with its arguments (1,
            // "me") under key 3.
            Assert.Equal(new object[] { 1, "me" }, (object[])server.Requests[0].Parameters[3]);
            // Updates travel under key 2 as an array holding one dictionary per entity. Here there
            // is one entity, and its dictionary holds only Hp.
            Dictionary<byte, object>[] updates = (Dictionary<byte, object>[])server.Requests[1].Parameters[2];
            Assert.Equal(new Dictionary<byte, object> { { 0, 80 } }, Assert.Single(updates));
            // Closes the listener so that its address is free again.
            InProcessServer.Close("127.0.0.1:5901");
        }

        /// <summary>
        /// A server-side peer that only records to whom the view sends what.
        /// </summary>
        public class ListPeer : ISyncPeer<ListPeer>
        {
            /// <summary>
            /// All three peers share one Log, so a single list keeps the order of every send.
            /// </summary>
            public string Name;
            public List<string> Log;

            /// <summary>
            /// Writes the action, a space, then the peer names joined by commas. An empty peer
            /// array still logs an entry, such as "Remove ".
            /// </summary>
            private void Record(string what, ListPeer[] peers)
            {
                Log.Add(what + " " + string.Join(",", System.Array.ConvertAll(peers, p => p.Name)));
            }

            public void AttachView(int viewType, ISyncView<ListPeer> view) { }
            public void DetachView(int viewType) { }
            public void SendSyncCreateEntity(int viewType, ListPeer[] peers, int entityID, byte type, Dictionary<byte, object> props) { Record("Create", peers); }
            public void SendSyncCreateEntities(int viewType, ListPeer[] peers, int[] entityIDArray, byte[] typeArray, Dictionary<byte, object>[] propsArray) { Record("Creates", peers); }
            public void SendSyncUpdateEntity(int viewType, ListPeer[] peers, int entityID, Dictionary<byte, object> props) { Record("Update", peers); }
            public void SendSyncUpdateEntities(int viewType, ListPeer[] peers, int[] entityIDArray, Dictionary<byte, object>[] propsArray) { Record("Updates", peers); }
            public void SendSyncEntityRPC(int viewType, ListPeer[] peers, int entityID, byte funcID, object[] param) { Record("RPC", peers); }
            public void SendSyncRemoveEntity(int viewType, ListPeer[] peers, int entityID) { Record("Remove", peers); }
            public void SendSyncRemoveEntities(int viewType, ListPeer[] peers, int[] entityIDArray) { Record("Removes", peers); }
        }

        public class ListView : SyncViewBase<ListPeer>
        {
            public ListView() : base(1)
            {
            }

            /// <summary>
            /// CreateEntity(0) goes through OnCreateEntityFromView, so the cast to ListEntity
            /// holds.
            /// </summary>
            public ListEntity Create()
            {
                return (ListEntity)CreateEntity(0);
            }

            protected override void OnPeerAttached(ListPeer peer) { }
            protected override void OnPeerDetached(ListPeer peer) { }

            protected override SyncEntityBase<ListPeer> OnCreateEntityFromView(int entityID, byte entityType, object state)
            {
                return new ListEntity(entityID, entityType);
            }

            /// <summary>
            /// Returns null because these tests only create entities on the view's side.
            /// </summary>
            protected override SyncEntityBase<ListPeer> OnCreateEntityFromPeer(ListPeer peer, int entityID, byte entityType, Dictionary<byte, object> serializedProps)
            {
                return null;
            }
        }

        public class ListEntity : SyncEntityBase<ListEntity, ListPeer, ListView>
        {
            public ListEntity(int entityID, byte entityType) : base(entityID, entityType, null)
            {
            }

            /// <summary>
            /// ID 1 is the function ID that the relay test passes to PeerEntityRPC.
            /// </summary>
            [EntityRPC(ID = 1)]
            private bool Ping()
            {
                return true;
            }
        }

        /// <summary>
        /// Peers are attached in the order A, B, C, and the logged name lists follow that order.
        /// </summary>
        private static ListView ViewWithPeers(List<string> log, out ListPeer[] peers)
        {
            ListView view = new ListView();
            peers = new[] { new ListPeer { Name = "A", Log = log }, new ListPeer { Name = "B", Log = log }, new ListPeer { Name = "C", Log = log } };
            foreach (ListPeer peer in peers)
            {
                view.AttachPeer(peer);
            }
            return view;
        }

        [Fact]
        public void BlackListedPeerDoesNotGetRelayedRPC()
        {
            List<string> log = new List<string>();
            ListPeer[] peers;
            ListView view = ViewWithPeers(log, out peers);
            ListEntity entity = view.Create();
            entity.PeerFilter.BlackListAdd(peers[0]);
            entity.PeerFilter.Mode = EntityFilterMode.UseBlackList;
            // Clearing the log drops the "Create A,B,C" entry sent when the entity was made before
            // any filter applied.
            log.Clear();

            // B sends the RPC and A is blacklisted, so the relay reaches only C.
            view.PeerEntityRPC(peers[1], entity.EntityID, 1, new object[0]);

            Assert.Equal(new[] { "RPC C" }, log);
        }

        [Fact]
        public void SwitchingBetweenWhiteAndBlackListSendsCreateAndRemove()
        {
            List<string> log = new List<string>();
            ListPeer[] peers;
            ListView view = ViewWithPeers(log, out peers);
            ListEntity entity = view.Create();
            // Entry by entry: the unfiltered creation reaches all three peers. Whitelisting A then
            // removes the entity from B and C. The blacklist, with nobody on it, creates it for B
            // and C again. Going back to the whitelist removes it from them once more. The empty
            // "Remove " and "Create " entries are sends that reached no peer.
            entity.PeerFilter.WhiteListAdd(peers[0]);
            entity.PeerFilter.Mode = EntityFilterMode.UseWhiteList;
            entity.PeerFilter.Mode = EntityFilterMode.UseBlackList;
            entity.PeerFilter.Mode = EntityFilterMode.UseWhiteList;

            Assert.Equal(new[] { "Create A,B,C", "Remove B,C", "Create B,C", "Remove ", "Create ", "Remove B,C" }, log);
        }
    }
}
