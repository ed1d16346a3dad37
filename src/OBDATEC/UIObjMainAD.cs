/*
 * Loads an advertisement banner prefab onto the main UI and removes it again, tied to the page's
 * open and close animations. When an animation finishes, CreateBanner runs with the page's on
 * state, and the asynchronous load's callback stores the loaded banner in _adobject. That stored
 * reference is what a later CreateBanner call destroys, either before loading a replacement or
 * when the page turns off.
 */
using UnityEngine;
using System.Collections.Generic;
using OBDATEC.Common;
using OBDATEC;
using TouchScript;
using OBDATEC.ClientPlugin;
using Zenlebex.Framework.ProtocolContract;
using Zenlebex.Framework.Logging;

namespace OBDATEC
{
public class UIObjMainAD : UIObject
{
    private GameObject _adobject;

    public void LeftBtnPressed()
    {

    }

    public void RightBtnPressed()
    {

    }


    public override void OnAnimationFinished()
    {
        // The banner follows _turnOn after the animation: on destroys any old banner and loads a
        // new one, off destroys it.
        CreateBanner(_turnOn);
        base.OnAnimationFinished();

    }

    public override void OnStart()
    {
        base.OnStart();
    }


    public void OnLeftClicked()
    {

    }

    public void OnRightClicked()
    {

    }

    void OnEnable()
    {

    }

    void OnDisable()
    {

    }

    void CreateBanner(bool isOn)
    {
        if (isOn)
        {
            //banner
            if (_adobject != null)
            {
                UIPrefabManager.Instance.DestroyPrefabObj(_adobject, false);
            }
            List<System.Object> Paras = new List<System.Object>();
            // The new prefab is parented under this object, and GetBannerCallback receives the
            // empty Paras list as paraObj without reading it.
            StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(this.gameObject, GetBannerCallback, Paras, "ResourcesAB/CommonUINew/mainUIAD", this.name, true));
        }
        else if (!isOn && _adobject != null)
        {
            UIPrefabManager.Instance.DestroyPrefabObj(_adobject, false);
        }
    }

    void GetBannerCallback(GameObject downloadedGameObject, List<object> paraObj)
    {
        // On a failed load, _adobject keeps whatever it referenced before.
        if (downloadedGameObject == null)
        {
            Debug.LogError("[UIObjMainAD.GetBannerCallback] downloadedGameObject is null. GameOblect : " + gameObject.name);
            return;
        }
        // This is the object the next CreateBanner call destroys.
        _adobject = downloadedGameObject;
    }

}
}
