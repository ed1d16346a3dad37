/*
 * Top-right menu that opens the create or evolution item page. It stores the chosen flow, loads
 * the shared item-page prefab asynchronously and switches the UI group at once. When the prefab
 * arrives, it attaches a UIManufactureItemList configured for that flow.
 */
using System;
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;

public class UIObjManufactureTopRight : UIObject
{
    public UIManufactureInfoController MakeController;

    /// <summary>
    /// Saved before the async load so ManufacturePageCallback can read which flow was chosen.
    /// </summary>
    private int _curFlow;

    public void ClickCreate()
    {
        NextPage(0, "CreateSelectItem");
    }

    public void ClickEvolution()
    {
        NextPage(1, "EvolutionSelectItem");
    }

    public void OnClickClose()
    {
        Manager.Close();
    }

    protected override void OnTurnOn()
    {
        base.OnTurnOn();
    }

    protected override void OnTurnOff()
    {
        base.OnTurnOff();
    }

    private void NextPage(int flow, string curPageName)
    {
        _curFlow = flow;
        StartCoroutine(Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(base.gameObject, ManufacturePageCallback, "ResourcesAB/CommonUINew/BaseItemPage", true));
        // The group switch does not wait for the prefab; the list is attached whenever the
        // callback runs.
        Manager.Change(curPageName);
    }

    private void ManufacturePageCallback(GameObject downloadedGameObject, System.Collections.Generic.List<object> paraObj)
    {
        UIManufactureItemList uIManufactureItemList = downloadedGameObject.AddComponent<UIManufactureItemList>();
        uIManufactureItemList.ListType = ItemFilterType.Decoration;
        uIManufactureItemList.CurFilterClickType = FilterClickType.Single;
        // Any flow other than 0 becomes Evolution. Create gets the ManufactureCreatePage filter UI
        // and PageType.None, and Evolution gets ManufacturePage for both.
        uIManufactureItemList.CurBusinessType = ((_curFlow != 0) ? UIManufactureItemList.BusinessType.Evolution : UIManufactureItemList.BusinessType.Create);
        uIManufactureItemList.ListFilterUIType = ((uIManufactureItemList.CurBusinessType != UIManufactureItemList.BusinessType.Create) ? FilterUIType.ManufacturePage : FilterUIType.ManufactureCreatePage);
        uIManufactureItemList.CurPageType = ((uIManufactureItemList.CurBusinessType != UIManufactureItemList.BusinessType.Create) ? PageType.ManufacturePage : PageType.None);
        uIManufactureItemList.MakeController = MakeController;
        uIManufactureItemList.CurrentFlow = _curFlow;
        uIManufactureItemList.SortType = FilterSortType.Attribute;
        // The list gets this object's UI group manager, which it passes on to the controller when
        // an item is pressed.
        uIManufactureItemList.GroupController = Manager;
    }
}
