/*
 * Binds the return and close buttons to the given callbacks, clearing earlier handlers first so
 * each button runs only the callback passed last.
 */
using UnityEngine;

public class UIAwakeTop : MonoBehaviour 
{   
	public UIButton ReturnButton;
	public UIButton CloseButton;

	public void SetButtonAction(EventDelegate.Callback returnButton, EventDelegate.Callback closeButton)
	{        
		ReturnButton.onClick.Clear();
		ReturnButton.onClick.Add(new EventDelegate(returnButton));
		CloseButton.onClick.Clear();
		CloseButton.onClick.Add(new EventDelegate(closeButton));
	}
}
