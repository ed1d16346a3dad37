using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Protocol;
using UnityEngine;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;

/// <summary>
/// Scene controller of the login and role-select scenes, and the login over the network: with the
/// login data the login UI hands over it connects to ServerIP:Port (AppName), sends OpCode.Login and
/// handles the login events (role list, name check, role create/delete, ticket, GM level, teleport); it also
/// reconnects after a lost connection.
/// </summary>
public class LoginController : BaseSceneController
{
    /// <summary>
    /// A message the server kept for a role until its next login.
    /// </summary>
    public class LoginMessage
    {
        public int MsgId;
        public List<object> MsgArgs;
    }

    private const string _loginSceneName = "40000000";
    private const string _roleSelectSceneName = "40000001";
    private const string _okButtonMsgID = "188";

    public static LoginController Instance { get; private set; }

    /// <summary>
    /// True while logging in again after a lost connection.
    /// </summary>
    public bool IsReConnect { get; set; }

    public string AccountInfo { get; private set; }
    public string Password { get; private set; }

    /// <summary>
    /// Messages kept for roles, by role name.
    /// </summary>
    public Dictionary<string, LoginMessage> LoginCacheMsg = new Dictionary<string, LoginMessage>();

    /// <summary>
    /// Raised when a lost connection has been logged in again.
    /// </summary>
    public event Action OnReconnectedEvent;

    /// <summary>
    /// The role list of the account (JSON array of WBAvatarData) as the server last sent it; kept in
    /// AvatarHelper, where the role screen reads it.
    /// </summary>
    public string RoleList
    {
        get { return AvatarHelper.Instance.AvatarData; }
        private set { AvatarHelper.Instance.AvatarData = value; }
    }

    /// <summary>
    /// The role slots bought on top of the free ones.
    /// </summary>
    public int RolesColumn
    {
        get { return AvatarHelper.Instance.RolesColumn; }
        private set { AvatarHelper.Instance.RolesColumn = value; }
    }

    /// <summary>
    /// Account data sent with the role list (e.g. IsDoneTutorial).
    /// </summary>
    public Dictionary<string, object> AccountMiscData
    {
        get { return AvatarHelper.Instance.AccountMiscData; }
        private set { AvatarHelper.Instance.AccountMiscData = value; }
    }

    /// <summary>
    /// The last answer to a name check, role creation and role deletion (null: none yet).
    /// </summary>
    public bool? IsNameFree { get; private set; }
    public bool? IsCreateRoleSuccess
    {
        get { return AvatarHelper.Instance.IsCreateRoleSuccess; }
        private set { AvatarHelper.Instance.IsCreateRoleSuccess = value; }
    }
    public bool? IsDeleteRoleSuccess { get; private set; }

    /// <summary>
    /// The scene the server last sent the player to.
    /// </summary>
    public int TeleportSceneID { get; private set; }

    private bool _isConnecting;
    private bool _wasConnected;
    private bool _manualDisconnect;
    private int? _loginFailedResult;

    public override SceneType Type
    {
        get { return SceneType.Login; }
    }

    private void Awake()
    {
        Instance = this;
        OnFinishInit += OnSceneInit;
        LoginUIController.OnLoginInput += SetLoginData;
    }

    private void OnDestroy()
    {
        LoginUIController.OnLoginInput -= SetLoginData;
    }

    public void SetLoginData(string accountInfo, string password)
    {
        AccountInfo = accountInfo;
        Password = password;
    }

    /// <summary>
    /// Shows why a login (or the version check) failed: the system message of that number.
    /// </summary>
    public static void ShowLoginFailedMsg(int result, Action onOk = null)
    {
        UIWarningInfo.Instance.Show(MessageManager.Instance.GetSysMsgID(result), _okButtonMsgID, onOk);
    }

    /// <summary>
    /// Leaves the server on the game's own decision (timeouts, failed checks) and goes back to the
    /// login scene.
    /// </summary>
    public void ManualDisconected()
    {
        Disconnect();
        IsReConnect = false;
        SceneSwitcher.CheckPreloadedAndChangeScene(GetType().Name, _loginSceneName, string.Empty);
    }

    /// <summary>
    /// A GM disconnect command follows: log in again as after a lost connection.
    /// </summary>
    public void OnGMCommandReconnect()
    {
        IsReConnect = true;
    }

    /// <summary>
    /// Leaves the game for the role-select scene, which logs in again.
    /// </summary>
    public void OnReturnCreateAvatar()
    {
        Disconnect();
        IsReConnect = false;
        SceneSwitcher.CheckPreloadedAndChangeScene(GetType().Name, _roleSelectSceneName, SceneSwitcher.Instance.LoadingScene);
    }

    /// <summary>
    /// The role-select scene logs in with the data the login scene handed over; the login scene
    /// itself only waits for it.
    /// </summary>
    private void OnSceneInit(bool isReConnect)
    {
        if (SceneManager.Instance.CurrentSceneName == _loginSceneName && _loginFailedResult != null)
        {
            // A refused login shows why once back in the login scene.
            ShowLoginFailedMsg(_loginFailedResult.Value);
            _loginFailedResult = null;
        }
        if (SceneManager.Instance.CurrentSceneName != _loginSceneName
            && !string.IsNullOrEmpty(AccountInfo) && !Services.IsConnected() && !_isConnecting)
        {
            Connect();
        }
    }

    private static IServerServices Services
    {
        get { return Singleton<NetworkManager>.Instance.Services; }
    }

    private void Connect()
    {
        if (!IsReConnect)
        {
            // A new login: the previous account's answers no longer hold.
            SetRoleList(null);
            RolesColumn = 0;
            AccountMiscData = new Dictionary<string, object>();
            AvatarHelper.Instance.FinishedQuests.Clear();
        }
        _isConnecting = true;
        _wasConnected = false;
        _manualDisconnect = false;
        Services.RemoveConnectedEvent(OnConnected);
        Services.AddConnectedEvent(OnConnected);
        Services.RemoveDisconnectedEvent(OnDisconnected);
        Services.AddDisconnectedEvent(OnDisconnected);
        Services.RemovePeerReturnEvent(OnPeerEvent);
        Services.AddPeerReturnEvent(OnPeerEvent);
        Services.Connect(ConfigManager.ServerIP + ":" + ConfigManager.Port, ConfigManager.AppName, OnConnectResult);
    }

    private void Disconnect()
    {
        _manualDisconnect = true;
        if (Services.IsConnected())
        {
            Services.Disconnect(null);
        }
    }

    private void OnConnectResult(bool result)
    {
        if (!result)
        {
            _isConnecting = false;
        }
    }

    private void OnConnected()
    {
        _isConnecting = false;
        _wasConnected = true;
        string accountInfo = AccountInfo;
        if (IsReConnect)
        {
            Dictionary<string, object> accountArgs = NormalDictCodec.Decode(AccountInfo);
            accountArgs["isreconnect"] = true.ToString();
            accountInfo = NormalDictCodec.Encode(accountArgs);
        }
        RequestLogin request = new RequestLogin((byte)OpCode.Login);
        request.AccountInfo = accountInfo;
        request.Password = Password;
        Send(request);
    }

    private void OnDisconnected()
    {
        _isConnecting = false;
        Services.View.Clear();
        if (_manualDisconnect)
        {
            return;
        }
        if (!_wasConnected)
        {
            // The server could not be reached.
            IsReConnect = false;
            ShowLoginFailedMsg((int)SystemMessageType.ConnectError);
            return;
        }
        // A lost connection: log in again.
        IsReConnect = true;
        Connect();
    }

    private static void Send(Zenlebex.Framework.ProtocolContract.ProtocolContractBase request)
    {
        Services.Peer.SendPeerOperationRequest(request.Code, request.Parameters, true, 0, true);
    }

    private void OnPeerEvent(EventData eventData)
    {
        Dictionary<byte, object> parameters = eventData.Parameters ?? new Dictionary<byte, object>();
        switch ((EventCode)eventData.Code)
        {
            case EventCode.ServerStatus:
                CommonLogger.Debug("[LoginController] server status " + GetParam<int>(parameters, LoginEventParam.Code));
                break;
            case EventCode.LoginFailed:
            case EventCode.GameLoginFailed:
                // Back to the login scene, where the ID and password can be given again.
                _loginFailedResult = GetParam<int>(parameters, LoginEventParam.Code);
                ManualDisconected();
                break;
            case EventCode.LoginRoleList:
                SetRoleList(GetParam<string>(parameters, LoginEventParam.Data));
                RolesColumn = GetParam<int>(parameters, LoginEventParam.Code);
                AccountMiscData = NormalDictCodec.Decode(GetParam<string>(parameters, LoginEventParam.Extra) ?? string.Empty);
                ShowRoleScreen();
                break;
            case EventCode.LoginName:
                IsNameFree = GetParam<int>(parameters, LoginEventParam.Code) == 0;
                if (IsNameFree == true)
                {
                    // The role screen goes on to the confirm step.
                    AvatarHelper.Instance.OnConfirmCreate();
                }
                else
                {
                    // Once the player has read why, the role screen is back at the name step.
                    ShowLoginFailedMsg(GetParam<int>(parameters, LoginEventParam.Code), AvatarHelper.Instance.OnCloseFadeOut);
                }
                break;
            case EventCode.CreateRoleResponse:
                IsCreateRoleSuccess = GetParam<int>(parameters, LoginEventParam.Code) == 0;
                if (IsCreateRoleSuccess == true)
                {
                    SetRoleList(GetParam<string>(parameters, LoginEventParam.Data));
                }
                else
                {
                    ShowLoginFailedMsg(GetParam<int>(parameters, LoginEventParam.Code));
                }
                break;
            case EventCode.DeleteRoleResponse:
                IsDeleteRoleSuccess = GetParam<int>(parameters, LoginEventParam.Code) == 0;
                if (IsDeleteRoleSuccess == true)
                {
                    SetRoleList(GetParam<string>(parameters, LoginEventParam.Data));
                    AvatarHelper.Instance.OnDeleteRoleSuccess();
                }
                else
                {
                    AvatarHelper.Instance.OnDeleteRoleFailed();
                }
                break;
            case EventCode.LoginTicket:
                RequestGameLogin gameLogin = new RequestGameLogin((byte)OpCode.GameLogin);
                gameLogin.Ticket = GetParam<string>(parameters, LoginEventParam.Data);
                Send(gameLogin);
                break;
            case EventCode.Teleport:
                OnTeleport(GetParam<int>(parameters, LoginEventParam.Code));
                break;
            case EventCode.GmLevelInfo:
                // The GM level (0 for none) and the GM window's command sets, before the first scene.
                AvatarHelper.Instance.GmLevel = GetParam<int>(parameters, LoginEventParam.Code) > 0;
                AvatarHelper.Instance.GmCommandList = NormalListCodec.Decode(GetParam<string>(parameters, LoginEventParam.Data)).ConvertAll(name => (string)name);
                break;
        }
    }

    /// <summary>
    /// The server puts the player in a scene: after a reconnect into the scene already shown the
    /// scene controller only initializes again; otherwise the game switches to it.
    /// </summary>
    private void OnTeleport(int sceneID)
    {
        TeleportSceneID = sceneID;
        if (IsReConnect && SceneManager.Instance.CurrentSceneName == sceneID.ToString())
        {
            IsReConnect = false;
            SceneManager.ReConnect();
            if (OnReconnectedEvent != null)
            {
                OnReconnectedEvent();
            }
            return;
        }
        IsReConnect = false;
        SceneSwitcher.Instance.SwitchBySceneMainID(sceneID);
    }

    /// <summary>
    /// The role-select scene's role screen waits for the account's role list: its character stage
    /// takes the list and the screen starts.
    /// </summary>
    private static void ShowRoleScreen()
    {
        UICreateController roleScreen = FindObjectOfType<UICreateController>();
        if (roleScreen != null && !roleScreen.enabled)
        {
            roleScreen.Container.PlayerSlotUpDate();
            roleScreen.enabled = true;
        }
    }

    private void SetRoleList(string roleList)
    {
        RoleList = string.IsNullOrEmpty(roleList) ? "[]" : roleList;
    }

    private static T GetParam<T>(Dictionary<byte, object> parameters, LoginEventParam key)
    {
        object value;
        if (parameters.TryGetValue((byte)key, out value) && value is T)
        {
            return (T)value;
        }
        return default(T);
    }
}
