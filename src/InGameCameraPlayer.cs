/*
 * Loads the in-game camera table from a JSON resource and drives an InGameCameraController with
 * it, optionally replaying the sequence whenever it finishes. Start fills the table before Init,
 * because Init looks up CameraIndex there.
 */
using Zenlebex.Framework.Logging;
using LitJson;
using System.IO;
using UnityEngine;
using OBDATEC.Common;

public class InGameCameraPlayer : MonoBehaviour {
#region field
	/// <summary>
	/// 是否為循環執行
	/// </summary>
	public bool IsRestart = false;
	
	public int CameraIndex = 1000000;
	
	public Transform Follow;
	public Transform LookAt;
	
	private InGameCameraController _controller;
#endregion

#region method
	private void Start() {
		Load();
		if(_controller == null) {
			_controller = this.gameObject.AddComponent<InGameCameraController>();
		}
		
		_controller.Init(CameraIndex, Follow, LookAt);
	}
	
	private void Update() {
		// Calling Init again rewinds to the first camera state, starting from the camera's current
		// pose.
		if(IsRestart && _controller.IsFinished) {
			_controller.Init(CameraIndex, Follow, LookAt);
		}
	}
	
	private void Load()
    {
        BaseData<int, InGameCameraData>.FilePath = "Attribute/InGameCamera";
        // Reads the file through Resources, so it is found in the editor and in built players.
        TextAsset textAsset = Resources.Load<TextAsset>(BaseData<int, InGameCameraData>.FilePath);
        string jsonText = textAsset.text;
        JsonData jsonData = JsonMapper.ToObject(jsonText);
        // Only a top-level array is read; each element's Key is the table key, so a repeated Key
        // overwrites the earlier entry.
        if (jsonData.IsArray)
        {
            for (int i = 0; i < jsonData.Count; i++)
            {
                InGameCameraData data = new InGameCameraData();
                data.Read(jsonData[i]);
                BaseData<int, InGameCameraData>.Data[(int)jsonData[i]["Key"]] = data;
            }
        }
    }
#endregion
}
