using System.Collections.Generic;
using UnityEngine;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Protocol.EntityBase;
using Zenlebex.Framework;

namespace OBDATEC
{
    /// <summary>
    /// The own player's component. The one made last is Current until it is destroyed.
    /// </summary>
    public class MainPlayerInfoComponent : PlayerInfoComponent
    {
        private static MainPlayerInfoComponent _current;

        /// <summary>
        /// While false, SetMovingState leaves the moving state as it is.
        /// </summary>
        public bool MovingStateActive = true;

        private MovingState _movingState;

        public static MainPlayerInfoComponent Current
        {
            get { return _current; }
        }

        public static bool IsCurrentNull
        {
            get { return _current == null; }
        }

        public PlayerInfo PlayerInfo
        {
            get { return Info as PlayerInfo; }
        }

        protected override void Awake()
        {
            base.Awake();
            _current = this;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (_current == this)
                _current = null;
        }

        public void SetMovingState(MovingState state)
        {
            if (!MovingStateActive)
                return;
            _movingState = state;
        }

        /// <summary>
        /// The spawned mob nearest to the player. mobID 0 takes any mob and mobType -1 any type.
        /// Null when none fits.
        /// </summary>
        public GameObject FindNearestMobByID(int mobID, int mobType)
        {
            GameObject nearest = null;
            float nearestDistance = float.MaxValue;
            foreach (MobInfoComponent mob in Singleton<UnitySpawnContainer>.Instance.MobComponents.Values)
            {
                if (mob == null)
                    continue;
                MobInfo info = mob.Info as MobInfo;
                if (info == null || (mobID != 0 && info.MobID != mobID))
                    continue;
                if (mobType != -1 && (!MobMainData.Data.ContainsKey(info.MobID) || MobMainData.Data[info.MobID].MobType != mobType))
                    continue;
                float distance = (mob.transform.position - transform.position).sqrMagnitude;
                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    nearest = mob.gameObject;
                }
            }
            return nearest;
        }
    }
}
