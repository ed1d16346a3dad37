/*
 * A singleton that drives the server service object. Assigning Services initializes the service.
 * Update calls the service's Update every frame and calls the underlying peer's Service roughly
 * five times a second. Application quit is forwarded to the service. Awake installs the Unity
 * logger and registers this instance.
 */
using UnityEngine;
using Zenlebex.Framework.Logging;
using OBDATEC.ClientPlugin;


namespace Zenlebex.Framework
{
    /// <summary>
    /// Photon通信の管理
    /// </summary>
	public class NetworkManager : Singleton<NetworkManager> 
    {
        /// <summary>
        /// サービス間隔、毎秒5回
        /// </summary>
        private const float _serviceTimeInterval = 1f / 5f;

        /// <summary>
        /// サービス
        /// </summary>
        private global::OBDATEC.ClientPlugin.IServerServices _service;
        /// <summary>
        /// サービスタイマー
        /// </summary>
        private float _serviceTimer = 0;


        /// <summary>
        /// サービス
        /// </summary>
        public global::OBDATEC.ClientPlugin.IServerServices Services
        {
            get
            {
                return _service;
            }
            set
            {
                // Init runs on every assignment of a non-null service, including reassigning the
                // same object; assigning null only clears the field.
                _service = value;
                if (_service != null)
                {
                    _service.Init();
                }
            }
        }

        /// <summary>
        /// Awake
        /// </summary>
		void Awake()
        {
            CommonLogger.SetLogger(UnityLogger.Instance);
            
            // ルートだからインスタンスを登録
            RegisterInstance(); 
		}

        /// <summary>
        /// Update every frame
        /// </summary>
        void Update()
        {
            // Nothing runs until a service has been assigned.
            if (Services != null)
            {
              
                this._serviceTimer += Time.deltaTime;

                Services.Update();

                // 指定の間隔ごとにPhoton通信のServiceを実施
                if (this._serviceTimer >= _serviceTimeInterval)
                {
                    if (this.Services.Peer == null)
                    {
                        // Returning here keeps the timer running, so Service is called on the
                        // first frame that the peer exists.
                        return;
                    }

                    if (this.Services.Peer.Peer == null)
                    {
                        return;
                    }

                    // Resetting to zero drops any leftover time. At 60 fps the timer reaches 0.2 s
                    // after about 12 frames, which gives roughly five Service calls per second.
                    this._serviceTimer = 0;
                    this.Services.Peer.Peer.Service();
                }
            }
        }

        /// <summary>
        /// アプリケーション終了
        /// </summary>
        void OnApplicationQuit()
        {
			// NetworkManagerは消えてしまうため、ここで終了処理をやらなければならない
            if (Services != null)
                Services.OnApplicationQuit();
        }
	}
}
