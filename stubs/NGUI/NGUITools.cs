// Stand-in for NGUI's helpers NGUITools, NGUIMath, NGUIText and RealTime, and the small components
// UILocalize and UIPlaySound.
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public static class NGUITools
{
    // Instantiates the prefab under the parent, with the parent's layer and a reset local transform.
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    public static BoxCollider AddWidgetCollider(GameObject go)
    {
        if (go == null)
        {
            return null;
        }
        BoxCollider box = go.GetComponent<BoxCollider>();
        if (box == null)
        {
            box = go.AddComponent<BoxCollider>();
        }
        UIWidget widget = go.GetComponent<UIWidget>();
        if (widget != null)
        {
            // Only the size is set, not the center or isTrigger, unlike NGUI, which centres the
            // box on the widget's bounds and makes it a trigger.
            box.size = new Vector3(widget.width, widget.height, 0f);
        }
        return box;
    }

    public static Camera FindCameraForLayer(int layer)
    {
        int mask = 1 << layer;
        foreach (Camera cam in UnityEngine.Object.FindObjectsOfType<Camera>())
        {
            if ((cam.cullingMask & mask) != 0)
            {
                return cam;
            }
        }
        return null;
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        return go != null ? FindInParents<T>(go.transform) : null;
    }

    public static T FindInParents<T>(Transform t) where T : Component
    {
        for (; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null)
            {
                return comp;
            }
        }
        return null;
    }

    public static bool GetActive(Behaviour mb)
    {
        return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
    }

    public static bool GetActive(GameObject go)
    {
        return go != null && go.activeInHierarchy;
    }

    public static void SetActive(GameObject go, bool state)
    {
        if (go != null)
        {
            go.SetActive(state);
        }
    }

    // Sounds are not played here.
    public static AudioSource PlaySound(AudioClip clip)
    {
        return null;
    }
}

public static class NGUIMath
{
    public static float SpringLerp(float from, float to, float strength, float deltaTime)
    {
        // Exact exponential step: strength 8 and deltaTime 0.1 move 0 toward 10 by 1 − e^−0.8,
        // about 5.5; NGUI steps per millisecond and caps deltaTime at one second.
        return from + (to - from) * (1f - (float)Math.Exp(-strength * deltaTime));
    }
}

public static class NGUIText
{
    private static readonly Regex Symbols = new Regex(@"\[(?:[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|-|/?[bisu]|/?sub|/?sup|/?c|/?url[^\]]*)\]");

    // Removes NGUI's colour and style codes ([ff0000], [-], [b] ...) from the text.
    public static string StripSymbols(string text)
    {
        return text == null ? null : Symbols.Replace(text, "");
    }
}

public static class RealTime
{
    public static float deltaTime
    {
        get { return Time.unscaledDeltaTime; }
    }
}

public class UILocalize : MonoBehaviour
{
    public string key;

    private void Start()
    {
        UILabel label = GetComponent<UILabel>();
        if (label != null && !string.IsNullOrEmpty(key))
        {
            label.text = Localization.Get(key);
        }
    }
}

public class UIPlaySound : MonoBehaviour
{
    public AudioClip audioClip;
}
