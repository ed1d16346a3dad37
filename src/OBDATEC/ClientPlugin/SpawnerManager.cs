/*
 * Forwards every spawn and destroy call for the main player, other players, mobs and fields to
 * whichever ISpawner was last passed to SetSpawner, through one shared singleton. Until a spawner
 * is set, or after null is set, each call is dropped silently instead of throwing.
 */
using OBDATEC.Common;
using Zenlebex.Framework;

namespace OBDATEC.ClientPlugin {
    public sealed class SpawnerManager : Singleton<SpawnerManager>, ISpawner {
        /// <summary>
        /// Written only by SetSpawner. Replacing it sends all later calls to the new spawner. Null
        /// turns every forwarding method into a no-op.
        /// </summary>
        private ISpawner _spawner;

        public SpawnerManager() {}

        public void SetSpawner(ISpawner spawner) {
            _spawner = spawner;
        }

        public void CreateMainPlayer(PlayerInfo info) {
            if (_spawner != null) {
                _spawner.CreateMainPlayer(info);
            }
        }

        public void CreatePlayer(PlayerInfo info) {
            if (_spawner != null) {
                _spawner.CreatePlayer(info);
            }
        }

        public void CreateMob(MobInfo info) {
            if (_spawner != null) {
                _spawner.CreateMob(info);
            }
        }

        public void CreateField(FieldInfo info) {
            if (_spawner != null) {
                _spawner.CreateField(info);
            }
        }

        public void DestroyMainPlayer(PlayerInfo info) {
            if (_spawner != null) {
                _spawner.DestroyMainPlayer(info);
            }
        }

        public void DestroyPlayer(PlayerInfo info) {
            if (_spawner != null) {
                _spawner.DestroyPlayer(info);
            }
        }

        public void DestroyMob(MobInfo info) {
            if (_spawner != null) {
                _spawner.DestroyMob(info);
            }
        }

        public void DestroyField(FieldInfo info) {
            if (_spawner != null) {
                _spawner.DestroyField(info);
            }
        }

        /// <summary>
        /// Release forwards the call but keeps _spawner, so later calls still reach the same
        /// released spawner until SetSpawner replaces it.
        /// </summary>
        public void Release() {
            if (_spawner != null) {
                _spawner.Release();
            }
        }
    }
}
