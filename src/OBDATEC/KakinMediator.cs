/*
 * Tracks whether mall items are open and resends pending purchase checks to the server.
 * RequestMallShopStatus asks for status by RPC and clears IsReady until OnReceiveMallShopStatus
 * decodes the reply into KakinStatus; both paths notify MainUIMediator. Pending purchases sit in a
 * dictionary keyed by Guid and mirrored to PlayerPrefs. InitKakinCacheData restores it,
 * AddKakinCacheData and DeleteCacheData rewrite it, and SendKakinServerCheck resends every entry.
 * Each request goes by entity RPC when a main player info exists, otherwise as a peer operation
 * request. SendVersionCheck asks for the diamond table the same way, behind a blocking panel that
 * turns itself off after 30 seconds.
 */
using System;
using System.Collections.Generic;
using Common;
using Zenlebex.Framework;
using Zenlebex.Framework.ProtocolContract;
using UnityEngine;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC 
{
    public class KakinMediator : BasePlayerInfoMediator<KakinMediator>
    {
        #region Delegate & Event
        
        public System.Action OnReciveMallCheck = delegate { };
        
        public System.Action<Dictionary<string, object>> OnReciveMallNormalList = delegate { };

        public event System.Action OnStatusReady = delegate { };
        
        #endregion

        #region Variables
        
        /// <summary>
        /// False while a mall status request is waiting for its reply.
        /// </summary>
        private bool _isReady;

        public System.Collections.Generic.Dictionary<int, AccountBuyRecordData> GachaRecordData
            = new Dictionary<int, AccountBuyRecordData>();
        
        /// <summary>
        /// Sent as the string argument of the mall status RPC.
        /// </summary>
        private string _version = "0";
        
        private StatusTable _kakinStatus = new StatusTable();

        private Dictionary<Guid, KakinCacheData> _kakinDataCache
            = new Dictionary<Guid, KakinCacheData>();

        #endregion
        
        #region Properties

        public StatusTable KakinStatus
        {
            get { return _kakinStatus; }
        }

        public bool IsReady
        {
            get { return _isReady; }
        }

        #endregion
        
        #region APIs
        
        public bool IsOpen(int id)
        {
            // When GmLevel is true, every ID counts as open.
            if (AvatarHelper.Instance.GmLevel)
            {
                return true;
            }
            
            // A disabled status table leaves everything open. Otherwise the ID must be present and
            // marked open, so an ID missing from an enabled table is closed.
            if (!_kakinStatus.IsEnabled)
            {
                return true;
            }
            return _kakinStatus.ContainsKey(id) && KakinStatus[id].IsOpen;
        }
       

        public void RequestMallShopStatus( System.Action callBack)
        {
            if (MainPlayerInfoComponent.Current.PlayerInfo != null)
            {
                MainPlayerInfoComponent.Current.PlayerInfo.SendRPC((byte)OBDATEC.Protocol.EntityBase.PlayerInfoRPC.MiscCmd, 
                    (int)OBDATEC.Protocol.EntityBase.PlayerInfoRPC_MiscCmd.ShopMallStatus,
                    new long[0], 
                    _version);
                _isReady = false;
            }
            else
            {
                // Without player info no request is sent. IsReady is set at once and the UI is
                // notified, and KakinStatus keeps its previous table.
                _isReady = true;
                MainUIMediator.Instance.OnKaKinChange();
            }
        }
        
        public void OnReceiveMallShopStatus(string data)
        {
            // The decoded table replaces the old one completely.
            _kakinStatus = DataStatus.Decode(data);

            _isReady = true;
            MainUIMediator.Instance.OnKaKinChange();
        }
        
        public void InitKakinCacheData()
        {
            string temp = PlayerPrefsAdapter.GetString(PlayerPrefsAdapter.KakinCacheData);
            // The stored string is a list, and each element is an encoded dictionary mapping a
            // Guid string to a KakinCacheData string.
            List<object> lista = NormalListCodec.Decode(temp);
            foreach (var t in lista)
            {
                Dictionary<string, object> data = new Dictionary<string, object>();
                data = NormalDictCodec.Decode(t.ToString());
                foreach (var item in data)
                {
                    // Assigning by indexer means a repeated Guid overwrites the earlier entry. A
                    // key that is not a valid Guid makes the Guid constructor throw
                    // FormatException.
                    _kakinDataCache[new Guid(item.Key)] = new KakinCacheData(item.Value.ToString());
                }
            }

            // Restored entries are sent for checking at once.
            SendKakinServerCheck();
        }
        
        public void AddKakinCacheData(KakinCacheData data)
        {
            // Each entry gets a new random Guid, so adding the same purchase twice gives two
            // entries. The Guid travels with each check and is the key that DeleteCacheData
            // removes by.
            _kakinDataCache.Add(Guid.NewGuid(), data);
            
            // The whole cache is re-encoded in the format that InitKakinCacheData reads and
            // overwrites the stored string.
            List<object> lista = new List<object>();
            foreach (var t in _kakinDataCache)
            { 
                Dictionary<string, object> temp = new Dictionary<string, object>();
                temp.Add(t.Key.ToString(), t.Value.ToStringData());
                lista.Add(NormalDictCodec.Encode(temp));
            }
            
            PlayerPrefsAdapter.SetString(
                PlayerPrefsAdapter.KakinCacheData, 
                NormalListCodec.Encode(lista));

            // This resends every pending entry, not only the new one.
            SendKakinServerCheck();
        }
        
        public bool IsCacheDataEmpty()
        {
            return _kakinDataCache.Count <= 0;
        }

        public void SendKakinServerCheck()
        {
            foreach (KeyValuePair<Guid, KakinCacheData> item in _kakinDataCache)
            {
                // This count goes up each time an entry is sent. For example, one entry sent in
                // two calls adds 2, even when neither transport below is available.
                if (BasePlayerInfoMediator<MainUIMediator>.Instance.ProductIDTimeGroup.ContainsKey(item.Value.ProductID))
                {
                    BasePlayerInfoMediator<MainUIMediator>.Instance.ProductIDTimeGroup[item.Value.ProductID].BuyCount++;
                }
            
                if (MainPlayerInfoComponent.Current != null)
                {
                    PlayerInfo curPlayerInfo = MainPlayerInfoComponent.Current.Info as PlayerInfo;
                    curPlayerInfo.SendRPCPurchaseAll(item.Value.ProductID,
                        item.Value.Data,
                        item.Value.DeviceType,
                        item.Key,
                        item.Value.Price);
                }
                else if(Singleton<NetworkManager>.Instance.Services!=null)
                {
                    // Used when there is no main player info but the network services exist; the
                    // request goes as operation code 14.
                    RequestLoginBuyDiamond request = new RequestLoginBuyDiamond((byte)14);
                    request.ProductID = item.Value.ProductID;
                    request.Data = item.Value.Data;
                    request.DeviceType = item.Value.DeviceType;
                    request.Price = item.Value.Price;
                    request.Guid = item.Key.ToString();

                    Singleton<NetworkManager>.Instance.Services.Peer.SendPeerOperationRequest((byte)14, request.Parameters, true,
                        (byte)0, true);

                    Debug.Log("[KakinMediator.SendCheck]");
                }
            }
        }
        
        public void DeleteCacheData(Guid id)
        {
            double price = 0;
            // The purchase is tracked only if the entry exists and its Price parses as a double,
            // for example "4.99" giving 4.99. An entry whose price does not parse is still
            // removed.
            if (_kakinDataCache.ContainsKey(id) && double.TryParse(_kakinDataCache[id].Price, out price))
            {
                MetapsController.Instance.AddTrackPurchase(_kakinDataCache[id].ProductID, price);
            }
            
            if (_kakinDataCache.ContainsKey(id))
            {
                _kakinDataCache.Remove(id);
            }

            // The stored string is rewritten even when the ID was not in the cache.
            List<object> lista = new List<object>();
            foreach (var t in _kakinDataCache)
            { 
                Dictionary<string, object> temp = new Dictionary<string, object>();
                temp.Add(t.Key.ToString(), t.Value.ToStringData());
                lista.Add(NormalDictCodec.Encode(temp));
            }
            
            PlayerPrefsAdapter.SetString(
                PlayerPrefsAdapter.KakinCacheData, 
                NormalListCodec.Encode(lista));
        }
        
        #endregion

        public void SendVersionCheck()
        {
            // The blocking panel is turned on before either request is sent.
            AutoControllerBlockPanel();

            ChatMediator.Instance.ChatError("[UIObjKaKinDiamondList.CallBackFunction]SendVersionCheck " + DiamondTable.Version);
            if (MainPlayerInfoComponent.Current != null)
            {
                PlayerInfo curPlayerInfo = MainPlayerInfoComponent.Current.Info as PlayerInfo;
                // The current table version is the only long argument.
                curPlayerInfo.SendRPC((byte)OBDATEC.Protocol.EntityBase.PlayerInfoRPC.MiscCmd, 
                    (int)OBDATEC.Protocol.EntityBase.PlayerInfoRPC_MiscCmd.GetDiamondTable,
                    new long[] { DiamondTable.Version }, 
                    "");
            }
            else if (Singleton<NetworkManager>.Instance.Services != null)
            {
                RequestLoginGetDiamondTable request = new RequestLoginGetDiamondTable((byte)9);
                // The cast keeps the low 8 bits of the version, so for example 300 is sent as 44.
                request.Version = (byte)DiamondTable.Version;
                if(Singleton<NetworkManager>.Instance.Services!=null)
                    Singleton<NetworkManager>.Instance.Services.Peer.SendPeerOperationRequest((byte)9, request.Parameters, true,
                    (byte)0, true);
            }
        }
        
        public void AutoControllerBlockPanel()
        {
            Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.KakinVerification, 50);

            // The 30-second wait is followed by turning the panel off, whatever has happened to
            // the request by then.
            StartCoroutine(FpsChecker.WaitTimeThenExecute(this, 30.0f,
                () => { Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.KakinVerification); }));
        }
    }
}
