using System.Collections.Generic;
using UnityEngine;
using OBDATEC;
using Zenlebex.WB;

/// <summary>
/// The NPC menu: clicking an NPC (its MenuToggle) opens the screen the NPC offers, and the NPC
/// greets and takes leave through its voice.
/// </summary>
public partial class BusinessMenu
{
    private static BusinessMenu _instance;

    public static BusinessMenu Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new BusinessMenu();
            }
            return _instance;
        }
    }

    /// <summary>
    /// The screen opened over the game as a menu (a store, or a screen an NPC opens directly), and
    /// whether it came from the pool.
    /// </summary>
    public static GameObject MenuObject;
    public static bool IsInPool;

    /// <summary>
    /// The voice of the NPC whose menu was opened last (none when it has no voice).
    /// </summary>
    public VoiceController CallerNpc { get; private set; }

    /// <summary>
    /// An all-task NPC opens its task menu; a store or a direct screen loads the toggle's first
    /// prefab as the menu (a store NPC's first value names its store in the store table, which the
    /// store's pages then show); an NPC with no menu opens nothing.
    /// </summary>
    public void Open(MenuToggle toggle)
    {
        CallerNpc = toggle.GetComponent<VoiceController>();
        switch (toggle.Type)
        {
            case MenuToggle.UIType.NoneUI:
                break;
            case MenuToggle.UIType.AllTaskMenu:
                UIAllTaskMenuController.Instance.Open(toggle);
                break;
            case MenuToggle.UIType.StoreUI:
                BasePlayerInfoMediator<StoreMediator>.Instance.GetStoreData(int.Parse(toggle.TagValue[0]), ItemFilterType.All);
                goto default;
            default:
                if (toggle.PrefabName.Count > 0)
                {
                    UIPrefabManager.Instance.StartInstancePrefabAsync(OnMenuLoaded, new List<object> { toggle },
                        "ResourcesAB/CommonUINew/" + toggle.PrefabName[0], "UI Root");
                }
                break;
        }
    }

    /// <summary>
    /// A menu screen (UIMgrMenu) opens and closes the business menu with it; another screen gets
    /// the toggle's first message.
    /// </summary>
    private void OnMenuLoaded(GameObject downloadedGameObject, List<object> paraObj)
    {
        if (downloadedGameObject == null)
        {
            return;
        }
        MenuToggle toggle = (MenuToggle)paraObj[0];
        MenuObject = downloadedGameObject;
        IsInPool = false;
        UIMgrMenu menu = MenuObject.GetComponent<UIMgrMenu>();
        if (menu != null)
        {
            menu.Open();
            menu.OnMenuClosed += new UIMgrMenu.OnMenuClosedEvent(Close);
        }
        else if (toggle.MessageName.Count > 0)
        {
            MenuObject.SendMessage(toggle.MessageName[0]);
        }
        SetOpen();
    }

    /// <summary>
    /// Closes the business menu but leaves the battle UI as it is.
    /// </summary>
    public static void CloseNotTurnOnBattle()
    {
        IsOpen = false;
    }
}
