/*
 * Opens the web view. The first time, it loads the WebViewController prefab under "UI Root"
 * asynchronously; after that it reuses the loaded controller. Both paths register a UIStateRecord,
 * keyed by the controller's name, whose action is TurnOffWebView, and then show the view. The
 * close callback is added to CloseAction only on the load path.
 */
using OBDATEC;

using Zenlebex.Framework;
using UnityEngine;
using System.Collections;
using System;

public class WebViewToggle : MonoBehaviour
{
    public WebViewController WebViewController;
    private Action _closeCallback;

    public void TurnOnWebView()
    {
        base.StartCoroutine(_initWebViewPrefab());
    }

    public void TurnOnWebViewWithCallback(Action callback)
    {
        // The callback is attached only in _gameObjectCallback, so it has no effect if the
        // controller is already loaded.
        _closeCallback = callback;
        
        base.StartCoroutine(_initWebViewPrefab());
    }

    private IEnumerator _initWebViewPrefab()
    {      
        if (this.WebViewController != null)
        {
			UIStateRecord record = new UIStateRecord(WebViewController.name, this.WebViewController.TurnOffWebView);
			
			UIStateRecorder.Instance.Add(record);
			
            this.WebViewController.ToggleWebView(true);
        }
        else
        {           
            // Waits for the prefab to be created; the result arrives in _gameObjectCallback.
            yield return base.StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(
                this.gameObject, new ResourceManager.GameObjectCallback(this._gameObjectCallback),
                "ResourcesAB/CommonUINew/WebViewController", "UI Root", true));
        }
    }

    private void _gameObjectCallback(GameObject downloadedGameObject, System.Collections.Generic.List<object> paraObj)
    {
        if (downloadedGameObject != null)
        {
            this.WebViewController = downloadedGameObject.GetComponent<WebViewController>();
            // Adding a null _closeCallback leaves CloseAction as it was.
            this.WebViewController.CloseAction += this._closeCallback;
            
            if (this.WebViewController != null)
            {
				UIStateRecord record = new UIStateRecord(WebViewController.name, this.WebViewController.TurnOffWebView);
				
				UIStateRecorder.Instance.Add(record);
                this.WebViewController.ToggleWebView(true);
            }
        }
        else
        { 
            Debug.LogError("[WebViewToggle._gameObjectCallback] Loading Fail!");
        }
    }
}
