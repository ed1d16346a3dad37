// Stand-in for NGUI's UIToggledObjects: on a change of its object's UIToggle, shows the objects of
// its activate list while the toggle is on and hides them while it is off.
using System.Collections.Generic;
using UnityEngine;

public class UIToggledObjects : MonoBehaviour
{
    public List<GameObject> activate = new List<GameObject>();

    private void Awake()
    {
        EventDelegate.Add(GetComponent<UIToggle>().onChange, Toggle);
    }

    public void Toggle()
    {
        if (enabled)
        {
            foreach (GameObject go in activate)
            {
                NGUITools.SetActive(go, UIToggle.current.value);
            }
        }
    }
}
