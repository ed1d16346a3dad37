/*
 * Loads the skill main table into Data, keyed by skill ID, and builds a static index of skill IDs
 * by group. FileParser first clears that index, then has TxtFileParser skip one header line and
 * pass each row to UnitParser. UnitParser reads the fixed columns by their SkillMainDataParam
 * index. It then walks the trailing special-function blocks into per-condition lists, stores the
 * record, and appends its ID to its group's list. GroupIDToSkillIDList is static and shared, so it
 * holds whatever the last load put there.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 技能主資料; columns follow SkillMainDataParam up to SpfStart. Each later block of SpfBlockWidth
    /// columns is one special function: condition, method ID and its parameters; a condition of 0
    /// ends the list.
    /// </summary>
    public class SkillMainData : BaseData<int, SkillMainData>
    {
        /// <summary>
        /// Columns of one special function block: condition, method ID and ten parameters.
        /// </summary>
        public const int SpfBlockWidth = 12;

        /// <summary>
        /// Skill IDs by skill group, in file order. Rebuilt on each load.
        /// </summary>
        public static Dictionary<int, List<int>> GroupIDToSkillIDList = new Dictionary<int, List<int>>();

        public int ID { get; private set; }
        public string Name { get; private set; }
        public int GroupID { get; private set; }
        public int Level { get; private set; }
        public bool FaceToEnemy { get; private set; }
        public SkillSightingTargetType SightingTypes { get; private set; }
        public SkillImpactCamp ImpactCamps { get; private set; }
        public string MaximumRange { get; private set; }
        public SkillSpreadPoint SpreadPoint { get; private set; }
        public SkillSpreadShape SpreadShape { get; private set; }
        public string SpreadParam1 { get; private set; }
        public float SpreadParam2 { get; private set; }
        public string CastingEffectMale { get; private set; }
        public string CastingEffectFemale { get; private set; }
        public string CastingCameraEffect { get; private set; }
        public string LaunchEffectMale { get; private set; }
        public string LaunchEffectFemale { get; private set; }
        public string LaunchCameraEffect { get; private set; }
        public string ChannelEffect { get; private set; }
        public float FlyingVelocity { get; private set; }
        public string FlyingEffect { get; private set; }
        public string HitCameraEffect { get; private set; }
        public string HitEffect { get; private set; }
        public float HitDelay { get; private set; }
        public int VoiceType { get; private set; }
        public float VoiceDelay { get; private set; }
        /// <summary>
        /// Special functions by the condition that runs them; every condition has a list, maybe
        /// empty.
        /// </summary>
        public Dictionary<SPFuncConditionType, List<SpecialFunctionData>> SpecialFunctions { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            // Without this clear, a reload would append every skill ID to its group list a second
            // time.
            GroupIDToSkillIDList.Clear();
            // The column minimum is SpfStart, so a row with only the fixed columns and no
            // special-function blocks still passes; shorter rows are logged and skipped by the
            // parser.
            TxtFileParser.Parse(streamData, 1, UnitParser, (int)SkillMainDataParam.SpfStart);
        }

        protected void UnitParser(string[] data)
        {
            SkillMainData newData = new SkillMainData();
            // A non-numeric cell makes int.Parse throw, and nothing in UnitParser or TxtFileParser
            // catches it, so the whole load stops at that row.
            newData.ID = int.Parse(data[(int)SkillMainDataParam.ID]);
            newData.Name = data[(int)SkillMainDataParam.Name];
            newData.GroupID = int.Parse(data[(int)SkillMainDataParam.GroupID]);
            newData.Level = int.Parse(data[(int)SkillMainDataParam.Level]);
            // Any non-zero number counts as true, so "2" gives true just as "1" does.
            newData.FaceToEnemy = int.Parse(data[(int)SkillMainDataParam.FaceToEnemy]) != 0;
            // A cast from int to an enum does no range check, so a number the enum does not define
            // is kept as that raw value.
            newData.SightingTypes = (SkillSightingTargetType)int.Parse(data[(int)SkillMainDataParam.SightingTypes]);
            newData.ImpactCamps = (SkillImpactCamp)int.Parse(data[(int)SkillMainDataParam.ImpactCamps]);
            newData.MaximumRange = data[(int)SkillMainDataParam.MaximumRange];
            newData.SpreadPoint = (SkillSpreadPoint)int.Parse(data[(int)SkillMainDataParam.SpreadPoint]);
            newData.SpreadShape = (SkillSpreadShape)int.Parse(data[(int)SkillMainDataParam.SpreadShape]);
            newData.SpreadParam1 = data[(int)SkillMainDataParam.SpreadParam1];
            newData.SpreadParam2 = float.Parse(data[(int)SkillMainDataParam.SpreadParam2]);
            newData.CastingEffectMale = data[(int)SkillMainDataParam.CastingEffectMale];
            newData.CastingEffectFemale = data[(int)SkillMainDataParam.CastingEffectFemale];
            newData.CastingCameraEffect = data[(int)SkillMainDataParam.CastingCameraEffect];
            newData.LaunchEffectMale = data[(int)SkillMainDataParam.LaunchEffectMale];
            newData.LaunchEffectFemale = data[(int)SkillMainDataParam.LaunchEffectFemale];
            newData.LaunchCameraEffect = data[(int)SkillMainDataParam.LaunchCameraEffect];
            newData.ChannelEffect = data[(int)SkillMainDataParam.ChannelEffect];
            newData.FlyingVelocity = float.Parse(data[(int)SkillMainDataParam.FlyingVelocity]);
            newData.FlyingEffect = data[(int)SkillMainDataParam.FlyingEffect];
            newData.HitCameraEffect = data[(int)SkillMainDataParam.HitCameraEffect];
            newData.HitEffect = data[(int)SkillMainDataParam.HitEffect];
            newData.HitDelay = float.Parse(data[(int)SkillMainDataParam.HitDelay]);
            newData.VoiceType = int.Parse(data[(int)SkillMainDataParam.VoiceType]);
            newData.VoiceDelay = float.Parse(data[(int)SkillMainDataParam.VoiceDelay]);

            // Every SPFuncConditionType value gets an empty list first, so a lookup by any defined
            // condition finds a list and the Add below never has to create one.
            newData.SpecialFunctions = new Dictionary<SPFuncConditionType, List<SpecialFunctionData>>();
            foreach (SPFuncConditionType type in Enum.GetValues(typeof(SPFuncConditionType)))
            {
                newData.SpecialFunctions[type] = new List<SpecialFunctionData>();
            }
            // A block is read only when all SpfBlockWidth cells are present. With SpfStart + 30
            // cells, blocks start at SpfStart and SpfStart + 12. The last 6 cells are ignored
            // because SpfStart + 24 + 12 exceeds the row length.
            for (int i = (int)SkillMainDataParam.SpfStart; i + SpfBlockWidth <= data.Length; i += SpfBlockWidth)
            {
                int condition = int.Parse(data[i]);
                // A condition of 0 ends the list, so any blocks after it are not read even if
                // their conditions are non-zero.
                if (condition == 0)
                {
                    break;
                }
                SpecialFunctionData spf = new SpecialFunctionData();
                spf.MethodID = int.Parse(data[i + 1]);
                // Params holds the ten cells after the condition and method ID, kept as text for
                // the method to interpret.
                spf.Params = new string[SpfBlockWidth - 2];
                Array.Copy(data, i + 2, spf.Params, 0, SpfBlockWidth - 2);
                // The condition must be a defined SPFuncConditionType value; any other number has
                // no list in the dictionary, so the indexer throws KeyNotFoundException.
                newData.SpecialFunctions[(SPFuncConditionType)condition].Add(spf);
            }

            // A duplicate ID replaces the earlier record in Data, but the group list below still
            // gets the ID again, so a group can then hold it twice.
            Data[newData.ID] = newData;
            if (!GroupIDToSkillIDList.ContainsKey(newData.GroupID))
            {
                GroupIDToSkillIDList[newData.GroupID] = new List<int>();
            }
            // IDs are appended in row order, so each group's list follows file order, not Level.
            GroupIDToSkillIDList[newData.GroupID].Add(newData.ID);
        }
    }
}
