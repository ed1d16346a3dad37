/*
 * Shows loading progress and recent load failures on NGUI labels. Start fills any unset label from
 * the hierarchy, clears both labels and subscribes to PreloadHelper's log and failure events. It
 * also forwards ResourceManager failures into PreloadHelper's failure handlers. OnDestroy removes
 * these same subscriptions.
 */
using System.Collections.Generic;
using Zenlebex.Framework;
using UnityEngine;

namespace OBDATEC
{
	public class LoadingLog : MonoBehaviour {
		public UILabel LogLabel;
		public UILabel ErrorLabel;
		
		List<string> _errorLogList = new List<string>();
		int errorListMAX = 10;
		
		// Use this for initialization
		public void Start() {
			// LogLabel falls back to a label on this object. ErrorLabel falls back to a sibling
			// named "ErrorLog" under the parent. Either may stay null.
			if (LogLabel == null) {
				LogLabel = gameObject.GetComponent<UILabel>();	
			}
			
			if (ErrorLabel == null) {
				Transform temp = gameObject.GetComponent<Transform>();
				if (temp != null) {
					temp = temp.parent;	
					if (temp != null) {
						temp = temp.Find("ErrorLog");
						if (temp != null) {
							ErrorLabel = temp.gameObject.GetComponent<UILabel>();	
						}
					}
				}
			}
			
			if (LogLabel != null) {
				LogLabel.text = string.Empty;	
			}
			
			if (ErrorLabel != null) {
				ErrorLabel.text = string.Empty;	
			}
			
			Singleton<PreloadHelper>.Instance.LoadingLogDelegate += OnLogChange;
			Singleton<PreloadHelper>.Instance.LoadingFail += OnLoadingFail;
			Singleton<ResourceManager>.Instance.LoadingFail += Singleton<PreloadHelper>.Instance.LoadingFail;
		}
		
		public void OnDestroy() {
			Singleton<PreloadHelper>.Instance.LoadingLogDelegate -= OnLogChange;
			// First, so the list Start added, OnLoadingFail still in it, leaves the ResourceManager.
			Singleton<ResourceManager>.Instance.LoadingFail -= Singleton<PreloadHelper>.Instance.LoadingFail;
			Singleton<PreloadHelper>.Instance.LoadingFail -= OnLoadingFail;
		}
		
		/// <summary>
		/// Each message replaces the whole log text rather than adding to it.
		/// </summary>
		public void OnLogChange(string logText) {
			LogLabel.text = logText;
		}
		
		/// <summary>
		/// Keeps the newest errorListMAX (10) messages: the 11th drops the oldest. The label is
		/// rebuilt as the kept messages joined by newlines.
		/// </summary>
		public void OnLoadingFail(string logText) {
			_errorLogList.Add(logText);	
			if (_errorLogList.Count > errorListMAX) {
				_errorLogList.RemoveAt(0);
			}
			
			// Without an error label, messages are still queued but never shown.
			if (ErrorLabel != null) {
				ErrorLabel.text = string.Empty;
				for (int i = 0; i < _errorLogList.Count; ++i) {
					if (i == 0) {
						ErrorLabel.text = _errorLogList[i];	
					}
					else {
						ErrorLabel.text += "\n" + _errorLogList[i];	
					}
				}
			}
		}
	}
}
