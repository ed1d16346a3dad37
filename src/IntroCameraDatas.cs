/*
 * Loads, edits and saves the list of intro camera paths as JSON. Each IntroData keeps one path as
 * parallel per-axis lists of positions and Euler rotations plus one duration per node. NodeCount
 * is recomputed after every structural change. The static CameraData list is loaded lazily from a
 * Resources text asset and shared by all callers. SaveData sorts it by key and writes it back to
 * the asset's path on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

public class IntroCameraDatas
{
	// IntroCamera 對於塞負數跟 0 都不會動作
	public static float CameraDurationMinima = 0.2f;
	/// <summary>
	/// Stands in for missing or negative durations; it holds 0 unless assigned.
	/// </summary>
	public static float Insignificant;

	private static string _fileRoot = "Assets/Resources/";
	private static string _filePath = "ResourcesAB/TextAsset/Attribute/";
	private static string _fileName = "IntroCameraDatas";
	private static string _fileExt = ".txt";
	
	/// <summary>
	/// Shared list; LoadData clears it in place, which also empties it for anyone holding the old
	/// reference.
	/// </summary>
	private static List<IntroData> _cameraData = null;
	
	public static List<IntroData> CameraData
	{
		get
		{
			if (null == _cameraData)
			{
				_cameraData = loadObjectFromJsonFile<List<IntroData>>(IntroCameraDatas.FilePath);
			}
			// A failed load caches an empty list, so nothing retries until LoadData.
			if (null == _cameraData)
			{
				_cameraData = new List<IntroData>();
			}
			return _cameraData;
		}
	}

	/// <summary>
	/// One path. Node i is made from element i of each list.
	/// </summary>
	public class IntroData
	{
		public int NodeCount = 0;

		public string IntroCameraKey = string.Empty;
		
		public List<double> CameraPositionX = new List<double>();
		public List<double> CameraPositionY = new List<double>();
		public List<double> CameraPositionZ = new List<double>();
		
		public List<double> CameraRotationX = new List<double>();
		public List<double> CameraRotationY = new List<double>();
		public List<double> CameraRotationZ = new List<double>();
		
		public List<double> CameraDuration = new List<double>();

		/// <summary>
		/// NodeCount becomes the shortest of the seven lists, so a node counts only when all its
		/// components exist.
		/// </summary>
		public void RenewNodeCount()
		{
			NodeCount = CameraPositionX.Count;

			if (NodeCount > CameraPositionY.Count)
			{
				NodeCount = CameraPositionY.Count;
			}

			if (NodeCount > CameraPositionZ.Count)
			{
				NodeCount = CameraPositionZ.Count;
			}

			if (NodeCount > CameraRotationX.Count)
			{
				NodeCount = CameraRotationX.Count;
			}

			if (NodeCount > CameraRotationY.Count)
			{
				NodeCount = CameraRotationY.Count;
			}

			if (NodeCount > CameraRotationZ.Count)
			{
				NodeCount = CameraRotationZ.Count;
			}

			if (NodeCount > CameraDuration.Count)
			{
				NodeCount = CameraDuration.Count;
			}
		}

		/// <summary>
		/// Built through the Add methods so the copy's NodeCount is recomputed. With zero nodes the
		/// key is never copied.
		/// </summary>
		public IntroData Copy()
		{
			IntroData dummy = new IntroData();
			for (int i = 0; i < NodeCount; i++)
			{
				dummy.IntroCameraKey = IntroCameraKey;
				dummy.AddCameraPosition(GetCameraPosition(i));
				dummy.AddCameraRotation(GetCameraRotation(i));
				dummy.AddCameraDuration(GetCameraDuration(i));
			}
			return dummy;
		}

		/// <summary>
		/// Only indices at or past a list's count are checked, and a zero vector is returned for
		/// them.
		/// </summary>
		public Vector3 GetCameraPosition(int i)
		{
			if (i >= CameraPositionX.Count || i >= CameraPositionY.Count || i >= CameraPositionZ.Count)
			{
				Debug.LogError ("[IntroData.GetCameraPosition] Index out of Range. i: " + i);
				return Vector3.zero;
			}
			
			return new Vector3((float)CameraPositionX[i], (float)CameraPositionY[i], (float)CameraPositionZ[i]);
		}
		
		public void SetCameraPosition(int i, Vector3 posi)
		{
			if (i >= CameraPositionX.Count || i >= CameraPositionY.Count || i >= CameraPositionZ.Count)
			{
				Debug.LogError ("[IntroData.SetCameraPosition] Index out of Range. i: " + i + ", posi: " + posi);
				return;
			}
			
			CameraPositionX[i] = posi.x;
			CameraPositionY[i] = posi.y;
			CameraPositionZ[i] = posi.z;
		}

		public void AddCameraPosition(Vector3 posi)
		{
			CameraPositionX.Add(posi.x);
			CameraPositionY.Add(posi.y);
			CameraPositionZ.Add(posi.z);
			RenewNodeCount();
		}
		
		public void InsertCameraPosition(int i, Vector3 posi)
		{
			CameraPositionX.Insert(i, posi.x);
			CameraPositionY.Insert(i, posi.y);
			CameraPositionZ.Insert(i, posi.z);
			RenewNodeCount();
		}
		
		public void RemoveCameraPosition(int i)
		{
			if (i >= CameraPositionX.Count || i >= CameraPositionY.Count || i >= CameraPositionZ.Count)
			{
				Debug.LogError ("[IntroData.RemoveCameraPosition] Index out of Range. i: " + i);
				return;
			}
			
			CameraPositionX.RemoveAt(i);
			CameraPositionY.RemoveAt(i);
			CameraPositionZ.RemoveAt(i);
			RenewNodeCount();
		}

		
		public Vector3 GetCameraRotation(int i)
		{
			if (i >= CameraRotationX.Count || i >= CameraRotationY.Count || i >= CameraRotationZ.Count)
			{
				Debug.LogError ("[IntroData.GetCameraRotation] Index out of Range. i: " + i);
				return Vector3.zero;
			}
			
			return new Vector3((float)CameraRotationX[i], (float)CameraRotationY[i], (float)CameraRotationZ[i]);
		}
		
		public void SetCameraRotation(int i, Vector3 rota)
		{
			if (i >= CameraRotationX.Count || i >= CameraRotationY.Count || i >= CameraRotationZ.Count)
			{
				Debug.LogError ("[IntroData.SetCameraRotation] Index out of Range. i: " + i + ", rota: " + rota);
				return;
			}
			
			CameraRotationX[i] = rota.x;
			CameraRotationY[i] = rota.y;
			CameraRotationZ[i] = rota.z;
		}
		
		public void AddCameraRotation(Vector3 rota)
		{
			CameraRotationX.Add(rota.x);
			CameraRotationY.Add(rota.y);
			CameraRotationZ.Add(rota.z);
			RenewNodeCount();
		}
		
		public void InsertCameraRotation(int i, Vector3 rota)
		{
			CameraRotationX.Insert(i, rota.x);
			CameraRotationY.Insert(i, rota.y);
			CameraRotationZ.Insert(i, rota.z);
			RenewNodeCount();
		}
		
		public void RemoveCameraRotation(int i)
		{
			if (i >= CameraRotationX.Count || i >= CameraRotationY.Count || i >= CameraRotationZ.Count)
			{
				Debug.LogError ("[IntroData.RemoveCameraRotation] Index out of Range. i: " + i);
				return;
			}
			
			CameraRotationX.RemoveAt(i);
			CameraRotationY.RemoveAt(i);
			CameraRotationZ.RemoveAt(i);
			RenewNodeCount();
		}

		
		public float GetCameraDuration(int i)
		{
			if (i >= CameraDuration.Count)
			{
				Debug.LogError ("[IntroData.GetCameraDuration] Index out of Range. i: " + i);
				return IntroCameraDatas.Insignificant;
			}
			
			return (float)CameraDuration[i];
		}
		
		public void SetCameraDuration(int i, float dura)
		{
			if (i >= CameraDuration.Count)
			{
				Debug.LogError ("[IntroData.SetCameraDuration] Index out of Range. i: " + i + ", dura: " + dura);
				return;
			}

			// Negative durations are stored as Insignificant.
			if (dura < 0f)
			{
				dura = IntroCameraDatas.Insignificant;
			}
			CameraDuration[i] = dura;
		}

		public void AddCameraDuration(float dura)
		{
			if (dura < 0f)
			{
				dura = IntroCameraDatas.Insignificant;
			}
			CameraDuration.Add(dura);
			RenewNodeCount();
		}

		public void InsertCameraDuration(int i, float dura)
		{
			if (dura < 0f)
			{
				dura = IntroCameraDatas.Insignificant;
			}
			CameraDuration.Insert(i, dura);
			RenewNodeCount();
		}
		
		public void RemoveCameraDuration(int i)
		{
			if (i >= CameraDuration.Count)
			{
				Debug.LogError ("[IntroData.RemoveCameraDuration] Index out of Range. i: " + i);
				return;
			}
			
			CameraDuration.RemoveAt(i);
			RenewNodeCount();
		}
	}
	
	/// <summary>
	/// Resources.Load path, relative to a Resources folder and without extension.
	/// </summary>
	public static string FilePath
	{
		get
		{
			return _filePath + _fileName;
		}
	}

	/// <summary>
	/// Project-relative file path used when writing, including the .txt extension.
	/// </summary>
	public static string FullFilePath
	{
		get
		{
			return _fileRoot + _filePath + _fileName + _fileExt;
		}
	}

	/// <summary>
	/// Renews every node count before sorting and writing, so the saved NodeCount matches the
	/// lists.
	/// </summary>
	public static void SaveData()
	{
		// 使用 IntroCameraDataEditor 儲存時，增加 node counter
		foreach (var data in CameraData)
		{
			data.RenewNodeCount();
		}

		// Sorts the shared list in place by IntroCameraKey using string CompareTo.
		CameraData.Sort(nameComp);
		saveObjectToJsonFile<List<IntroData>>(IntroCameraDatas.CameraData, IntroCameraDatas.FullFilePath);
	}

	public static void LoadData()
	{
		if (null != _cameraData)
		{
			_cameraData.Clear();
		}
		_cameraData = loadObjectFromJsonFile<List<IntroData>>(IntroCameraDatas.FilePath);
	}

	/// <summary>
	/// Returns default(T) when the asset is missing; a parse result of null is logged and returned
	/// as-is.
	/// </summary>
	private static T loadObjectFromJsonFile<T>(string path)
	{
		// Use the TextAsset class to read the passed in file.
		TextAsset s = Resources.Load(path, typeof(TextAsset)) as TextAsset;
		
		if(s == null) 
		{
			Debug.LogError("[IntroCameraDatas.loadObjectFromJsonFile] Cannot find " + path);
			return default(T);
		}
		
		T info = JsonMapper.ToObject<T>(s.text);
		if (null == info)
		{
			Debug.LogError ("[IntroCameraDatas.loadObjectFromJsonFile] Cannot read data from " + path);
		}
		
		return info;
	}

	private static void saveObjectToJsonFile<T>(T data, string path)
	{
		TextWriter fileStream = new StreamWriter(path);
		
		if (null == fileStream)
		{
			Debug.LogError("[IntroCameraDatas.saveObjectToJsonFile] Cannot write to " + path);
			return;
		}
		
		string jsonString = JsonFormatter.PrettyPrint(JsonMapper.ToJson(data));
		fileStream.Write(jsonString);
		fileStream.Flush();
		fileStream.Close();
	}

	private static int nameComp(IntroData data1, IntroData data2)
	{
		return data1.IntroCameraKey.CompareTo(data2.IntroCameraKey);
	}
}
