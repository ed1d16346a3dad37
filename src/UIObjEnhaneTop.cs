/*
 * Top bar of the enhance screens. Its buttons switch Manager to a named state; some also relabel
 * Name from a localization key and set StrengBottomSC's flow, and others load an upgrade or recast
 * UI Root prefab asynchronously. The load callbacks only log when a prefab fails to load.
 */
using UnityEngine;

public class UIObjEnhaneTop : OBDATEC.UIObject
{
    public UIObjStrengBottom StrengBottomSC;
    public UILabel Name;
    public void ClickStreng()
    {
        if (Name != null)
        {
            Name.text = Localization.Get("297");
        }
        // StrengBottomSC must be assigned here. The flow is set before Manager changes state.
        StrengBottomSC.SetFlow(0);
        
        Manager.Change("StrengSelectItem");
    }

    public void ClickStrengNew()
    {
        // Here the state changes before the prefab load starts; ClickRecastNew does it the other
        // way round.
        Manager.Change("UpagradeTopNew");
        StartCoroutine(Zenlebex.Framework.Singleton<OBDATEC.UIPrefabManager>.Instance.InstancePrefabAsync(
            gameObject, UpgradeUIRootCallback, "ResourcesAB/CommonUINew/UpgradeUIRoot", "UI Root", true));
    }

    public void ClickRecast()
    {
        if (Name != null)
        {
            Name.text = Localization.Get("265");
        }
        StrengBottomSC.SetFlow(1);
      
        Manager.Change("RecastSelectItem");
		
		
    }

    public void ClickRecastNew()
    {
        StartCoroutine(Zenlebex.Framework.Singleton<OBDATEC.UIPrefabManager>.Instance.InstancePrefabAsync(
        gameObject, RecastUIRootCallback, "ResourcesAB/CommonUINew/MaxUpUI", "UI Root", true));
        Manager.Change("MaxUpTopNew");
		
    }
    
    public void OnClickClose()
    {
		Manager.Close();
        // After Manager closes, UIVisiable is called with 0 and true, tagged with this method's
        // name.
        Zenlebex.Framework.Singleton<Zenlebex.Framework.UserInputManager>.Instance.UIEvent.UIVisiable(0, true, "UIObjEnhaneTop.OnClickClose");
	}
	
    protected override void OnTurnOn()
    {
        base.OnTurnOn();
    }
	
    protected override void OnTurnOff()
    {
        base.OnTurnOff();
    }
    
    private void UpgradeUIRootCallback(GameObject downloadedGameObject, System.Collections.Generic.List<object> paraObj)
    {
        // Only a failed load is handled; a successfully loaded prefab needs nothing more here.
        if (downloadedGameObject == null)
        {
            Debug.LogError("[UIObjEnhaneTop.UpgradeUIRootCallback] downloadedGameObject is null. GameObject : "+ gameObject.name);
        }
    }

    private void RecastUIRootCallback(GameObject downloadedGameObject, System.Collections.Generic.List<object> paraObj)
    {
        if (downloadedGameObject == null)
        {
            Debug.LogError("[UIObjEnhaneTop.RecastUIRootCallback] downloadedGameObject is null. GameObject : " + gameObject.name);
        }
    }

}
