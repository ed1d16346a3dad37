/*
 * Holds a VoiceID and derives a player's voice ID from gender and face style.
 */
using OBDATEC.Common;

namespace OBDATEC
{
    using UnityEngine;

    public class VoiceComponent : MonoBehaviour
    {
        public int VoiceID;

        public static int GetPlayerVoiceID(PlayerGender gender, int faceStyle)
        {
            // 1-2 | 3 ... | 99 100
            // Gender | FaceStyle 
            int result = ((int)gender + 1) * 100;
            // Example: (int)gender 1 and faceStyle 205 give 200 + 6 = 206.
            int faceCount = faceStyle % 100 + 1;
            result += faceCount;

            return result;
        }
    }
}
