/*
 * Runs the assigned next-step callback once per click, then resets it.
 */
using UnityEngine;

public class GuideActionPrefabController : MonoBehaviour {
    public System.Action NextDelegate = () => { };

    public void OnNextBtnClick() {
        NextDelegate();
        NextDelegate = () => { };
    }
}
