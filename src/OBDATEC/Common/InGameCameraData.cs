/*
 * Loads camera paths from a JSON array with LitJson. FileParser builds one InGameCameraData per
 * element, keyed by its Key, and Read fills in the target style and the ordered list of poses.
 * Each pose's numbers are read as doubles and narrowed to float for Unity's Vector3 and
 * Quaternion.
 */
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

namespace OBDATEC.Common
{
    /// <summary>
    /// 遊戲內運鏡資料: camera paths as a JSON array, each entry
    /// {"Key":1,"TargetStyle":0,"States":[{"Duration":1.0,"Position":[x,y,z],"Rotation":[x,y,z,w]}]
    /// }.
    /// InGameCameraPlayer reads the same form through Resources.
    /// </summary>
    public class InGameCameraData : BaseData<int, InGameCameraData>
    {
        public enum TargetStyle
        {
            None = 0,
            Look = 1,
            Follow = 2,
            FollowAndLook = 3,
        }

        /// <summary>
        /// One camera pose, reached over Duration seconds.
        /// </summary>
        public class CameraState
        {
            public float Duration;
            public Vector3 Position;
            public Quaternion Rotation;
        }

        public TargetStyle CameraTargetStyle { get; private set; }
        public List<CameraState> CameraStateList { get; private set; }

        public void Read(JsonData json)
        {
            // TargetStyle is read as an int and cast, so a number outside 0 to 3 stays as an
            // unnamed value.
            CameraTargetStyle = (TargetStyle)(int)json["TargetStyle"];
            CameraStateList = new List<CameraState>();
            JsonData states = json["States"];
            for (int i = 0; i < states.Count; i++)
            {
                JsonData p = states[i]["Position"];
                JsonData r = states[i]["Rotation"];
                CameraState state = new CameraState();
                // Each number must be stored as a JSON floating-point value: LitJson keeps a whole
                // number such as 1 as an int, and the (double) cast then throws, so write 1.0.
                state.Duration = (float)(double)states[i]["Duration"];
                state.Position = new Vector3((float)(double)p[0], (float)(double)p[1], (float)(double)p[2]);
                // Rotation components go straight into the Quaternion in x, y, z, w order, without
                // normalizing.
                state.Rotation = new Quaternion((float)(double)r[0], (float)(double)r[1], (float)(double)r[2], (float)(double)r[3]);
                CameraStateList.Add(state);
            }
        }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            if (streamData == null)
            {
                // A null stream leaves Data as it is.
                return;
            }

            // The whole stream is read as text. The top level must be an array, since each index i
            // is one entry.
            JsonData json = JsonMapper.ToObject(new StreamReader(streamData).ReadToEnd());
            for (int i = 0; i < json.Count; i++)
            {
                InGameCameraData data = new InGameCameraData();
                data.Read(json[i]);
                // A repeated Key replaces the earlier path.
                Data[(int)json[i]["Key"]] = data;
            }
        }
    }
}
