/*
 * Points every UIAnchor under this object at the Camera on the scene's UICamera object, and can be
 * run from the inspector context menu.
 */
using UnityEngine;

public class MainUISetCenter : MonoBehaviour
{
    [ContextMenu("Execute")]
    public void SetMainUIToCenter()
    {
        UIAnchor[] uIAnchors = gameObject.GetComponentsInChildren<UIAnchor>();
        for (int i = 0; i < uIAnchors.Length; i++)
            uIAnchors[i].uiCamera = FindObjectOfType<UICamera>().gameObject.GetComponent<Camera>();        
    }
}
