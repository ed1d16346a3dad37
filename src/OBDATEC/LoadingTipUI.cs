/*
 * Shows loading-screen tips, each with a talker picture, a name and text, and next/previous
 * buttons that cycle through a tip group. When enabled in the login scene it shows a fixed default
 * tip. Otherwise it takes the tip group set for the current scene element, falling back to a
 * random group, and shows a random tip from it. Talker pictures load asynchronously per texture ID
 * and are cached in _talkerPool. While a picture loads, the window and buttons are hidden, and the
 * load callback reads _currentTip and the shift fields to place it. A context-menu debug mode
 * steps through every tip and applies offset edits live.
 */
using System.Collections;
using System.Collections.Generic;
using Zenlebex.Framework;
using UnityEngine;
using OBDATEC.Common;
using System;

namespace OBDATEC
{
    public class LoadingTipUI : MonoBehaviour
    {
        [SerializeField]
        private UITexture _talker;
        [SerializeField]
        private UITexture _defaultTexture;
        [SerializeField]
        private UIWidget _stage;
        [SerializeField]
        private UILabel _talkerName;
        [SerializeField]
        private UILabel _tipContent;
        [SerializeField]
        private UILabel _defaultNotifyMsg;
        [SerializeField]
        private UIButton _previousButton;
        [SerializeField]
        private UIButton _nextButton;
        [SerializeField]
        private float _shiftX;
        [SerializeField]
        private float _shiftY;
        private int _textureID;
        private int _currentTipIndex;
        private int _currentGroup;
        private LoadingTip _currentTip;

        /// <summary>
        /// Maps a texture ID to its instantiated talker. Entries are only added by LoadFromAsset,
        /// and each instance is reused for later tips with that ID.
        /// </summary>
        private Dictionary<int, UITexture> _talkerPool = new Dictionary<int, UITexture>();
        [SerializeField]
        private GameObject _tipWindow;
        
        private const string DirPath = "ResourcesAB/DramaActor/";

        public static string PreloadPath
        {
            get
            {
                // This is built the same way as the paths DisplayTalker loads, but for a fixed
                // texture ID.
                return DirPath + "Npc" + 50950001;  //Preload Invisible TextureID
            }
        }
        
        public void OnClickNext()
        {
            // If the current group is not in the tip table, the buttons do nothing.
            if (!BaseData<int, LoadingPageTipData>.Data.ContainsKey(_currentGroup))
            {
                return;
            }

            _currentTipIndex++;
            // Wraps forward: with 3 tips, index 2 goes to 3 and then back to 0.
            if (_currentTipIndex >= BaseData<int, LoadingPageTipData>.Data[_currentGroup].Tips.Count)
            {
                _currentTipIndex = 0;
            }
            var tip = BaseData<int, LoadingPageTipData>.Data[_currentGroup].Tips[_currentTipIndex];
            DisplayByData(tip);
        }

        public void OnClickPrevious()
        {
            if (!BaseData<int, LoadingPageTipData>.Data.ContainsKey(_currentGroup))
            {
                return;
            }

            // Wraps backward: with 3 tips, index 0 goes to -1 and then to 2.
            _currentTipIndex--;
            if (_currentTipIndex < 0)
            {
                _currentTipIndex = BaseData<int, LoadingPageTipData>.Data[_currentGroup].Tips.Count - 1;
            }
            var tip = BaseData<int, LoadingPageTipData>.Data[_currentGroup].Tips[_currentTipIndex];
            DisplayByData(tip);
        }
    	
    	private void DisplayDefault()
    	{
        	// The Unity object test is false for null or destroyed objects, so HideTalker is only
        	// called on a live talker.
        	if (_talker)// Hide Other
            {
                HideTalker();
            }

            // Storing the default texture as _talker means the next DisplayByData hides it through
            // HideTalker.
            _talker = _defaultTexture;
            _talkerName.text = Localization.Get("50099998");
            _tipContent.text = Localization.Get("TIP00000001");
            _defaultNotifyMsg.text = Localization.Get("TIP00000012");
            _defaultTexture.gameObject.SetActive(true);
            _defaultNotifyMsg.gameObject.SetActive(true);
    	}

        private void HideDefault()
        {
            _defaultTexture.gameObject.SetActive(false);
            _defaultNotifyMsg.gameObject.SetActive(false);
        }
        
        private void DisplayByData(LoadingTip tip)
        {
            if (tip == null)
            {
                return;
            }

            if (_talker) // Hide Other
            {
                HideTalker();
            }

            _currentTip = tip;
            _talkerName.text = Localization.Get(_currentTip.Title);
            _tipContent.text = Localization.Get(_currentTip.TipContent);
            // The offsets are copied into fields because LoadFromAsset reads them when the picture
            // arrives, and UpdateOffset compares against them.
            _shiftX = _currentTip.ShiftX;
            _shiftY = _currentTip.ShiftY;
            DisplayTalker();
        }

        private void DisplayTalker()
        {
            // A cached talker is only reactivated. Its offset was already applied once at load,
            // because ShiftTextureOffset adds to the position.
            if (_talkerPool.ContainsKey(_currentTip.TextureID))
            {
                _talker = _talkerPool[_currentTip.TextureID];
                _talker.gameObject.SetActive(true);
                TurnOnWidgets(true);
                if (_currentTip.TextureMirroring)
                {
                    _talker.transform.localScale = new Vector3(-1, 1, 1);
                }
            }
            else
            {
                // The window and buttons stay hidden until LoadFromAsset turns them back on; if
                // the load yields null, they stay hidden.
                TurnOnWidgets(false);
                StartCoroutine(UIPrefabManager.Instance.GetAssetObjectAsync(this.gameObject, LoadFromAsset, DirPath + "Npc" + _currentTip.TextureID));
            }
        }

        private void TurnOnWidgets(bool visible)
        {
            _tipWindow.SetActive(visible);
            _stage.gameObject.SetActive(visible);
            _nextButton.gameObject.SetActive(visible);
            _previousButton.gameObject.SetActive(visible);
        }
        
        /// <summary>
        /// Adds to the current local position rather than setting it, so callers must pass only the
        /// change they want.
        /// </summary>
        private void ShiftTextureOffset(UITexture newTexture, float shiftX, float shiftY)
        {
            var pos = newTexture.transform.localPosition;
            pos.x += shiftX;
            pos.y += shiftY;
            newTexture.transform.localPosition = pos;
        }
        
        /// <summary>
        /// Requires a non-null _talker; each caller checks this first.
        /// </summary>
        private void HideTalker()
        {
            _talker.gameObject.SetActive(false);
            _talker = null;
        }

        private void LoadFromAsset(UnityEngine.Object downloadedObj, List<object> paraObj)
        {
            if (downloadedObj != null )
            {
                GameObject prefab = downloadedObj as GameObject;
                // The new talker is parented under the stage and placed using the current shift
                // fields, then cached by the current tip's texture ID.
                _talker = NGUITools.AddChild(_stage.gameObject, prefab.gameObject).GetComponent<UITexture>();
                ShiftTextureOffset(_talker, _shiftX, _shiftY);
                _talkerPool.Add(_currentTip.TextureID, _talker);

                // Disables the first UITweener on the new instance so it does not play.
                _talker.GetComponent<UITweener>().enabled = false;

                TurnOnWidgets(true);
                  
                if (_currentTip.TextureMirroring)
                {
                    _talker.transform.localScale = new Vector3(-1, 1, 1);
                }
          
             }
        }

        private int GetRandomGroup()
        {
            var keys = BaseData<int, LoadingPageTipData>.Data.Keys;
            // Random.Range with integers excludes the maximum, so the index runs from 0 to
            // Count-1. With 4 keys, an index of 2 returns the third key in enumeration order. With
            // no keys the loop never runs and 0 is returned.
            var index = UnityEngine.Random.Range(0, keys.Count);
            var i = 0;
            foreach (var key in keys)
            {
                if (i == index)
                {
                    return key;
                }
                i++;
            }
            return 0;
        }

        
        #region Debug Mode

        private List<LoadingTip> _debugList;

            /// <summary>
            /// Debug entry from the component's context menu. It puts every group's tips into one
            /// list, destroys and clears the cached talkers, shows the first tip, starts offset
            /// polling and rewires the buttons to step through that list.
            /// </summary>
            [ContextMenu("ShowAllTips")]
            private void ShowAllTips()
            {
                if (_debugList == null)
                {
                    _debugList = new List<LoadingTip>();
                }
                else
                {
                    _debugList.Clear();
                }

                foreach (var pair in BaseData<int, LoadingPageTipData>.Data)
                {
                    _debugList.AddRange(pair.Value.Tips);
                }

                foreach (var pair in _talkerPool)
                {
                    if (pair.Value != null)
                    {
                        Destroy(pair.Value);
                    }
                }
                _talkerPool.Clear();
                _currentTipIndex = 0;
                // Needs at least one tip in the table, because an empty list throws
                // ArgumentOutOfRangeException here.
                var tip = _debugList[_currentTipIndex];
                DisplayByData(tip);
                StartCoroutine(CheckOffset());

                InitDebugModeClickEvents();

            }

            private void InitDebugModeClickEvents()
            {
                // Removes the listeners added in OnEnable so that only the debug handlers respond.
                _nextButton.onClick.Clear();
                _previousButton.onClick.Clear();
                _nextButton.onClick.Add(new EventDelegate(
                    () =>
                    {
                        _currentTipIndex++;
                        if (_currentTipIndex >= _debugList.Count)
                        {
                            _currentTipIndex = 0;
                        }
                        DisplayByData(_debugList[_currentTipIndex]);
                    }));
                _previousButton.onClick.Add(new EventDelegate(
                    () =>
                    {
                        _currentTipIndex--;
                        if (_currentTipIndex < 0)
                        {
                            _currentTipIndex = _debugList.Count - 1;
                        }
                        DisplayByData(_debugList[_currentTipIndex]);
                    }));
            }

            private IEnumerator CheckOffset()
            {
                // Polls every 0.1 seconds while the component is enabled, so offsets edited in the
                // inspector are applied live.
                while (enabled)
                {
                    yield return new WaitForSeconds(0.1f);
                    UpdateOffset();
                }
                yield return null;                
            }

            private void UpdateOffset()
            {
                // Only the difference from the last applied value is shifted, and then it is
                // written back into the tip object from the table. For example, if ShiftX is 10
                // and _shiftX is edited to 15, the talker moves +5 and the tip's ShiftX becomes
                // 15.
                if (_currentTip.ShiftX != _shiftX)
                {
                    ShiftTextureOffset(_talker, _shiftX - _currentTip.ShiftX, 0);
                    _currentTip.ShiftX = _shiftX;
                }
                if (_currentTip.ShiftY != _shiftY)
                {
                    ShiftTextureOffset(_talker, 0, _shiftY - _currentTip.ShiftY);
                    _currentTip.ShiftY = _shiftY;
                }
            }

        #endregion
		
        /// <summary>
        /// The listeners are added on every enable, and OnDisable clears them so they do not pile
        /// up across enable cycles.
        /// </summary>
        void OnEnable()
        {
            // For Retail Normal Mode
            _nextButton.onClick.Add(new EventDelegate(OnClickNext));
            _previousButton.onClick.Add(new EventDelegate(OnClickPrevious));

            if (Singleton<SceneManager>.Instance.CurrentSceneType == SceneType.Login)
            {
                DisplayDefault();
            }
            else
            {
                HideDefault();
                // The group must be chosen first, because GetCurrentTip indexes the tip table by
                // _currentGroup.
                GetTipGroupByMapID();
                DisplayByData(GetCurrentTip());
            }
        }

        private void GetTipGroupByMapID()
        {
            if (BaseData<int, SceneElement>.Data.ContainsKey(AvatarHelper.Instance.SceneElementID))
            {
                _currentGroup = BaseData<int, SceneElement>.Data[AvatarHelper.Instance.SceneElementID].TipGroup;
            }
            else
            {
                _currentGroup = GetRandomGroup();
            }
            // This is the fallback when the scene's configured group has no tips. GetRandomGroup
            // returns an existing key whenever the table is not empty.
            if (!BaseData<int, LoadingPageTipData>.Data.ContainsKey(_currentGroup))
            {   
                Debug.LogWarning("Tip Group Not Found: " + _currentGroup);
                _currentGroup = GetRandomGroup();
            }
        }

        private LoadingTip GetCurrentTip()
        {
            var tips = BaseData<int, LoadingPageTipData>.Data[_currentGroup].Tips;
            // Random.Range excludes the maximum, so the index is always valid. An empty group
            // gives index 0, and indexing it throws.
            _currentTipIndex = UnityEngine.Random.Range(0, tips.Count);
            return tips[_currentTipIndex];
        }

        private void OnDisable()
        {
            // Resets the selection and removes the button listeners so the next OnEnable starts
            // fresh.
            _currentTipIndex = 0;
            _currentGroup = 0;
            _nextButton.onClick.Clear();
            _previousButton.onClick.Clear();
        }

    }
}
