using System;
using UnityEngine;

/// <summary>
/// The death menu (UIObjDie's and UIObjDieCheck's pages): the revival choice. Close closes its
/// pages (or hides a menu without pages) and runs the close callbacks added so far once.
/// </summary>
public class DeadMenu : MonoBehaviour
{
    public static DeadMenu Instance;

    /// <summary>
    /// Set when the player paid for a revival, so the menu's close knows to revive.
    /// </summary>
    public static bool IsUseRevivalClicked;

    public static Action CloseCallback;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Shows the menu on its first page (its UIGroupManager's StartGroup).
    /// </summary>
    public void Open()
    {
        gameObject.SetActive(true);
        OBDATEC.UIGroupManager pages = GetComponent<OBDATEC.UIGroupManager>();
        if (pages != null && !pages.IsOpened)
        {
            pages.Open();
        }
    }

    public static void Close()
    {
        if (Instance != null)
        {
            // A menu of pages closes its pages; a plain one hides.
            OBDATEC.UIGroupManager pages = Instance.GetComponent<OBDATEC.UIGroupManager>();
            if (pages == null)
            {
                Instance.gameObject.SetActive(false);
            }
            else if (pages.IsOpened)
            {
                pages.Close();
            }
        }
        Action callback = CloseCallback;
        CloseCallback = null;
        if (callback != null)
        {
            callback();
        }
    }
}
