/*
 * Maps resource paths to asset bundles once at start-up, then serves Unity objects from an
 * in-memory cache. On a cache miss it falls back to Resources.Load, then to bundle downloads or to
 * files under the Assets folder. Start fills _bundleMap, _assetMap and _typeMap from the built
 * bundle list and then sets Ready; tag and clear calls do nothing until then, so callers should
 * first wait with WaitForResourceManagerReady. Cached objects live in ResourceStore, which has a
 * permanent table and a scene table keyed by resource path, plus a per-path tag used for selective
 * clearing. The coroutine loads wait on DownloadManager, push the results into the scene table,
 * then unload the bundle and dispose of the download.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Common;

namespace OBDATEC
{
	/// <summary>
	/// Initialization happens in the Start coroutine. Until it finishes, public members check
	/// _store, _isReady or _bundleMapValid and return early or log an error instead of throwing.
	/// </summary>
	public class ResourceManager : Singleton<ResourceManager>
	{
		/// <summary>
		/// Static and null unless someone subscribes. _bundleLoad raises it only when the requested
		/// path has no bundle and the load was marked interrupt.
		/// </summary>
		public static System.Action<string>		BundelDownloadError;

		public System.Action<string>		LoadingLogDelegate = (string a) => {};	// Log to main UI

		/// <summary>
		/// Starts as a no-op so it can be invoked without a null check. Start appends
		/// _loadErrorLog, so from then on each message is also written with Debug.LogError.
		/// </summary>
		public System.Action<string>		LoadingFail = (string a) => {};	// Bundle download fail log

		/// <summary>
		/// Polling interval in seconds for WaitForResourceManagerReady. It is waited as a
		/// WaitForSeconds, so it runs on scaled game time.
		/// </summary>
		public float						WaitingGapTime = 0.1f;			// The default value for wait time between each loop

		// True: When loading a resource, load all assets of its bundle, and then push all those assets to ResourceManager.
		// False: When loading a resource, load only that asset, and then push it to ResourceManager.
		public bool							LoadAllAssetInBundleForOnce = true;

		// for AB mode
		private Dictionary<string, string> _bundleMap;                                          // from resPath to bundleName
		/// <summary>
		/// Keys carry the bundle extension, for example "Effect.assetBundle", while _bundleMap
		/// values are bare bundle names. GetBundleName appends the extension so the two can be
		/// matched.
		/// </summary>
		private Dictionary<string, List<string>> _assetMap;										// from bundleName to resPath list										
		/// <summary>
		/// Entries are added in the same step as _bundleMap entries, so every path in _bundleMap
		/// also has a type here. GetAsset uses it for typed Resources.Load calls, and _bundleLoad
		/// uses it to pick the load type.
		/// </summary>
		private Dictionary<string, System.Type> _typeMap;                                       // from resPath to resType ( prefab, FBX -> GameObject; xml, TXT -> TextAsset; others -> Object)

		/// <summary>
		/// Becomes true only after Start has built the maps, and only when
		/// ConfigManager.ResourceMode is not Resource. The bundle lookup methods refuse to run
		/// while it is false.
		/// </summary>
		private bool _bundleMapValid;
		/// <summary>
		/// Set at the end of Start in every resource mode. It is what Ready reports, and it gates
		/// the clear and tag methods.
		/// </summary>
		private bool _isReady;

		private ResourceStore _store;

		/// <summary>
		/// Start stops waiting for the load signal once the current scene has this name.
		/// </summary>
		private string _fastLoginSceneName = "FastLogin";

		/// <summary>
		/// Seconds between Start's polls of the scene manager. It is separate from WaitingGapTime.
		/// </summary>
		private float _resourceManagerWaitingGap = 1.0f;
		/// <summary>
		/// Only its length is used: that many characters are cut from the front of each non-scene
		/// bundle path, without checking the text. For example, "Assets/UI/Icon.png" becomes
		/// "UI/Icon.png" and then "UI/Icon".
		/// </summary>
		private static string _abrootPath = "Assets/";
		/// <summary>
		/// Appended to bundle names to form both the download keys and the _assetMap keys.
		/// </summary>
		private static string _bundleExtName = ".assetBundle";




        // Android 目錄路徑設定--SDCard--Andriod/包名/files/目錄
        private string _androidDefualtPath;
		public bool 		Ready
		{
			get { return _isReady; }
		}

		#region Public Function
		/// <summary>
		/// Overload with a no-op timeout callback. The default of 0 waits until Ready with no
		/// limit.
		/// </summary>
		public IEnumerator			WaitForResourceManagerReady(float limitWaitingSec = 0)
		{
			yield return StartCoroutine(WaitForResourceManagerReady(limitWaitingSec, ()=>
			{}));
		}

		/// <summary>
		/// The limit is measured in wall-clock time, while each poll waits WaitingGapTime of scaled
		/// time. For example, a limit of 2 with a gap of 0.1 gives about 20 polls before
		/// timeOutCallBack runs.
		/// </summary>
		public IEnumerator 		WaitForResourceManagerReady(float limitWaitingSec, System.Action timeOutCallBack)
		{
			bool infinityWait = false;
			// Zero or negative means wait forever. The limit computed below is then ignored
			// because infinityWait short-circuits the loop test.
			if (limitWaitingSec <= 0f) {
				limitWaitingSec = 0;
				infinityWait = true;
			}

			System.DateTime limit = System.DateTime.Now.AddSeconds(limitWaitingSec);
			while ( infinityWait || System.DateTime.Now < limit) {
				if (Ready) {
					yield break;
				}
				yield return new WaitForSeconds(WaitingGapTime);
			}

			// Reached only when the time ran out, because becoming Ready leaves through yield
			// break.
			if (timeOutCallBack != null) {
				timeOutCallBack();
			}
		}

		/// <summary>
		/// Synchronous lookup. It checks the requested store first, then calls Resources.Load,
		/// typed when _typeMap knows the path, and caches a hit in that same store. Bundles are
		/// never consulted here, and a miss returns null.
		/// </summary>
		public Object GetAsset(ResourceStoreType storeType, string resPath) 
		{
			if (_store == null) {
				Debug.LogError("[ResourceManager.GetAsset] ResourceManager is not initialized");
				return null;
			}

			Object asset = _store.Get(storeType, resPath);
			if (asset != null)
				return asset;

			// _typeMap stays empty in Resource mode, so every load there is untyped.
			if (_typeMap.ContainsKey(resPath)) {
				asset = Resources.Load(resPath, _typeMap[resPath]);
			} else {
				asset = Resources.Load(resPath);
			}

			if (asset != null) {
				_store.Push(storeType, resPath, asset);
				return asset;
			} else {
				return null;
			}
		}

		/// <summary>
		/// Uses the scene store, so results are dropped by ClearResourceStore(StoreForScene).
		/// </summary>
		public Object GetAsset(string resPath)
		{
			return GetAsset(ResourceStoreType.StoreForScene, resPath);
		}

		public delegate void GameObjectCallback(GameObject downloadedGameObject, List<object> paraObj);
		/// <summary>
		/// parent and callBack are passed back unchanged, so the receiver can finish placing the
		/// object under the same parent.
		/// </summary>
		public delegate void DownloadCallback(bool isSucceed, Object downloadedObj, string path, GameObject parent, GameObjectCallback callBack);

		/// <summary>
		/// If callBack is given it is invoked exactly once on every path: on a cache hit, after
		/// Load, or with false and null when the manager is not initialized.
		/// </summary>
		public IEnumerator GetAssetAsync(ResourceStoreType storeType, bool useAB, string resPath, GameObject parent, DownloadCallback callBack, GameObjectCallback objCallBack, bool interrupt)
		{
			if (_store == null) {
				Debug.LogError("[ResourceManager.GetAssetAsync] ResourceManager is not initialized");
				if (callBack != null) {
					callBack (false, null, resPath, parent, objCallBack);
				}
				yield break;
			}
            
			Object asset = _store.Get(storeType, resPath);
			if (asset != null) {
				if (callBack != null) {
					callBack (true, asset, resPath, parent, objCallBack);
				}
				yield break;
			}

			yield return StartCoroutine(Load(useAB,resPath, interrupt));

			// Load pushes only into the scene table, so the result is read from there even when
			// storeType is permanent. An object loaded here therefore never lands in the permanent
			// store.
			asset = _store.Get(resPath);
			bool isSucceed = (asset != null) ? true : false;
			if (callBack != null) {
				callBack (isSucceed, asset, resPath, parent, objCallBack);
			}
		}

		/// <summary>
		/// Does nothing unless useAB is true. The work is done by _preloadEffectAsset.
		/// </summary>
		public IEnumerator PreloadEffectAssetAsync(bool useAB)
		{
			if (_store == null) {
				Debug.LogError("[ResourceManager.PreloadEffectAssetAsync] ResourceManager is not initialized");
				yield break;
			}

			yield return StartCoroutine(_preloadEffectAsset(useAB));
			
		}
		public void ClearResourceStore(ResourceStoreType storeType)
		{
			if (_isReady == false) {
				return;
			}
			_store.Clear(storeType);
		}

		/// <summary>
		/// Removes from storeType every path whose current tag equals tagType. Paths that carry the
		/// tag but are not in that table are skipped without logging.
		/// </summary>
		public void ClearResourceStoreTagTypeSpec(ResourceStoreType storeType, ResourceTagType tagType)
		{
			if (_isReady == false) {
				return;
			}
			_store.ClearTagTypeSpec(storeType, tagType);
		}

		/// <summary>
		/// Removes the path from both tables and drops its tag. A path in neither table is ignored
		/// silently.
		/// </summary>
		public void ClearResourceStoreSpec(string resPath)
		{
			if (_isReady == false) {
				return;
			}
			_store.ClearSpec(resPath);
		}

		/// <summary>
		/// For example, a path mapped to bundle "ui_common" returns "ui_common.assetBundle". An
		/// unmapped path returns null.
		/// </summary>
		public string GetBundleName(string resPath)
		{
			if (_bundleMapValid == false) {
				Debug.LogError("[ResourceManager.GetBundleName] BundleMap is not ready.");
				return null;
			}
			if (_bundleMap.ContainsKey (resPath)) {
				return _bundleMap [resPath] + _bundleExtName;
			} else {
				return null;
			}
		}

		/// <summary>
		/// Reverse lookup done by scanning _bundleMap, not _assetMap. The extension is cut off by
		/// length, so BundleName is expected to end with it. A name no longer than the extension
		/// returns null, and a name with no matches returns an empty list.
		/// </summary>
		public List<string> GetAllResPathInBundle(string BundleName)
		{
			if (_bundleMapValid == false) {
				Debug.LogError("[ResourceManager.GetAllResPathInBundle] BundleMap is not ready.");
				return null;
			}
			if (BundleName.Length <= _bundleExtName.Length) {
				return null;
			}

			// For example, "Effect.assetBundle" becomes "Effect", which is compared with the bare
			// names stored in _bundleMap.
			string tempName = BundleName.Substring(0,BundleName.Length - _bundleExtName.Length);
			List<string> resPaths = new List<string>();
			foreach (KeyValuePair<string,string> item in _bundleMap) {
				if (item.Value == tempName) {
					resPaths.Add(item.Key);
				}
			}
			return resPaths;
		}
		#endregion

		#region download asset
		/// <summary>
		/// In both modes it first checks the scene table and then Resources.Load. A miss goes to
		/// _bundleLoad when useAB is true, and to _loadAssetAtPath otherwise. The type tag reaches
		/// only the cache, Resources and file paths, because _bundleLoad always tags None.
		/// </summary>
		public IEnumerator Load(bool useAB, string resPath, bool interrupt, ResourceTagType type = ResourceTagType.None) 
		{
			if (useAB == true) {
				if (_store == null) {
					LoadingFail( "[ResourceManager.Load] ResourceManager is not initialized" );
				} else {
					Object asset = _store.Get(ResourceStoreType.StoreForScene, resPath);
					if (asset == null) {
						asset = Resources.Load(resPath);
					}
					if (asset != null) {
						// Push ignores a path that is already stored, so on a cache hit the
						// existing tag is kept instead of being replaced by type.
						_store.Push (resPath, asset, type);
					} else {
						// Remote and non-remote modes both load through _bundleLoad.
						if(ConfigManager.ResourceMode == ResourceModeType.Remote){
							yield return StartCoroutine (_bundleLoad (resPath, interrupt));
						}else{
							yield return StartCoroutine (_bundleLoad (resPath, interrupt));
						}
						
					} 
				}

			} else {
				if (_store == null) {
					Debug.LogError("[ResourceManager.Load] ResourceManager is not initialized");
				} else {
					Object asset = _store.Get(ResourceStoreType.StoreForScene, resPath);
					if (asset == null) {
						asset = Resources.Load(resPath);
					}
					if (asset != null) {
						_store.Push (resPath, asset, type);
					} else {
						_loadAssetAtPath (resPath, type);
					}
				}
			}
		}

		/// <summary>
		/// WWW Load
		/// </summary>
		public IEnumerator _bundleWWWLoad(string bundleName) 
		{
			// Only confirms that the bundle downloaded and opens. Unload(true) also destroys any
			// objects loaded from it, and nothing is cached, so on success the only effect is the
			// log line.
			if (_bundleMapValid == false) {
				LoadingFail ("[ResourceManager._bundleWWWLoad] BundleMap is not ready.");
				yield break;
			}
			if (bundleName == null) {
				LoadingFail ("[ResourceManager._bundleWWWLoad] bundleName is null.");
				yield break;
			}
			
			yield return StartCoroutine(DownloadManager.Instance.WaitDownload(bundleName));
			WWW bundleWWW = DownloadManager.Instance.GetWWW(bundleName);
			
			if (bundleWWW == null) {
				DownloadManager.Instance.DisposeWWW(bundleName);
				LoadingFail ("[ResourceManager._bundleWWWLoad] " + bundleName + " download failed, bundleWWW is null");
				yield break;
			}
			
			if (bundleWWW.error != null) {
				DownloadManager.Instance.DisposeWWW(bundleName);
				LoadingFail ("[ResourceManager._bundleWWWLoad] " + bundleName + " download failed, error message: " + bundleWWW.error);
				yield break;
			}
			
			if (bundleWWW.assetBundle == null) {
				DownloadManager.Instance.DisposeWWW(bundleName);
				LoadingFail ("[ResourceManager._bundleWWWLoad] " + bundleName + " has no bundle");
				yield break;
			}
			bundleWWW.assetBundle.Unload(true);
			DownloadManager.Instance.DisposeWWW(bundleName);
			LoadingLogDelegate("Name: " + bundleName);
			
			yield break;
		}

		/// <summary>
		/// Takes a bare bundle name and adds the extension itself. Each asset is stored under its
		/// object name, not its resource path, with tag Attributes. Unload(false) keeps the loaded
		/// objects alive.
		/// </summary>
		public IEnumerator LoadAllAssetsInBundle(string bundleName, ResourceStoreType type)
		{
			bundleName += _bundleExtName;

			yield return StartCoroutine(DownloadManager.Instance.WaitDownload(bundleName));
			
			
			WWW bundleWWW = DownloadManager.Instance.GetWWW(bundleName);

			if (bundleWWW == null) {
				DownloadManager.Instance.DisposeWWW(bundleName);
				Debug.LogError("[ResourceManager.LoadAllAssetsInBundle] " + bundleName + " download failed, bundleWWW is null");
				yield break;
			}

			if (bundleWWW.error != null) {
				DownloadManager.Instance.DisposeWWW(bundleName);
				Debug.LogError("[ResourceManager.LoadAllAssetsInBundle] " + bundleName + " download failed, error message: " + bundleWWW.error);
				yield break;
			}
			
			Object[] assets = bundleWWW.assetBundle.LoadAll();

			foreach (var asset in assets) {
				_store.Push(type, asset.name, asset, ResourceTagType.Attributes);
			}

			bundleWWW.assetBundle.Unload(false);
			DownloadManager.Instance.DisposeWWW (bundleName);
		}

		/// <summary>
		/// Scene bundles are keyed by scene name without folder or extension, for example
		/// "MainCity". This only waits for the download; GetSceneBundleWWW retrieves it afterwards.
		/// </summary>
		public IEnumerator DownloadSceneBundle(string sceneName)
		{
			string bundleName = GetBundleName(sceneName);
			yield return StartCoroutine(DownloadManager.Instance.WaitDownload(bundleName));
		}

		public WWW GetSceneBundleWWW(string sceneName)
		{
			string bundleName = GetBundleName(sceneName);
			return DownloadManager.Instance.GetWWW (bundleName);
		}
		#endregion
		#region Add/Remove Tag
		/// <summary>
		/// Overwrites any tag the path already has.
		/// </summary>
		public void AddAssetTag(string resPath, ResourceTagType tagType)
		{
			if (_isReady == false) {
				return;
			}

			_store.AddAssetTag(resPath, tagType);
		}

		public void RemoveAssetTag(string resPath)
		{
			if (_isReady == false) {
				return;
			}
			
			_store.RemoveAssetTag(resPath);
		}
		#endregion

		#region resource store class
		/// <summary>
		/// The single tag dictionary is shared by both tables. A path stored in both has one tag,
		/// and clearing it from either table removes that tag.
		/// </summary>
		class ResourceStore
		{
			private Dictionary<ResourceStoreType, Hashtable> _resourceTable;
			private Dictionary<string, int> _assetTag;
			
			public ResourceStore()
			{
				_resourceTable = new Dictionary<ResourceStoreType, Hashtable>();
				_resourceTable.Add(ResourceStoreType.StoreForPermanent, new Hashtable());
				_resourceTable.Add(ResourceStoreType.StoreForScene, new Hashtable());

				_assetTag = new Dictionary<string, int>();
			}
			
			public void Clear(ResourceStoreType storeType)
			{
				// Only _assetTag changes inside the loop. The table itself is cleared after
				// enumeration ends.
				foreach (string resPath in _resourceTable[storeType].Keys) {
					RemoveAssetTag(resPath);
				}
				_resourceTable[storeType].Clear();
			}

			public void ClearTagTypeSpec(ResourceStoreType storeType, ResourceTagType tagType)
			{
				// A snapshot list is taken because ClearSpec removes tags, and removing entries
				// from _assetTag while enumerating it would throw.
				List<string> allPath = getAssetTagResPaths(tagType);
				for (int index = 0; index < allPath.Count; index++) {
					ClearSpec(storeType, allPath[index], false);
				}
			}
			
			public void ClearSpec(ResourceStoreType storeType, string resPath, bool iserrLog=true)
			{
				// Only the permanent and scene tables exist, so any other store type is rejected
				// here.
				if (_resourceTable.ContainsKey (storeType) == false) {
					if(iserrLog)
						Debug.LogError ("[ResourceManager.ClearSpec] Invalid storeType. storeType: " + storeType.ToString());
					return;
				}
				
				if (_resourceTable[storeType].ContainsKey (resPath) == false) {
					if(iserrLog)
						Debug.LogError ("[ResourceManager.ClearSpec] Invalid resPath in _resourceTable[storeType]. resPath: " + resPath + ", storeType: " + storeType.ToString());
					return;
				}
				
				_resourceTable[storeType].Remove (resPath);

				RemoveAssetTag(resPath);
			}

			public void ClearSpec(string resPath)
			{
				ClearSpec(ResourceStoreType.StoreForPermanent, resPath, false);
				ClearSpec(ResourceStoreType.StoreForScene, resPath, false);
			}
			
			/// <summary>
			/// The first push for a path wins. Later pushes to the same table change neither the
			/// object nor the tag.
			/// </summary>
			public void Push(ResourceStoreType storeType, string resPath, Object obj, ResourceTagType type = ResourceTagType.None)
			{
				if (_resourceTable[storeType].ContainsKey (resPath) == false) {
					_resourceTable[storeType].Add (resPath, obj);
					AddAssetTag(resPath, type);
				}
			}

			public void Push(string resPath, Object obj, ResourceTagType type = ResourceTagType.None)
			{
				Push(ResourceStoreType.StoreForScene, resPath, obj, type);
			}

			public Object Get (ResourceStoreType type, string resPath)
			{
				if (_resourceTable[type].ContainsKey (resPath)) {
					// The as cast yields null when the stored value is not a UnityEngine.Object.
					return _resourceTable[type] [resPath] as UnityEngine.Object;
				} else {
					return null;
				}
			}

			public Object Get(string resPath)
			{
				return Get (ResourceStoreType.StoreForScene, resPath);
			}

			/// <summary>
			/// The tag is stored as its int value and compared the same way in getAssetTagResPaths.
			/// </summary>
			public void AddAssetTag(string resPath, ResourceTagType tagType)
			{
				if (_assetTag.ContainsKey(resPath) == false) {
					_assetTag.Add(resPath, (int)tagType);
				} else {
					_assetTag[resPath] = (int)tagType;
				}
			}

			public void RemoveAssetTag(string resPath)
			{
				if (_assetTag.ContainsKey(resPath) == true) {
					_assetTag.Remove(resPath);
				}
			}

			private List<string> getAssetTagResPaths(ResourceTagType tagType)
			{
				List<string> outPath = new List<string>();

				foreach (KeyValuePair<string, int> kv in _assetTag) {
					if (kv.Value == (int)tagType) {
						outPath.Add(kv.Key);
					}
				}
				return outPath;
			}
		}
		#endregion

		#region private function

		/// <summary>
		/// Runs as a coroutine. It polls until the scene manager signals the load or the fast-login
		/// scene is current. Outside Resource mode it then waits frame by frame for the download
		/// config and builds the maps.
		/// </summary>
		IEnumerator Start()
		{
			_bundleMap = new Dictionary<string, string>();
			_assetMap = new Dictionary<string, List<string>>();
			_typeMap = new Dictionary<string, System.Type>();

			_store = new ResourceStore();


			while (Singleton<Zenlebex.Framework.SceneManager>.Instance.StartResourceManagerLoad == false
			       && Singleton<Zenlebex.Framework.SceneManager>.Instance.CurrentSceneName.CompareTo(_fastLoginSceneName) != 0) {
				yield return new WaitForSeconds(_resourceManagerWaitingGap);
			}

			// In Resource mode the maps stay empty and _bundleMapValid stays false,
			// yet Ready still becomes true. Any bundle lookup after that logs an error and returns
			// null.
			if(ConfigManager.ResourceMode != ResourceModeType.Resource){
				while (DownloadManager.Instance.ConfigLoaded == false) {
					yield return null;
				}

				BundleData[] bdatas = DownloadManager.Instance.BuiltBundles;


				// Scene bundles are keyed by bare file name. Other bundles are keyed by their path
				// minus the root prefix and the extension.
				foreach (BundleData bdata in bdatas) {
					if (bdata.sceneBundle == true) {
						foreach (string assetPath in bdata.includs) {
							string resPath = assetPath;
							if (string.IsNullOrEmpty (resPath) == false) {
								// e.g. Assets/MainCity.unity -> MainCity.unity
								resPath = resPath.Substring (resPath.LastIndexOf ("/") + 1);
								// e.g. MainCity.unity -> MainCity
								if (resPath.LastIndexOf (".") != -1) {
									resPath = resPath.Substring (0, resPath.LastIndexOf ("."));
								} else {
									// A file name with no dot gets no entry.
									resPath = string.Empty;
								}
							} else {
								resPath = string.Empty;
							}

							// The paired _typeMap.Add cannot hit a duplicate key, because both
							// maps are only ever added to together.
							if (string.IsNullOrEmpty (resPath) == false && _bundleMap.ContainsKey (resPath) == false) {
								// For scene bundles, a name already mapped keeps its first bundle,
								// and later duplicates are ignored.
								_bundleMap.Add (resPath, bdata.name);
								string assetMapKey = bdata.name + _bundleExtName;
								if (_assetMap.ContainsKey(assetMapKey)) {
									_assetMap[assetMapKey].Add (resPath);
								} else {
									_assetMap.Add(assetMapKey, new List<string>());
									_assetMap[assetMapKey].Add (resPath);
								}

								// Scene entries are always typed as Object.
								_typeMap.Add (resPath, typeof(UnityEngine.Object));
							}
						}
					} else {
						foreach (string assetPath in bdata.includs) {
							string resPath = assetPath;
							if (string.IsNullOrEmpty (resPath) == false) {// e.g. Assets/P31Resources/xxx/xxx.png
								// Paths no longer than the root prefix get no entry.
								if (resPath.Length > _abrootPath.Length) {
									resPath = resPath.Substring (_abrootPath.Length);// e.g. Assets/P31Resources/xxx/xxx.png -> P31Resources/xxx/xxx.png
									if (resPath.LastIndexOf (".") != -1) {
										resPath = resPath.Substring (0, resPath.LastIndexOf ("."));// e.g. P31Resources/xxx/xxx.png -> P31Resources/xxx/xxx
									} else {
										resPath = string.Empty;
									}
								} else {
									resPath = string.Empty;
								}
							} else {
								resPath = string.Empty;
							}

							if (string.IsNullOrEmpty (resPath) == false) {
								// An already mapped path keeps its first bundle, and later bundles
								// listing it are ignored.
								if (_bundleMap.ContainsKey (resPath) == true) {
								} else {
									_bundleMap.Add (resPath, bdata.name);
									string assetMapKey = bdata.name + _bundleExtName;
									if (_assetMap.ContainsKey(assetMapKey) == true) {
										_assetMap[assetMapKey].Add (resPath);
									} else {
										_assetMap.Add(assetMapKey, new List<string>());
										_assetMap[assetMapKey].Add (resPath);
									}

									// The extension comes from the original assetPath, and the
									// comparison is case-sensitive. For example,
									// "Assets/Models/Hero.FBX" gets GameObject, while "Hero.fbx"
									// would get Object.
									string extName = assetPath.Substring(assetPath.LastIndexOf(".") + 1);
									if (extName == "prefab" || extName == "FBX") {
										_typeMap.Add (resPath, typeof(GameObject));
									} else if (extName == "xml" || extName == "TXT") {
										_typeMap.Add (resPath, typeof(TextAsset));
									} else {
										_typeMap.Add (resPath, typeof(UnityEngine.Object));
									}
								}
							}
						}
					}
				}

				_bundleMapValid = true;
			}
			// += appends, so any handlers subscribed earlier stay attached.
			LoadingFail += _loadErrorLog;

			_isReady = true;
			yield break;
		}

		void OnDestroy()
		{
			
		}

		/// <summary>
		/// With no slash, LastIndexOf returns -1, index becomes 0, and the whole string is
		/// returned.
		/// </summary>
		private string GetAssetName(string resPath)
		{
			string assetName = resPath;

			// e.g. resPath = Assets/P31Resources/UI/CharCreateUI
			int index = assetName.LastIndexOf("/") + 1;
			// assetName = CharCreateUI
			assetName = assetName.Substring(index);

			return assetName;
		}

		/// <summary>
		/// Returns null both before the maps are built and for an unmapped path, logging an error
		/// in each case.
		/// </summary>
		private System.Type getAssetType(string resPath)
		{
			if (_bundleMapValid == false) {
				Debug.LogError("[ResourceManager.GetAssetType] BundleMap is not ready.");
				return null;
			}
			if (_typeMap.ContainsKey(resPath)) {
				return _typeMap[resPath];
			} else {
				Debug.LogError("[ResourceManager.GetAssetType] Asset " + resPath + " is not in any bundle.");
				return null;
			}
		}

		private IEnumerator _preloadEffectAsset(bool useAB)
		{
			if(useAB == true)
			{
				if (_store == null) {
					LoadingFail("[ResourceManager._preloadEffectAsset] ResourceManager is not initialized");
					Debug.LogError("[ResourceManager._preloadEffectAsset] ResourceManager is not initialized");
					yield break;
				} else {
					// The series is named with this prefix; _bundleLoadAllSeries appends a number
					// to it.
					string bundleNameHeader = "Effect";
					yield return StartCoroutine(_bundleLoadAllSeries(bundleNameHeader));
				}
			}
		}

		/// <summary>
		/// Tries "Effect.assetBundle", then "Effect1.assetBundle", "Effect2.assetBundle" and so on.
		/// It stops at the first name missing from _assetMap, so a gap in the numbering ends the
		/// series. Index 0 has no number. A failed download moves on to the next index.
		/// </summary>
		private IEnumerator _bundleLoadAllSeries(string bundleNameHeader)
		{
			string bundleName = bundleNameHeader + _bundleExtName;
			int bundlePostIndex = 0;
			
			while(true){
				if(bundlePostIndex != 0){
					bundleName = bundleNameHeader + bundlePostIndex + _bundleExtName;
				}
				
				if(_assetMap.ContainsKey (bundleName)){
					yield return StartCoroutine(DownloadManager.Instance.WaitDownload(bundleName));
					
					WWW bundleWWW = DownloadManager.Instance.GetWWW(bundleName);
					
					if (bundleWWW == null) {
						DownloadManager.Instance.DisposeWWW(bundleName);
						bundlePostIndex ++;
						continue;
					}
					
					if (bundleWWW.error != null) {
						DownloadManager.Instance.DisposeWWW(bundleName);
						Debug.LogError("[ResourceManager._bundleLoadAllSeries] " + bundleName + " download failed, error message: " + bundleWWW.error);
						bundlePostIndex ++;
						continue;
					}
					// Every asset in the series is loaded as a GameObject and tagged PreloadEffect
					// in the scene table.
					System.Type assetType = typeof(GameObject);

					if (bundleWWW.assetBundle == null) {
						Debug.LogError("[ResourceManager._bundleLoadAllSeries] " + bundleName + " has no bundle");
						bundlePostIndex ++;
						continue;
					}

					int assetMapCount = _assetMap[bundleName].Count;
					for(int i = 0;i < assetMapCount;i++){
						Object asset = bundleWWW.assetBundle.Load(GetAssetName(_assetMap[bundleName][i]), assetType);
						_store.Push(_assetMap[bundleName][i], asset, ResourceTagType.PreloadEffect);
					}
					

					bundleWWW.assetBundle.Unload(false);
					Singleton<DownloadManager>.Instance.DisposeWWW(bundleName);
					bundlePostIndex ++;
				}else{
					break;
				}
			}
		}
		
		private IEnumerator _bundleLoad(string resPath, bool interrupt){
			if (_bundleMapValid == false) {
				Debug.LogError("[ResourceManager._bundleLoad] BundleMap is not ready.");
				yield break;
			}

			// Returns null when the path has no bundle. That case is reported and, for
			// interrupting loads, also raised through BundelDownloadError.
			string bundleName = GetBundleName(resPath);
			if (bundleName == null) {
				string errmsg = "[ResourceManager._bundleLoad] Asset " + resPath + " is not in any bundle.";
				Debug.LogError(errmsg);
				LoadingFail(errmsg);
				// BundelDownloadError is raised only for interrupting loads (when someone listens),
				// so callers without interrupt learn of the failure only through the callback result.
				if(interrupt && BundelDownloadError != null)
					BundelDownloadError(errmsg);
				yield break;
			}

			yield return StartCoroutine(DownloadManager.Instance.WaitDownload(bundleName));
				
			WWW bundleWWW = DownloadManager.Instance.GetWWW(bundleName);

			if (bundleWWW == null) {
				DownloadManager.Instance.DisposeWWW(bundleName);
				Debug.LogError("[ResourceManager._bundleLoad] " + bundleName + " download failed, bundleWWW is null");
				LoadingFail ("[ResourceManager._bundleLoad] " + bundleName + " download failed, bundleWWW is null");
				yield break;
			}

			if (bundleWWW.error != null) {
				DownloadManager.Instance.DisposeWWW(bundleName);
				Debug.LogError("[ResourceManager._bundleLoad] " + bundleName + " download failed, error message: " + bundleWWW.error);
				LoadingFail ("[ResourceManager._bundleLoad] " + bundleName + " download failed, error message: " + bundleWWW.error);
				yield break;
			}

			// Bundle contents are looked up by bare asset name, for example "UI/CharCreateUI"
			// gives "CharCreateUI".
			string assetName = GetAssetName(resPath);
			System.Type assetType = getAssetType(resPath);

			if (bundleWWW.assetBundle == null) {
				Debug.LogError("[ResourceManager._bundleLoad] " + bundleName + " has no bundle");
				LoadingFail ("[ResourceManager._bundleLoad] " + bundleName + " has no bundle");
				yield break;
			}

			// The requested asset must be in the bundle even when the whole bundle is about to be
			// loaded.
			if (!bundleWWW.assetBundle.Contains(assetName)) {
				bundleWWW.assetBundle.Unload(false);
				DownloadManager.Instance.DisposeWWW(bundleName);
				Debug.LogError("[ResourceManager._bundleLoad] Cannot find asset [" + assetName + "] in bundle [" + bundleName + "]");
				LoadingFail ("[ResourceManager._bundleLoad] Cannot find asset [" + assetName + "] in bundle [" + bundleName + "]");
				yield break;
			}
			// Loads every path mapped to this bundle, each with its own type, and skips null
			// results. Later Get calls for sibling assets then hit the cache without another
			// download.
			if(LoadAllAssetInBundleForOnce == true)
			{
				if(_assetMap.ContainsKey (bundleName) == true){
					int assetMapCount = _assetMap[bundleName].Count;
					for(int i = 0;i < assetMapCount;i++){
						// All assets in the bundle are loaded with their own _typeMap types.
						Object asset = bundleWWW.assetBundle.Load( GetAssetName(_assetMap[bundleName][i]), getAssetType(_assetMap[bundleName][i]) );
						if (asset != null)
							_store.Push(_assetMap[bundleName][i], asset,ResourceTagType.None);
					}
				}else{
					Debug.LogError("[ResourceManager._bundleLoad] _assetMap error,Not found key: " + bundleName );
				}
			}else{
				Object asset = bundleWWW.assetBundle.Load( assetName, assetType );
				_store.Push(resPath, asset,ResourceTagType.None);
			}
			
			// Unload(false) frees the bundle but keeps the objects just stored.
			bundleWWW.assetBundle.Unload(false);
			DownloadManager.Instance.DisposeWWW (bundleName);
			LoadingLogDelegate("Path: " + resPath + ", Name: " + bundleName);
			
			yield break;
		}

		// Load asset from its files under the Assets directory
		void _loadAssetAtPath(string resPath, ResourceTagType type = ResourceTagType.None) {
			// For example, resPath "UI/Panel" gives assetName "Panel" and dir "UI", so "Assets/UI"
			// is searched for "Panel.*". The path is relative to the process working directory.
			string assetName = resPath;
			assetName = assetName.Substring(resPath.LastIndexOf("/") + 1);
			string dir = resPath;
			if (resPath.LastIndexOf("/") != -1) {
				dir = resPath.Substring(0, resPath.LastIndexOf("/"));
			}
			// A folder that does not exist yields no files. The search pattern matches
			// every extension, so each matching file is pushed, but only the first one is kept.
			string[] paths = Directory.Exists("Assets/" + dir) ? Directory.GetFiles("Assets/" + dir, assetName + ".*") : new string[0];
			bool isLoadSucceed = false;
			for (int i = 0; i < paths.Length; i++) {
				Object asset = Resources.LoadAssetAtPath(paths[i], typeof(Object));
				if (asset != null) {
					_store.Push(resPath, asset, type);	
					isLoadSucceed = true;
				}
			}
			// Fails only when no matching file loaded, including when the folder is absent.
			if (isLoadSucceed == false) {
				Debug.LogError("[ResourceManager.Load] Asset " + resPath + " is not in Resources.");
			}
		}
		#endregion
		#region For PC

		/// <summary>
		/// Attached to LoadingFail in Start, so each failure message is also written to the error
		/// log.
		/// </summary>
		void _loadErrorLog(string errorLog) {
			Debug.LogError (errorLog);
		}
		#endregion


        #region For Android

        void AndroidSDCardPathSet()
        {
			FileStream fs = new FileStream (string.Empty,FileMode.Create);
            _androidDefualtPath = Application.persistentDataPath;
        }
		#endregion 
	}

}
