/*
 * Fills a row of up to three labels (name, value, bonus) and toggles a recommended-level marker.
 * OnInit builds Labels from child objects only when nothing was assigned. Only the two overloads
 * that take separate strings run OnInit, so the array overloads and ShowByIndex expect Labels to
 * be ready already.
 */
using UnityEngine;
using System;
using OBDATEC.Common;

namespace OBDATEC
{
    public class AbilityDisplayerPlus : MonoBehaviour
    {
        public GameObject RecommendLv;
        public UILabel[] Labels;

        /// <summary>
        /// Slot order of Labels; Count is the number of slots and also the array size OnInit
        /// allocates.
        /// </summary>
        public enum Index{
            Name = 0,
            Value,
            Plus,
            Count,
        }

        /// <summary>
        /// Does nothing for an id missing from the scene table. For a recommended level of 15, slot
        /// 0 gets the localized text plus ":15" and RecommendLv is shown. For 0 the text still
        /// reads ":0", but the marker is hidden.
        /// </summary>
        public void ChangeLv(int id)
        {
            if (BaseData<int, SceneMain>.Data.ContainsKey(id))
            {
                var tem = BaseData<int, SceneMain>.Data[id].RecommendedLV;
                Labels[0].text = Localization.Get("173") + ":" + tem.ToString();
                UIUtility.ObjectSetActive(RecommendLv,(tem>0),this);
                
            }
        }

        public void Show(string name){
            OnInit ();
            Show(new string[]{name});
        }

        public void Show (string name, string value, string plus)
        {
            OnInit ();
            Show(new string[]{name,value,plus},false);
        }

        public void Show(string[] labels){
            Show(labels,false);
        }

        /// <summary>
        /// Writes labels[i] into slot i wherever both arrays reach and the slot is set. Slot 2 is
        /// wrapped in parentheses unless noParentheses is true: {"Atk","10","5"} gives Atk, 10,
        /// (5). A null or empty bonus blanks the slot.
        /// </summary>
        public void Show (string[] labels,bool noParentheses){

            for (int i = 0; i < labels.Length; i++) {
                if (i < Labels.Length && Labels [i] != null) {

                    if (i == (int)Index.Plus && !noParentheses) {
                        Labels [i].text = !string.IsNullOrEmpty (labels [i]) ? "(" + labels [i] + ")" : string.Empty;
                    } else {
                        Labels [i].text = labels [i];
                    }
                }
            }
        }

        public void ShowByIndex(int index,string text){
            if (index < Labels.Length && Labels [index] != null) {
                Labels [index].text = text;
            }
        }



        /// <summary>
        /// Enum.Parse on "0", "1" and "2" yields Name, Value and Plus, so each child object must be
        /// named exactly like its enum member.
        /// </summary>
        void OnInit(){

            if (Labels == null || Labels.Length <= 0) {

                Labels = new UILabel[(int)Index.Count];

                for (int i = 0; i < (int)Index.Count; i++) {
                    Index index = (Index)Enum.Parse(typeof(Index),i.ToString());
                    Labels[i] = transform.FindChild(index.ToString()).GetComponent<UILabel>();
                }
            }

        }
    }
}
