/*
 * Plays full-screen animation prefabs one at a time through a hidden host UIPlayer created by
 * Instance. Play loads the prefab asynchronously, or appends the request to six parallel static
 * lists that act as a first-in, first-out queue when one is already loading or showing.
 * _playCallback wires the loaded prefab's UIPlayer to the host as its parent, sets its texts and
 * starts a timer on the host. When the timer ends, AnimeFinished is forwarded to the host. The
 * host fires the finish callback with the stored map ID, destroys the prefab, and then starts the
 * next queued request or destroys itself when none remain.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace OBDATEC
{
	///<summary>
	/// 動畫顯示控制
	///</summary>
	public class UIPlayer : MonoBehaviour 
	{
        public UILabel MainText1;
		public UILabel MainText2;
		
		public UILabel SubText;

		public GameObject TextUpper;
		public GameObject TextMiddle;
		public GameObject LabelTargetBG;
		
		/// <summary>
		/// The value used is the one on the loaded prefab's own UIPlayer, not the host's.
		/// </summary>
		public float DelatFinishTime = 3.5f;
		
		private bool _isPlaying = false;
		
		private int _nextMapID;
		
		
		/// <summary>
		/// Cleared before the callback runs, so each prefab's finish callback fires at most once.
		/// </summary>
		private bool _isStart = false;
		
		private Action<int> _onFinish = (int a)=>{};
		
		/// <summary>
		/// Set on the prefab's UIPlayer to point at the host and left null on the host itself,
		/// which is how AnimeFinished tells the two apart.
		/// </summary>
		private UIPlayer _parent = null;
		
		
		private static UIPlayer _instance = null;
		private static UIPlayer _dummyInstance = null;
		
		
		/// <summary>
		/// Entries at the same index belong to one queued Play call, so all six lists must be added
		/// to and removed from together.
		/// </summary>
		private static List<string> _prefabNameList = new List<string>();
		private static List<int> _nextMapIDList = new List<int>();
		private static List<string> _mainText1List = new List<string>();
		private static List<string> _mainText2List = new List<string>();
		private static List<string> _subTextList = new List<string>();
		
		private static List<Action<int>> _onFinishList = new List<Action<int>>();

		/// <summary>
		/// Static so that SetUIDisplay, running on the prefab's UIPlayer, sees the name the host
		/// set.
		/// </summary>
		private static string _curPrefabName = string.Empty;
		
		public static UIPlayer Instance
		{
			get
			{
				// The host is built again after AnimeFinished destroys it on an empty queue.
				if(_dummyInstance == null)
				{
					GameObject dummyObj = new GameObject("UIPlayer_dummyInstance");
					_dummyInstance = dummyObj.AddComponent<UIPlayer>();
					
					return _dummyInstance;
				}


				return _dummyInstance;

			}
		}

		public void Play(string prefabName, int nextMapID, Action<int> onFinish)
		{
			this.Play (prefabName, nextMapID, string.Empty, string.Empty, string.Empty, onFinish);
		}

		public void Play(string prefabName, int nextMapID, string mainText1, string mainText2, string subText, Action<int> onFinish)
		{
			// _isPlaying covers a load still in progress and _instance covers a prefab still on
			// screen; if either is set, the request waits in the queue.
			if(_isPlaying == false && _instance == null)
			{
				_isPlaying = true;
				_curPrefabName = prefabName;

				// _playCallback casts the list back by index, so the order here must match its
				// reads.
				base.StartCoroutine(global::Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(base.gameObject, _playCallback, new System.Collections.Generic.List<object>() {prefabName, nextMapID, mainText1, mainText2, subText, onFinish}, "ResourcesAB/AnimationUI/" + prefabName, "UI Root", true));
			}
			else
			{
				_prefabNameList.Add(prefabName);
				_nextMapIDList.Add (nextMapID);
				_mainText1List.Add (mainText1);
				_mainText2List.Add (mainText2);
				_subTextList.Add (subText);
				_onFinishList.Add (onFinish);
			}
		}
		
		
		public void AnimeFinished()
		{
			if(_parent == null)
			{
				BusinessMenu.Close();
				
				// The host reads the prefab's state through the static _instance, not its own
				// fields.
				if(_instance._isStart)
				{
					_instance._isStart = false;
					
					if(_instance._onFinish != null)
					{
						_instance._onFinish(_instance._nextMapID);
						
						_instance._onFinish = (int a)=>{};
					}
				}

				global::Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(_instance.gameObject);
				// Both _instance and _isPlaying are cleared before the dequeued Play, so that call
				// starts loading instead of being queued again.
				_instance = null;
				_isPlaying = false;

				if(_prefabNameList.Count > 0)
				{
					string prefabName = _prefabNameList[0];
					int nextMapID = _nextMapIDList[0];
					string mainText1 = _mainText1List[0];
					string mainText2 = _mainText2List[0];
					string subText = _subTextList[0];
					Action<int> onFinish = _onFinishList[0];

					_prefabNameList.RemoveAt(0);
					_nextMapIDList.RemoveAt (0);
					_mainText1List.RemoveAt (0);
					_mainText2List.RemoveAt (0);
					_subTextList.RemoveAt (0);
					_onFinishList.RemoveAt (0);

					Play (prefabName, nextMapID, mainText1, mainText2, subText, onFinish);
				}
				else
				{
					global::Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(_dummyInstance.gameObject);
					_dummyInstance = null;

					_curPrefabName = string.Empty;
				}
			}
			else
			{
				_parent.AnimeFinished();
			}
			
		}
		
		
		public IEnumerator _doDelatFinish(float delatFinishTime)
		{
			yield return new WaitForSeconds(delatFinishTime);
			
			this.AnimeFinished();
		}


		public void SetText(string mainText1, string mainText2, string subText)
		{
			if(this.MainText1 != null)
			{
				this.MainText1.text = mainText1;
			}

			if(this.MainText2 != null)
			{
				this.MainText2.text = mainText2;
			}

			if(this.SubText != null)
			{
				// Only trailing newlines are removed, so "Goal\n\n" becomes "Goal".
				subText = subText.TrimEnd ("\n".ToCharArray ());

				this.SubText.text = subText;
			}
		}

		public void SetUIDisplay(string mainText1, string mainText2, string subText)
		{

			if (_curPrefabName == "AnimationUI_warning") {

				// In modes 1 and 2 an empty mainText2 shows the middle text instead of the upper
				// one, and the target background appears only when subText is not empty.
				if (AvatarHelper.Instance.StartUIShowType == 2 ||
					AvatarHelper.Instance.StartUIShowType == 1) {
				
					TextUpper.SetActive(mainText2 != string.Empty);
					TextMiddle.SetActive(mainText2 == string.Empty);
					LabelTargetBG.SetActive(subText != string.Empty);
				}
			}
		}
		
		#region Callback
		
		/// <summary>
		/// Runs on the host when the load ends, with a null object if the prefab could not be
		/// loaded.
		/// </summary>
		private void _playCallback(GameObject downloadedGameObject, List<object> paraObj)
		{

			string prefabName = (string)paraObj[0];
			int nextMapID = (int)paraObj[1];
			string mainText1 = (string)paraObj[2];
			string mainText2 = (string)paraObj[3];
			string subText = (string)paraObj[4];
			Action<int> onFinish = (Action<int>)paraObj[5];
			
			BusinessMenu.SetOpen();
			
			if(downloadedGameObject != null)
			{
				GameObject instanceObj = downloadedGameObject;
				
				_instance = instanceObj.GetComponent<UIPlayer>();
				
				// A prefab without its own UIPlayer gets a fresh one, which uses the default delay
				// of 3.5 seconds.
				if(_instance == null)
					_instance = instanceObj.AddComponent<UIPlayer>();
				
				_instance._parent = _dummyInstance;
				_instance._onFinish = onFinish;
				_instance._nextMapID = nextMapID;
				_instance._isStart = true;
				
				_instance.SetText (mainText1, mainText2, subText);

				_instance.SetUIDisplay (mainText1, mainText2, subText);


				// The timer runs on the host and then calls AnimeFinished on the prefab's
				// UIPlayer, which forwards the call to the host.
				base.StartCoroutine(_instance._doDelatFinish(_instance.DelatFinishTime));
			}
			else
			{
				Debug.LogError("[UIPlayer._playCallback]Can't find UIprefab ,prefabName: " + prefabName);

				// When a load fails, that request's finish callback is not called and the next
				// queued request is tried. With an empty queue, the host stays in place.
				BusinessMenu.Close();
				_isPlaying = false;

				if(_prefabNameList.Count > 0)
				{
					string nextPrefabName = _prefabNameList[0];
					int nextID = _nextMapIDList[0];
					string nextMainText1 = _mainText1List[0];
					string nextMainText2 = _mainText2List[0];
					string nextSubText = _subTextList[0];
					Action<int> nextOnFinish = _onFinishList[0];

					_prefabNameList.RemoveAt(0);
					_nextMapIDList.RemoveAt (0);
					_mainText1List.RemoveAt (0);
					_mainText2List.RemoveAt (0);
					_subTextList.RemoveAt (0);
					_onFinishList.RemoveAt (0);

					Play (nextPrefabName, nextID, nextMainText1, nextMainText2, nextSubText, nextOnFinish);
				}
				return;
			}
			
			
		}
		
		
		
		
		#endregion
		
		
	}
}
