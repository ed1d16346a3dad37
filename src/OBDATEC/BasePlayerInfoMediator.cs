using UnityEngine;
using OBDATEC.ClientPlugin;

namespace OBDATEC
{
    /// <summary>
    /// A mediator between the main player's info and the UI. The mediators sit as components on
    /// the GameSystem object, so a screen can drop them all at once.
    /// </summary>
    public abstract class BasePlayerInfoMediator : MonoBehaviour
    {
        /// <summary>The main player's info, set by PlayerInfoMediatorManager.SetOwner.</summary>
        protected PlayerInfo _ownerInfo;

        internal PlayerInfo Owner
        {
            set { _ownerInfo = value; }
        }

        /// <summary>Resets the mediator for a new scene; called by PlayerInfoMediatorManager.Init.</summary>
        public virtual void Init()
        {
        }

        /// <summary>Called once the owner's first sync has reached the client.</summary>
        public virtual void OwnerInitDone()
        {
        }
    }

    /// <summary>
    /// One mediator of type T for the game, on the GameSystem object; made on first use.
    /// </summary>
    public abstract class BasePlayerInfoMediator<T> : BasePlayerInfoMediator where T : BasePlayerInfoMediator<T>
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = (T)FindObjectOfType(typeof(T));
                    if (_instance == null)
                    {
                        _instance = Zenlebex.Framework.Singleton<Zenlebex.Framework.GameSystem>.Instance.gameObject.AddComponent<T>();
                    }
                    _instance.Owner = PlayerInfoMediatorManager.Owner;
                }
                return _instance;
            }
        }

        public static bool IsExistInstance
        {
            get { return _instance != null; }
        }
    }
}
