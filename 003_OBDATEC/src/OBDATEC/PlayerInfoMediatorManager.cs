using System;
using System.Reflection;
using OBDATEC.ClientPlugin;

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
            Zenlebex.Framework.GameSystem system = Zenlebex.Framework.Singleton<Zenlebex.Framework.GameSystem>.Instance;
            foreach (BasePlayerInfoMediator mediator in system.GetComponents<BasePlayerInfoMediator>())
            {
                mediator.Owner = info;
            }
        }
    }
}
