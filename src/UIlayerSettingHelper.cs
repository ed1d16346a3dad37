using UnityEngine;

/// <summary>
/// Puts an object, and when asked its whole hierarchy, on a layer.
/// </summary>
public static class UIlayerSettingHelper
{
    public static void SettingLayer(GameObject go, string layerName, bool recursive)
    {
        SettingLayer(go, LayerMask.NameToLayer(layerName), recursive);
    }

    public static void SettingLayer(GameObject go, int layer, bool recursive)
    {
        go.layer = layer;
        if (!recursive)
        {
            return;
        }
        foreach (Transform child in go.transform)
        {
            SettingLayer(child.gameObject, layer, true);
        }
    }
}
