using UnityEngine;

namespace Zenlebex.Framework
{
    /// <summary>
    /// Scene controller of the login scene. Holds the login data the login UI hands over
    /// (the encoded account info and the password) for the connect to the server.
    /// </summary>
    public class LoginController : BaseSceneController
    {
        public static LoginController Instance { get; private set; }

        /// <summary>
        /// True while logging in again after a lost connection.
        /// </summary>
        public bool IsReConnect { get; set; }

        public string AccountInfo { get; private set; }
        public string Password { get; private set; }

        public override SceneType Type
        {
            get { return SceneType.Login; }
        }

        private void Awake()
        {
            Instance = this;
        }

        public void SetLoginData(string accountInfo, string password)
        {
            AccountInfo = accountInfo;
            Password = password;
        }
    }
}
