/*
 * Puts this object and all its descendants, inactive ones included, on the Avatar layer when it
 * starts.
 */
using UnityEngine;

public class UIAwakeEffectTarget : MonoBehaviour
{
    private void Start()
    {
        int layerCode = LayerMask.NameToLayer("Avatar");
        gameObject.layer = layerCode;

        Transform[] childs = GetComponentsInChildren<Transform>(true);
        for(int i=0;i<childs.Length;++i)
        {
            childs[i].gameObject.layer = layerCode;
        }
    }
}
