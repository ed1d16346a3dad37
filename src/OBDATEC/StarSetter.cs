/*
 * Shows an equipment item's star rating with two arrays of child objects. Filled stars are active
 * up to Quality and empty slots up to MaxQuality; the rest are hidden. SetTool, run from the
 * context menu, fills the arrays from the children by name. The Set methods look the item up in
 * the EquipData table, and an unknown ID changes nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using OBDATEC.Common;

namespace OBDATEC
{
public class StarSetter : MonoBehaviour
{
    [SerializeField]
    private GameObject[] _stars;
    [SerializeField]
    private GameObject[] _nonStars;

    private EquipData _equipData;

    [ContextMenu("LazySet")]
    public void SetTool()
    {
        List<GameObject> stars = new List<GameObject>();
        List<GameObject> nonstars = new List<GameObject>();
        for(int i = 0 ; i < transform.childCount ; ++i)
        {
            // Every name containing "NoStar_" also contains "Star_", so those are excluded
            // explicitly here. Both arrays keep the children's order.
            if (!transform.GetChild(i).name.Contains("NoStar_") && transform.GetChild(i).name.Contains("Star_"))
            {
                stars.Add(transform.GetChild(i).gameObject);
            }
            if(transform.GetChild(i).name.Contains("NoStar_"))
            {
                nonstars.Add(transform.GetChild(i).gameObject);
            }
        }
        _stars = stars.ToArray();
        _nonStars = nonstars.ToArray();
    }

    public void SetAll(int itemID)
    {
        if (BaseData<int, EquipData>.Data.ContainsKey(itemID))
        {
            // SetStar and SetNonStar each repeat this lookup.
            _equipData = BaseData<int, EquipData>.Data[itemID];
            SetStar(itemID);
            SetNonStar(itemID);
        }
    }

    public void SetNonStar(int itemID)
    {
        if (BaseData<int, EquipData>.Data.ContainsKey(itemID))
        {
            _equipData = BaseData<int, EquipData>.Data[itemID];
            // The arrays need at least MaxQuality and Quality entries. For example, MaxQuality 3
            // with 5 slots activates 0–2 and hides 3–4.
            for (int i = 0; i < _equipData.MaxQuality; ++i)
            {
                UIUtility.ObjectSetActive(_nonStars[i], true);
            }
            for (int i = _equipData.MaxQuality; i < _nonStars.Length; ++i)
            {
                UIUtility.ObjectSetActive(_nonStars[i], false);
            }
        }
    }

    public void SetStar(int itemID)
    {
        if (BaseData<int, EquipData>.Data.ContainsKey(itemID))
        {
            _equipData = BaseData<int, EquipData>.Data[itemID];
            for (int i = 0; i < _equipData.Quality; ++i)
            {
                UIUtility.ObjectSetActive(_stars[i], true);
            }
            for (int i = _equipData.Quality; i < _stars.Length; ++i)
            {
                UIUtility.ObjectSetActive(_stars[i], false);
            }
        }
    }
}
}
