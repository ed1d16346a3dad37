/*
 * A singleton OK/Cancel dialog whose prefab is loaded on first use. Before the load finishes,
 * Instance returns a dummy component. Show on the dummy stores the title, info and callbacks in
 * statics and starts the async load. _showCallback then makes the loaded object's component
 * _instance, replays Show on it and destroys the dummy. On the real instance, Show fills the
 * labels through Init and shows the Container. Each button runs its callback, swaps in an empty
 * action and hides the dialog.
 */
using System;
using UnityEngine;
using OBDATEC;

namespace OBDATEC
{
/// <summary>
/// 是否得到選項的視窗
/// </summary>
public class UIConfirmWindow : MonoBehaviour
{
    public GameObject Container;

    /// <summary>
    /// The empty actions mean a click before any Show calls a no-op instead of a null delegate.
    /// </summary>
    public Action[] OnBtnClickedEvent = new Action[2] { () => { }, () => { } };

    /// <summary>
    /// Sized by InfoIndex.Count and filled in Start by looking up children named after the enum
    /// values.
    /// </summary>
    public UILabel[] Label = new UILabel[(int)InfoIndex.Count];

    public enum ButtonIndex : int
    {
        OK = 0,
        Cancel = 1,
    }
    /// <summary>
    /// Info and Title double as child object names under Container; Count only sizes the label
    /// array.
    /// </summary>
    public enum InfoIndex : int
    {
        Info = 0,
        Title = 1,
        Count = 2,
    }

    /// <summary>
    /// Start can run from Unity, OnSpawned and Init, and this flag limits the child lookup to the
    /// first of those calls.
    /// </summary>
    private bool _startFlag = true;

    private static UIConfirmWindow _instance = null;

    //如果取值時Prefab未完成Instance時,就先給他一個Default Instance,等Prefab Loaded再吃_dummyInstance的數值
    //!!!***務必請在Prefab上取值的GameObject Set Active(false)依去抓Component方式上色,確保Start Method有被呼叫到
    private static UIConfirmWindow _dummyInstance;
    /// <summary>
    /// These are static so the loaded instance, in _showCallback, can read what Show stored on the
    /// dummy.
    /// </summary>
    private static string _dummytitle, _dummyinfo;
    private static Action _dummyok, _dummycancel;
    /// <summary>
    /// Until _instance is set, every access gets the one dummy object, made on first need.
    /// </summary>
    public static UIConfirmWindow Instance
    {
        get
        {
            if (_instance != null)
            {
                return _instance;
            }

            if (_dummyInstance == null)
            {
                var go = new GameObject("UIConfirmWindow_dummyInstance");
                _dummyInstance = go.AddComponent<UIConfirmWindow>();
            }
            return _dummyInstance;
        }
    }

    public void Show(string title, string info, Action ok, Action cancel)
    {
        // Any Show made before the prefab exists is deferred; a later Show before the load
        // finishes overwrites the stored values and starts another load.
        if (_instance == null)
        {
            _dummytitle = title;
            _dummyinfo = info;
            _dummyok = ok;
            _dummycancel = cancel;
            StartCoroutine(Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(gameObject, _showCallback, "ResourcesAB/CommonUINew/UIConfirmWindow", "UI Root", true));
        }
        else
        {
            Init(title, info, ok, cancel);

            Display(true);
        }
    }

    public void OnOKClicked()
    {
        this.OnBtnClickedEvent[(int)ButtonIndex.OK]();
        // Resetting after the call makes each callback fire at most once per Show.
        this.OnBtnClickedEvent[(int)ButtonIndex.OK] = () => { };
        this.Display(false);
    }

    public void OnCancelClicked()
    {
        this.OnBtnClickedEvent[(int)ButtonIndex.Cancel]();
        this.OnBtnClickedEvent[(int)ButtonIndex.Cancel] = () => { };
        this.Display(false);
    }

    private void Start()
    {
        if (_startFlag)
        {
            _startFlag = false;
            var objContainer = this.transform.FindChild("Container");
            if (objContainer != null)
            {
                this.Container = objContainer.gameObject;
            }

            for (int index = 0; index < (int)InfoIndex.Count; ++index)
            {
                // Parsing the index string yields the enum value, for example 1 gives Title, and
                // its name is the child to look up.
                var labelName = (InfoIndex)Enum.Parse(typeof(InfoIndex), index.ToString());
                if (Container != null)
                {
                    // The resolved path is Container/<name>/Label, for example
                    // Container/Title/Label.
                    this.Label[index] = this.Container.transform.FindChild(labelName.ToString()).FindChild("Label").GetComponent<UILabel>();
                }
            }
        }
    }

    private void OnSpawned()
    {
        Start();
    }

    private void OnDespawned()
    {
        OnDisable();
    }

    private void OnDisable()
    {
        this.Display(false);
    }

    private void _showCallback(GameObject downloadedGameObject, System.Collections.Generic.List<object> paraObj)
    {
        if (downloadedGameObject != null)
        {
            // Once _instance is set, later Show calls skip the download and go straight to Init.
            _instance = downloadedGameObject.GetComponent<UIConfirmWindow>();
            _instance.Show(_dummytitle, _dummyinfo, _dummyok, _dummycancel);
            Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(_dummyInstance.gameObject, false);
        }
    }
    private void Init(string title, string info, Action okcallback, Action cancelCallback)
    {
        this.OnBtnClickedEvent[(int)ButtonIndex.OK] = okcallback;
        this.OnBtnClickedEvent[(int)ButtonIndex.Cancel] = cancelCallback;
        // Start is called here because Show can run right after the prefab loads, possibly before
        // Unity has called Start, and the labels must already be resolved.
        Start();
        this.Label[(int)InfoIndex.Title].text = Localization.Get(title);
        this.Label[(int)InfoIndex.Info].text = Localization.Get(info);
    }

    private void Display(bool show)
    {
        // Without a Container, neither the container nor BusinessMenu is touched.
        if (Container != null)
		{
			if(show)
				BusinessMenu.SetOpen();
			else
				BusinessMenu.Close();
            Container.SetActive(show);
		}
    }
}
}
