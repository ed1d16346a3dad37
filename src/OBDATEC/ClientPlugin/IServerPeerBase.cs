using ExitGames.Client.Photon;
using Zenlebex.Framework.SyncEntityFramework;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.Common;

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// Server connection contract. It extends Photon's IPhotonPeerListener, so an implementer also
    /// receives Photon's DebugReturn, OnEvent, OnOperationResponse and OnStatusChanged callbacks.
    /// Requests go out through four SendPeerOperationRequest overloads, which add channelId and
    /// encrypt step by step; each returns a bool. The op code is a byte, so custom codes range from
    /// 0 to 255.
    /// </summary>
    public interface IServerPeerBase : IPhotonPeerListener, ISyncPeer<IServerPeerBase>
    {
        /// <summary>
        /// 接続状況
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// 発信リクエスト
        /// </summary>
        /// <param name="customOpCode"></param>
        /// <param name="customOpParameters"></param>
        /// <param name="sendReliable"></param>
        /// <returns></returns>
        bool SendPeerOperationRequest(byte customOpCode, Dictionary<byte, object> customOpParameters, bool sendReliable);

        /// <summary>
        /// 発信リクエスト
        /// </summary>
        /// <param name="customOpCode"></param>
        /// <param name="customOpParameters"></param>
        /// <param name="sendReliable"></param>
        /// <param name="channelId"></param>
        /// <returns></returns>
        bool SendPeerOperationRequest(byte customOpCode, Dictionary<byte, object> customOpParameters, bool sendReliable, byte channelId);

        /// <summary>
        /// 提出請求
        /// </summary>
        /// <param name="operationRequest"></param>
        /// <param name="sendReliable"></param>
        /// <param name="channelId"></param>
        /// <param name="encrypt"></param>
        /// <returns></returns>
        bool SendPeerOperationRequest(OperationRequest operationRequest, bool sendReliable, byte channelId, bool encrypt);

        /// <summary>
        /// 発信リクエスト
        /// </summary>
        /// <param name="customOpCode"></param>
        /// <param name="customOpParameters"></param>
        /// <param name="sendReliable"></param>
        /// <param name="channelId"></param>
        /// <param name="encrypt"></param>
        /// <returns></returns>
        bool SendPeerOperationRequest(byte customOpCode, Dictionary<byte, object> customOpParameters, bool sendReliable, byte channelId, bool encrypt);

        /// <summary>
        /// サーバに接続
        /// </summary>
        /// <param name="serverAddress"></param>
        /// <param name="applicationName"></param>
        bool Connect(string serverAddress, string applicationName);

        /// <summary>
        /// サーバから切断
        /// </summary>
        void Disconnect();

        /// <summary>
        /// プロセス
        /// </summary>
        void Update();
    }
}
