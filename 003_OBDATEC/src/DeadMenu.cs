using System;
using UnityEngine;

/// <summary>
/// The death menu (UIObjDieCheck's pages): the revival choice. Close hides it and runs the close
/// callbacks added so far once.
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

    public void Open()
    {
        gameObject.SetActive(true);
    }

    public static void Close()
    {
        if (Instance != null)
        {
            Instance.gameObject.SetActive(false);
        }
        Action callback = CloseCallback;
        CloseCallback = null;
        if (callback != null)
        {
            callback();
        }
    }
}
