/*
 * Holds three-slot arrays of attribute UI widgets and a static map from equipment attribute names
 * to fixed string IDs. Init reads the main UI mediator's selected item and, if it is an Equip,
 * caches it along with two experience values: the mediator's original experience and the equip's
 * current enhance experience. If the selection is not an Equip, the cached equip is cleared and
 * the two experience values are left untouched.
 */
using System.Collections.Generic;
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;
public class ItemDataAttrInfo:MonoBehaviour
{
    /// <summary>
    /// Each array is created with three slots; an assignment made in the Inspector replaces these
    /// defaults, so the real length depends on the prefab.
    /// </summary>
    public UISprite[] AttrType = new UISprite[3];
    public UILabel[] OrigValue = new UILabel[3];
    public UILabel[] NewValue = new UILabel[3];
    public UILabel[] DisValue = new UILabel[3];
    public GameObject[] Obj = new GameObject[3];
    public UILabel[] AttrName = new UILabel[3];

    /// <summary>
    /// Keys are the enum members' ToString names (for example "Stamina"), so lookups must pass the
    /// member name string rather than its numeric value; attributes not listed here have no entry.
    /// </summary>
    private static Dictionary<string, string> _attributeInfoMap = new Dictionary<string, string>
                                                                {
                                                                    {OBDATEC.Protocol.EquipAttrIndex.Stamina.ToString(), "145"},
                                                                    {OBDATEC.Protocol.EquipAttrIndex.Strength.ToString(), "146"},
                                                                    {OBDATEC.Protocol.EquipAttrIndex.Intellength.ToString(), "147"},
                                                                    {OBDATEC.Protocol.EquipAttrIndex.Agility.ToString(), "148"},
                                                                    {OBDATEC.Protocol.EquipAttrIndex.PhyCrit.ToString(), "149"},
                                                                    {OBDATEC.Protocol.EquipAttrIndex.MagCrit.ToString(), "150"},
                                                                    {OBDATEC.Protocol.EquipAttrIndex.Block.ToString(), "151"},
                                                                    {OBDATEC.Protocol.EquipAttrIndex.CritReduction.ToString(), "152"},
                                                                    {OBDATEC.Protocol.EquipAttrIndex.PhyDef.ToString(), "153"},
                                                                    {OBDATEC.Protocol.EquipAttrIndex.MagDef.ToString(), "154"},
                                                                    {OBDATEC.Protocol.EquipAttrIndex.Potency.ToString(), "155"},
                                                                    {OBDATEC.Protocol.EquipAttrIndex.SpellAccuracy.ToString(), "156"},
                                                                };
    private OBDATEC.Protocol.Equip _equip;
    /// <summary>
    /// exp1 is taken from the mediator's OrigExp and exp2 from the equip's EnhanceExp, both only
    /// when Init finds an Equip.
    /// </summary>
    private float exp1, exp2;
    public void Init()
    {
        // The as-cast yields null both for a null selection and for a non-Equip item, so either
        // case takes the else branch.
        if ((BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem as OBDATEC.Protocol.Equip) !=null)
        {
            _equip = BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem as OBDATEC.Protocol.Equip;
            exp1 = BasePlayerInfoMediator<MainUIMediator>.Instance.OrigExp;
            exp2 = _equip.EnhanceExp;
        }else
        {
            _equip = null;
        }
    }
}
