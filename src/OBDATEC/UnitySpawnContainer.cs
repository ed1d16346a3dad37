/*
 * Keeps registries of spawned actor GameObjects keyed by actor ID and of info components keyed by
 * player name or int ID, shared through one singleton instance. SyncViewData reconciles the object
 * registry against a given set of actor IDs. Objects whose IDs are missing from the set are moved
 * to the "LoadingResource" layer and passed to SpawnerManager for destruction, while a reconnect
 * blocking panel is shown. AddRoleInstanceAndComponent registers a role, first destroying any
 * object already held under the same actor ID and dropping any component held under the same
 * player name.
 */
using UnityEngine;
using System.Collections.Generic;
using OBDATEC.ClientPlugin;
using Zenlebex.Framework;

namespace OBDATEC
{
    public class UnitySpawnContainer :  Singleton<UnitySpawnContainer>
    {
        private Dictionary<string, PlayerInfoComponent> _infoComponents = new Dictionary<string, PlayerInfoComponent>();
        private Dictionary<int, MobInfoComponent> _mobComponents = new Dictionary<int, MobInfoComponent>();
        private Dictionary<int, GameObject> _allGameObjects = new Dictionary<int, GameObject>();

        public Dictionary<int, GameObject> GameObjects {get{ return _allGameObjects ; } }
        public Dictionary<string, PlayerInfoComponent> InfoComponents {get{ return _infoComponents ; } }
        public Dictionary<int, MobInfoComponent> MobComponents {get{ return _mobComponents ; } }

        /// <summary>
        /// Works in two passes: the first only collects stale IDs, because removing dictionary
        /// entries while enumerating it with foreach would throw; the second pass acts on them.
        /// </summary>
        public void SyncViewData(HashSet<int> actorIDSet) {
            Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.ReConnect, 50);
            HashSet<int> invalidIDSet = new HashSet<int>();
            Dictionary<int, GameObject> allInstance = _allGameObjects;
            foreach (KeyValuePair<int, GameObject> pair in allInstance) {
                // For example, with a registry of {1, 2, 3} and an actorIDSet of {1, 3}, only ID 2
                // is marked stale.
                if(!actorIDSet.Contains(pair.Key)) {
                    if (pair.Value != null) {
                        UIlayerSettingHelper.SettingLayer(
                            pair.Value,
                            LayerMask.NameToLayer("LoadingResource"),
                            true
                        );
                    }
                    invalidIDSet.Add(pair.Key);
                }
            }
            foreach (int id in invalidIDSet) {
                if(!allInstance.ContainsKey(id)) {
                    Debug.Log("[UnitySpawnContainer.SyncViewData] allInstance not contain key [" + id + "]");
                    continue;
                }
                GameObject go = allInstance[id];
                // A null entry, which includes a Unity object that has already been destroyed, has
                // no component to hand to the spawner, so it is removed from the registry here
                // directly.
                if(go == null) {
                    allInstance.Remove(id);
                    Debug.Log("[UnitySpawnContainer.SyncViewData] ActorID [" + id + "]'s value is null");
                    continue;
                }
                PlayerInfoComponent comp = go.GetComponent<PlayerInfoComponent>();
                if(comp == null) {
                    Debug.Log("[UnitySpawnContainer.SyncViewData] instance [" + go.name + "] not contain component [PlayerInfoComponent]");
                    continue;
                }
                // MobInfoComponent derives from PlayerInfoComponent, so this test picks which
                // spawner destroy call receives the cast Info.
                if(comp is MobInfoComponent) {
                    MobInfoComponent mobComp = comp as MobInfoComponent;
                    Zenlebex.Framework.Singleton<SpawnerManager>.Instance.DestroyMob(mobComp.Info as MobInfo);
                } else {
                    Zenlebex.Framework.Singleton<SpawnerManager>.Instance.DestroyPlayer(comp.Info as PlayerInfo);
                }
            }
            invalidIDSet.Clear();
            invalidIDSet = null;
            Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.ReConnect);
        }

        /// <summary>
        /// Does nothing when info is null. Any old object under the same ActorInfoID is destroyed,
        /// removed and info.Release(true) is called before Add, so Add never meets a duplicate key.
        /// A null role or comp leaves its slot empty after that clearing.
        /// </summary>
        public void AddRoleInstanceAndComponent(GameObject role, PlayerInfoComponent comp, PlayerInfo info){
            if (info == null) {
                return;
            }
            Dictionary<int, GameObject> allInstance = GameObjects;
            if (allInstance.ContainsKey(info.ActorInfoID)) {
                GameObject oldRole = allInstance[info.ActorInfoID];
                Object.Destroy(oldRole);
                allInstance.Remove(info.ActorInfoID);
                info.Release(true);
            }
            if(role != null) {
                allInstance.Add(info.ActorInfoID, role);
            }

            Dictionary<string, PlayerInfoComponent> infoComponents = InfoComponents;
            // Removing the entry first keeps Add from throwing when the player name is already
            // registered.
            if(infoComponents.ContainsKey(info.PlayerName)) {
                    infoComponents.Remove(info.PlayerName);
            }
            if(comp != null) {
                infoComponents.Add(info.PlayerName, comp);
            }
        }
        private void Awake()
        {
            // Registers this object with the Singleton base when Unity wakes it.
            RegisterInstance();
        }
    }
}
