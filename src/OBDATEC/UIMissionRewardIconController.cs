/*
 * Shows one mission reward. Refresh looks up the item's icon row by ItemID and sets the sprite. It
 * then passes the localized name and count to the displayer, tags the press button with index and
 * ID, and writes the box count. OnClick hands ItemID and ItemCount to OnClickAct. Set the public
 * fields before calling Refresh, since it reads them only at that moment.
 */
using UnityEngine;
using System;

using OBDATEC.Common;

namespace OBDATEC
{
    public class UIMissionRewardIconController : MonoBehaviour
    {
        public int ItemID;
        public int ItemIndex;
        public int ItemCount;
        public int BoxCount;
        public UISprite IconSprite;
        public UISprite BoxSprite;
        public AbilityDisplayerPlus IconDisplayer;
        public UIPressButton UIButton;
        public UILabel BoxQuantityLabel;

        public Action<int, int> OnClickAct;  // para1 = ItemID , para2 = ItemCount


        public void Refresh()
        {
            // The table is keyed by the ID as a string, so 42 is looked up as "42". When no row
            // exists, only an error is logged and every widget keeps its previous content.
            if(BaseData<string, Icontable>.Data.ContainsKey(ItemID.ToString()) == true)
            {
                Icontable iconData = BaseData<string, Icontable>.Data[ItemID.ToString()];

                IconSprite.spriteName = iconData.IconID;

                if(IconDisplayer != null)
                    IconDisplayer.Show (new string[] { Localization.Get("N" + ItemID.ToString ()), ItemCount.ToString() });

                if(UIButton != null)
                    UIButton.SetButtonIndexAndExecuteType (ItemIndex, ItemID, -1, PressExecuteType.UseDelegate);

                if(BoxQuantityLabel != null)
                    BoxQuantityLabel.text = BoxCount.ToString ();
            }
            else
            {
                Debug.LogError("[UIMissionRewardIconController.Refresh] Invalid ItemID in Icontable. ItemID: " + ItemID);
            }
        }
        
        public void OnClick()
        {
            // With no callback assigned, a click does nothing.
            if(OnClickAct != null)
                OnClickAct (ItemID, ItemCount);
        }
    }
}
