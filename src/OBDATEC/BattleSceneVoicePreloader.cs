/*
 * Preloads mission-start voice lines for each mob listed under "Mob" in the current scene's
 * MapPreloadData. Each mob's ModelId maps to a VoiceID through NPCVoiceData, and each serial from
 * 1 up to that voice's MissionStart range is queued in the base class. The return value counts
 * mobs queued, and is 0 when the scene or its "Mob" entry is missing.
 */
using OBDATEC.Common;

namespace OBDATEC
{
    using System.Collections.Generic;

    public class BattleSceneVoicePreloader : AudioPreloaderBase
    {
        public override int StartPreloading()
        {
            int startPreloadCount = 0;

            int sceneID = AvatarHelper.Instance.SceneElementID;

            if (!BaseData<int, MapPreloadData>.Data.ContainsKey(sceneID))
                return startPreloadCount;

            MapPreloadData data = BaseData<int, MapPreloadData>.Data[sceneID];

            if(!data.SceneData.ContainsKey("Mob"))
                return startPreloadCount;

            HashSet<int> mobList = data.SceneData["Mob"];
            // Mobs missing from MobMainData or NPCVoiceData are skipped and not counted.
            foreach (int mobID in mobList)
            {
                if(!BaseData<int, MobMainData>.Data.ContainsKey(mobID))
                    continue;

                if(!BaseData<int, NPCVoiceData>.Data.ContainsKey(BaseData<int, MobMainData>.Data[mobID].ModelId))
                    continue;

                int voiceID = BaseData<int, NPCVoiceData>.Data[BaseData<int, MobMainData>.Data[mobID].ModelId].VoiceID;

                BackgroundVoiceLoading(voiceID);
                startPreloadCount++;
            }

            return startPreloadCount;
        }

        private void BackgroundVoiceLoading(int voiceID)
        {
            int serialRange = GetRandomRange(voiceID, VoiceController.Voice.MissionStart);

            // Example: a range of 3 queues serials 1, 2 and 3. A range of 0, for example when the
            // VoiceID is missing, queues nothing, yet the mob is still counted.
            for (int serial = 1; serial <= serialRange; serial++)
            {
                string eventName = VoiceController.GetVoiceEventName(
                    VoiceController.Voice.MissionStart,
                    voiceID,
                    1,
                    0,
                    serial);

                BackgroundLoading(eventName);
            }
        }

        private int GetRandomRange(int voiceID, VoiceController.Voice voice)
        {
            if(!BaseData<int, VoiceData>.Data.ContainsKey(voiceID))
                return 0;

            VoiceData data = BaseData<int, VoiceData>.Data[voiceID];

            // The list is indexed by the enum's integer value.
            return data.SerialRangeList[(int)voice];
        }
    }
}
