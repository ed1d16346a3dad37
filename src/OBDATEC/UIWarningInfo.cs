/*
 * A single-button warning dialog, created from a prefab under "UI Root" the first time Instance is
 * read. Each Show method turns off all blocking panels, sets the message and button text, stores
 * the click callback and records whether BusinessMenu should follow the dialog, then activates it.
 * Show localizes both ids and can fill the message's placeholders from msgArgs;
 * ShowWithoutLocalization uses the text as given. OnClicked runs the stored callback once and
 * hides the dialog; disabling or despawning the object hides it too.
 */
using UnityEngine;
using System;
using OBDATEC;
using Zenlebex.Framework;

namespace OBDATEC
{
/// <summary>
/// 通用提示视窗  单一按钮.
/// </summary>
public class UIWarningInfo : MonoBehaviour
{
	
	public UILabel DialogueLabel;
	public UILabel BtnLabel;

	/// <summary>
	/// When true, Display also opens or closes BusinessMenu. Each Show method sets it just before
	/// Display(true), and it keeps that value until the next Show, so the later hide from OnClicked
	/// or OnDisable follows the same choice.
	/// </summary>
	bool ischangeBusinessMenu = true; 
	
	public static UIWarningInfo Instance
	{
		get
		{
			if(_instance == null) 
			{
				// Runs on the first read and again whenever the cached component compares equal to
				// null, such as after Unity has destroyed it.
				GameObject go = Singleton<UIPrefabManager>.Instance.InstancePrefab("ResourcesAB/CommonUINew/UIWarningInfo", "UI Root");
				_instance = go.GetComponent<UIWarningInfo>();
			}
			return _instance;
		}
	}

	static UIWarningInfo _instance = null;

	/// <summary>
	/// Starts as a no-op so OnClicked can invoke it without a null check.
	/// </summary>
	System.Action _onBtnClickedEvent = () => {};

    /// <summary>
    /// 通用提示视窗  单一按钮.
    /// </summary>
    /// <param name="dialogueTextID">主要内容</param>
    /// <param name="btnTextID">按钮上的字</param>
	public void ShowWithoutChangeBusinessMenu(string dialogueTextID, string btnTextID, System.Action onBtnClickedCallback, System.Collections.Generic.List<object> msgArgs = null)
	{
		Singleton<BlockingPanel>.Instance.TurnALLOff();

        string msg = Localization.Get(dialogueTextID);	
        if (msgArgs != null)
        {
            // The localized text acts as the format string, so "{0} left" with msgArgs [3] becomes
            // "3 left".
            msg = string.Format(msg, msgArgs.ToArray());
        }
        string btnMsg = Localization.Get(btnTextID);		
		Init(msg , btnMsg , onBtnClickedCallback);
		ischangeBusinessMenu = false;
        Display(true);
	}

    /// <summary>
    /// 通用提示视窗  单一按钮.
    /// </summary>
    /// <param name="dialogueTextID">主要内容</param>
    /// <param name="btnTextID">按钮上的字</param>
	public void Show(string dialogueTextID, string btnTextID, System.Action onBtnClickedCallback, System.Collections.Generic.List<object> msgArgs = null)
    {
        Singleton<BlockingPanel>.Instance.TurnALLOff();

        string msg = Localization.Get(dialogueTextID);
        if (msgArgs != null)
        {
            msg = string.Format(msg, msgArgs.ToArray());
        }
        string btnMsg = Localization.Get(btnTextID);
        Init(msg, btnMsg, onBtnClickedCallback);
        ischangeBusinessMenu = true;
        Display(true);
    }

	public void ShowWithoutLocalization(string dialogueText, string btnText, System.Action onBtnClickedCallback)
    {
        Singleton<BlockingPanel>.Instance.TurnALLOff();

        InitWithoutLocalization(dialogueText, btnText, onBtnClickedCallback);
        ischangeBusinessMenu = true; 
        Display(true);
    }
	
	public void OnClicked()
	{
		_onBtnClickedEvent();
		// Init keeps the stored callback when given null, so this reset stops an earlier callback
		// from firing again on a later dialog.
		_onBtnClickedEvent = () => {};
		Display(false);
	}

	void Init(string dialogueText, string btnText, System.Action onBtnClickedCallback)
	{
        if (onBtnClickedCallback != null)
        {
            _onBtnClickedEvent = onBtnClickedCallback;
        }
        // Fills the labels from named children when Show runs before Start has found them.
        if (DialogueLabel == null || BtnLabel == null)
        {
            Start();
        }
        DialogueLabel.text = dialogueText;
        BtnLabel.text = btnText;
	}

    void InitWithoutLocalization(string dialogueText, string btnText, System.Action onBtnClickedCallback)
    {
        if (onBtnClickedCallback != null)
        {
            _onBtnClickedEvent = onBtnClickedCallback;
        }
        if (DialogueLabel == null || BtnLabel == null)
        {
            Start();
        }
        DialogueLabel.text = dialogueText;
        BtnLabel.text = btnText;
    }
	
	void Display(bool show)
	{
		if(ischangeBusinessMenu)
		{
			if(show)
			{
				BusinessMenu.SetOpen();
			}
			else
			{
				BusinessMenu.Close();
			}
		}	
		gameObject.SetActive(show);
	}
	
	void Start()
	{
		// for poolmanager will not call start, poolmanager will call OnSpawned API for it.
		if(DialogueLabel == null)DialogueLabel = transform.FindChild("Info").GetComponent<UILabel>();
        if (BtnLabel == null) BtnLabel = transform.FindChild("DecisionButton").FindChild("Label").GetComponent<UILabel>();
	}
    
    void OnSpawned() 
	{
        Start();
	}
	void OnDespawned() 
	{
		OnDisable();
	}
	void OnDisable()
	{
		// Any route to disabling the object goes through Display(false), so BusinessMenu is closed
		// whenever the flag is set.
		Display(false); 
	}
}
}
