/*
 * Loads the main monster and NPC table, taking every column position from MobMainDataIndex. Each
 * row becomes one MobMainData keyed by its NPC ID.
 */
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 怪物/NPC主資料; columns follow MobMainDataIndex.
    /// </summary>
    public class MobMainData : BaseData<int, MobMainData>
    {
        public string MobName { get; private set; }
        public int Faction { get; private set; }
        public int ModelId { get; private set; }
        public float Size { get; private set; }
        public int HPMax { get; private set; }
        public int HitSVEnergy { get; private set; }
        public int AttackLight { get; private set; }
        public int ObjCtrl { get; private set; }
        public string MobTargetID { get; private set; }
        public float Scale { get; private set; }
        public float Height { get; private set; }
        public int MobType { get; private set; }
        public string GenMobEffec { get; private set; }
        public string DestroyMobEffec { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            // MobMainDataIndex.Count is the expected column count, so it must match the number of
            // columns the table has.
            TxtFileParser.Parse(streamData, 1, UnitParser, (int)MobMainDataIndex.Count);
        }

        protected void UnitParser(string[] data)
        {
            // Some properties read from columns with different names: HPMax reads HP_MAX_P,
            // AttackLight reads ATK_LIGHT_P, and MobTargetID reads MobTargetLocalizeID, which is
            // kept as text.
            MobMainData newData = new MobMainData();
            newData.MobName = data[(int)MobMainDataIndex.MobName];
            newData.Faction = int.Parse(data[(int)MobMainDataIndex.Faction]);
            newData.ModelId = int.Parse(data[(int)MobMainDataIndex.ModelId]);
            newData.Size = float.Parse(data[(int)MobMainDataIndex.Size]);
            newData.HPMax = int.Parse(data[(int)MobMainDataIndex.HP_MAX_P]);
            newData.HitSVEnergy = int.Parse(data[(int)MobMainDataIndex.HitSVEnergy]);
            newData.AttackLight = int.Parse(data[(int)MobMainDataIndex.ATK_LIGHT_P]);
            newData.ObjCtrl = int.Parse(data[(int)MobMainDataIndex.ObjCtrl]);
            newData.MobTargetID = data[(int)MobMainDataIndex.MobTargetLocalizeID];
            newData.Scale = float.Parse(data[(int)MobMainDataIndex.Scale]);
            newData.Height = float.Parse(data[(int)MobMainDataIndex.Height]);
            newData.MobType = int.Parse(data[(int)MobMainDataIndex.MobType]);
            newData.GenMobEffec = data[(int)MobMainDataIndex.GenMobEffec];
            newData.DestroyMobEffec = data[(int)MobMainDataIndex.DestroyMobEffec];
            // The NPC ID is only the key and is not stored on the row. A repeated NPC ID replaces
            // the earlier row.
            Data[int.Parse(data[(int)MobMainDataIndex.NpcId])] = newData;
        }
    }
}
