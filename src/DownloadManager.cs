using System.Collections;
using System.Collections.Generic;
using LitJson;
using OBDATEC;
using UnityEngine;
using Zenlebex.Framework;

/// <summary>
/// Downloads asset bundles from ConfigManager.AssetBundleUrl and keeps each download by bundle
/// name. The list of built bundles is the JSON array in Resources/BundleData (none if the file is
/// absent); ConfigLoaded turns true once that list has been read.
/// </summary>
public class DownloadManager : Singleton<DownloadManager>
{
	private const string _bundleListFile = "BundleData";

	private readonly Dictionary<string, WWW> _requests = new Dictionary<string, WWW>();
	private BundleData[] _builtBundles = new BundleData[0];
	private bool _configLoaded = false;

	public bool ConfigLoaded
	{
		get { return _configLoaded; }
	}

	public BundleData[] BuiltBundles
	{
		get { return _builtBundles; }
	}

	private void Awake()
	{
		TextAsset bundleListAsset = Resources.Load(_bundleListFile, typeof(TextAsset)) as TextAsset;
		if (bundleListAsset != null)
		{
			_builtBundles = JsonMapper.ToObject<BundleData[]>(bundleListAsset.text);
		}
		else
		{
			Debug.Log("[DownloadManager] No bundle list (Resources/" + _bundleListFile + "), so no asset bundles are known.");
		}
		_configLoaded = true;
	}

	/// <summary>
	/// Starts the download of the bundle if it is not already held, then waits until it is done.
	/// </summary>
	public IEnumerator WaitDownload(string bundleName)
	{
		WWW www;
		if (!_requests.TryGetValue(bundleName, out www))
		{
			www = new WWW(ConfigManager.AssetBundleUrl + bundleName);
			_requests[bundleName] = www;
		}
		while (!www.isDone)
		{
			yield return null;
		}
	}

	/// <summary>
	/// The finished download of the bundle, or null if it was not requested or is still running.
	/// </summary>
	public WWW GetWWW(string bundleName)
	{
		WWW www;
		if (_requests.TryGetValue(bundleName, out www) && www.isDone)
		{
			return www;
		}
		return null;
	}

	/// <summary>
	/// The download's error, null when it succeeded; an error too when it was never requested.
	/// </summary>
	public string GetError(string bundleName)
	{
		WWW www;
		if (!_requests.TryGetValue(bundleName, out www))
		{
			return "Bundle " + bundleName + " was not requested";
		}
		return www.isDone ? www.error : null;
	}

	public void DisposeWWW(string bundleName)
	{
		WWW www;
		if (_requests.TryGetValue(bundleName, out www))
		{
			www.Dispose();
			_requests.Remove(bundleName);
		}
	}

	/// <summary>
	/// Drops every download that is still running.
	/// </summary>
	public void StopAll()
	{
		foreach (string name in new List<string>(_requests.Keys))
		{
			if (!_requests[name].isDone)
			{
				DisposeWWW(name);
			}
		}
	}

	/// <summary>
	/// Drops every download that finished without error, freeing the memory it holds.
	/// </summary>
	public void UnloadSucceedRequest()
	{
		foreach (string name in new List<string>(_requests.Keys))
		{
			WWW www = _requests[name];
			if (www.isDone && string.IsNullOrEmpty(www.error))
			{
				DisposeWWW(name);
			}
		}
	}
}
