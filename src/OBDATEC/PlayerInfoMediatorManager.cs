using System;
using System.Reflection;
using OBDATEC.ClientPlugin;
using Zenlebex.Framework;

namespace OBDATEC
{
    /// <summary>
    /// Sets up every BasePlayerInfoMediator of the game for a scene and tells them whose info they
    /// stand for.
    /// </summary>
    public static class PlayerInfoMediatorManager
    {
        private static PlayerInfo _owner;

        internal static PlayerInfo Owner
        {
            get { return _owner; }
        }

        /// <summary>
        /// Makes each mediator (on the GameSystem object) if it is not there yet and resets it.
        /// </summary>
        public static void Init()
        {
            foreach (Type type in typeof(PlayerInfoMediatorManager).Assembly.GetTypes())
            {
                if (type.IsAbstract || type.BaseType == null || !type.BaseType.IsGenericType
                    || type.BaseType.GetGenericTypeDefinition() != typeof(BasePlayerInfoMediator<>))
                {
                    continue;
                }
                PropertyInfo instance = type.BaseType.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static);
                ((BasePlayerInfoMediator)instance.GetValue(null, null)).Init();
            }
        }

        /// <summary>
        /// Makes info the owner of every mediator, those there now and those made later.
        /// </summary>
        public static void SetOwner(PlayerInfo info)
        {
            _owner = info;
            GameSystem system = Singleton<GameSystem>.Instance;
            foreach (BasePlayerInfoMediator mediator in system.GetComponents<BasePlayerInfoMediator>())
            {
                mediator.Owner = info;
            }
        }

        /// <summary>
        /// Tells every mediator that the owner's first sync has reached the client (the server's
        /// InitDone).
        /// </summary>
        public static void OwnerInitDone()
        {
            // The mediators live on the GameSystem object; without one there is nobody to tell.
            GameSystem system = (GameSystem)UnityEngine.Object.FindObjectOfType(typeof(GameSystem));
            if (system == null)
            {
                return;
            }
            foreach (BasePlayerInfoMediator mediator in system.GetComponents<BasePlayerInfoMediator>())
            {
                mediator.OwnerInitDone();
            }
        }
    }
}
