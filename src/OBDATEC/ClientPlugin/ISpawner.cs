/*
 * Creates and destroys the main player, other players, mobs and fields.
 */
namespace OBDATEC.ClientPlugin
{
	public interface ISpawner
	{
        void CreateMainPlayer(PlayerInfo info);
        void CreatePlayer(PlayerInfo info);
        void CreateMob(MobInfo info);
        void CreateField(FieldInfo info);

        /// <summary>
        /// Each Destroy method takes the same info type as its Create counterpart.
        /// </summary>
        void DestroyMainPlayer(PlayerInfo info);
        void DestroyPlayer(PlayerInfo info);
        void DestroyMob(MobInfo info);
        void DestroyField(FieldInfo info);

		void Release();
	}
}
