/*
 * Preloads one Business voice event for each NPC placed on the current map. NPCMapData entries are
 * filtered by MapID and mapped through MobMainData and NPCVoiceData to a VoiceID; each match
 * queues serial 0 in the base class, and the count of matches is returned. NPCs that share a
 * VoiceID queue the same event twice, and the base class warns when it is loaded the second time.
 */
using OBDATEC.Common;

namespace OBDATEC
{
    public class CampusNpcVoicePreloader : AudioPreloaderBase
    {
        public override int StartPreloading()
        {
            int startPreloadCount = 0;

            int sceneID = AvatarHelper.Instance.SceneElementID;
            foreach (NPCMapData data in OBDATEC.Common.BaseData<int, OBDATEC.Common.NPCMapData>.Data.Values)
            {
                if (data.MapID != sceneID)
                    continue;

                if (!OBDATEC.Common.BaseData<int, OBDATEC.Common.MobMainData>.Data.ContainsKey(data.NPCID))
                    continue;

                OBDATEC.Common.MobMainData mobMainData = OBDATEC.Common.BaseData<int, OBDATEC.Common.MobMainData>.Data[data.NPCID];

                if (!OBDATEC.Common.BaseData<int, OBDATEC.Common.NPCVoiceData>.Data.ContainsKey(mobMainData.ModelId))
                    continue;

                int voiceID = OBDATEC.Common.BaseData<int, OBDATEC.Common.NPCVoiceData>.Data[mobMainData.ModelId].VoiceID;

                BackgroundVoiceLoading(voiceID);
                startPreloadCount++;
            }

            return startPreloadCount;
        }

        private void BackgroundVoiceLoading(int voiceID)
        {
            string voiceEvent = VoiceController.GetVoiceEventName(
                VoiceController.Voice.Business,
                voiceID,
                1,
                0,
                0);

            BackgroundLoading(voiceEvent);
        }
    }
}
