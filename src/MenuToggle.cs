/*
 * Makes a scene object act as an entry point to BusinessMenu, passing itself so the menu can read
 * the fields set in the Inspector. The menu opens from the interact button, or from a mouse-up on
 * the object when a child UIInterActiveOrderController reports IsTrigger and the pointer is not
 * over NGUI UI. Both paths cancel any auto-move first. Start adds a Fabric event trigger for the
 * touch sound and a minimap marker.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuToggle : MonoBehaviour {	
	public string MenuName;	// "Quest", "Store"... 相應的MENU名稱
	public enum UIType	// 要顯示的畫面類型
	{
		NoneUI,
		AllTaskMenu,	// 任務畫面
		StoreUI,
		OpenDirectly,
        DeadUI
	};
	public UIType Type;
	public string NPCTextureID;
	public int NJGMapItemType;
	public string Background = string.Empty;
	public List<string> TagValue = new List<string>();			// 參數值,可能是prefabName,questGroupID等等,設定在Inspctor中因為在01-Quest場景需要多services info.
	public List<string> ButtonLocalizes = new List<string>();
	public List<string> PrefabName = new List<string>();
	public List<string> MessageName = new List<string>();
	
	public void OnInterActiveBtn()	// UIInterActiveOrderController 執行序
	{
		if (OBDATEC.MainPlayerAutoMove.Instance != null) 
		{
			OBDATEC.MainPlayerAutoMove.Instance.CancalAutoMove();
		}
		BusinessMenu.Instance.Open(this);
	}
	
	void OnMouseUpAsButton()	// collider跟texture都會被選中,因為都需要UC來管理
	{		
		// If no child UIInterActiveOrderController exists, or its IsTrigger is false, the click is
		// ignored.
		if(!CheckDistance()) return;
		
		// 當UI還存在時就不執行OnMouseUpAsButton,只能擴大interactive collider大小不能擴大menu toggle
		if (UICamera.hoveredObject == null) 
		{
			if (OBDATEC.MainPlayerAutoMove.Instance != null) 
			{
				OBDATEC.MainPlayerAutoMove.Instance.CancalAutoMove();
			}
			BusinessMenu.Instance.Open(this);
		}
	}
		
	bool CheckDistance()
	{
		UIInterActiveOrderController ucIOOrder = GetComponentInChildren<UIInterActiveOrderController>();
		if(!ucIOOrder) return false;
		return ucIOOrder.IsTrigger;
	}
	
	void Start () {
		AddEventTrigger();
		
		NJGMapItem item = gameObject.AddComponent<NJGMapItem>();
		// The marker type starts at 4. A name containing "CT" forces 7. Otherwise a nonzero
		// NJGMapItemType replaces it. For example, "Shop_CT01" gets 7 even when NJGMapItemType is
		// 3.
		item.type = 4;
		
		if (name.Contains("CT"))
		{
			item.type = 7;	
		}
		else
		{
			if (NJGMapItemType != 0)
			{
				item.type = NJGMapItemType;
			}
		}
	}
	
	void AddEventTrigger()
	{
		// Posts the "S_UI_Touch" event with 100 probability, no delay and no queueing.
		Fabric.EventTrigger et = gameObject.AddComponent<Fabric.EventTrigger>();
		
		et._eventName = "S_UI_Touch";
		et._eventTriggerType = Fabric.EventTriggerType.GenericEvent;
		et._eventAction = Fabric.EventAction.PostEvent;
		et._delay = 0.0f;
		et._probability = 100;
		et._ignoreGameObject = false;
		et._addToQueue = false;
	}
}
