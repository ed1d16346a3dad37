/*
 * Starts and stops effects defined in the string-keyed EffectListAttributeData table, and relays a
 * per-frame tick. StartEffect hands the table entry, a parent object, a scale and a hasObj flag to
 * a new EffectController's Init, and StopEffect calls DeInit. Update passes Time.deltaTime to
 * whatever delegate EffectUpdateEvent holds.
 */
using UnityEngine;

using OBDATEC.Common;

public class EffectManager : Zenlebex.Framework.Singleton<EffectManager>
{
    public delegate void EffectUpdate(float delta);
    private EffectUpdate _effectUpdateEvent = null;

    private void Update()
    {
        if (null != EffectUpdateEvent)
        {
            EffectUpdateEvent(Time.deltaTime);
        }
    }

    /// <summary>
    /// Reads and writes the field on the singleton Instance, so subscribing with += combines
    /// delegates on that one object.
    /// </summary>
    public static EffectUpdate EffectUpdateEvent { get { return Instance._effectUpdateEvent; } set { Instance._effectUpdateEvent = value; } }

    public static EffectController StartEffect(Vector3 position, Quaternion rotation, string EffectContainer)
    {
        // Creates a fresh GameObject named after the key at the given pose to act as parent, with
        // scale 1 and hasObj set to true.
        return StartEffect(new GameObject(EffectContainer) { transform = { position = position, rotation = rotation } }, EffectContainer, 1, true);
    }

    public static EffectController StartEffect(GameObject Parent, string EffectContainer, float scale = 1f, bool hasObj = false)
    {
        // A null or unknown key returns null without creating a controller.
        if (EffectContainer == null || BaseData<string, EffectListAttributeData>.Data.ContainsKey(EffectContainer) == false)
        {
            return null;
        }

        EffectController result = new EffectController();

        if (BaseData<string, EffectListAttributeData>.Data.ContainsKey(EffectContainer) == true)
        {
            result.Init(Parent, BaseData<string, EffectListAttributeData>.Data[EffectContainer], scale, hasObj);
        }
        else
        {
            Debug.LogWarning("[EffectManager] Can't Find " + EffectContainer);
            return null;
        }

        return result;
    }

    public static bool StopEffect(EffectController controller)
    {
        if (controller != null)
        {
            controller.DeInit();
        }
        // Returns false whether or not a controller was passed.
        return false;
    }
}
