/*
 * Forwards a clicked item's ID to the main UI mediator's item-used handler.
 */
using UnityEngine;
using OBDATEC;

public class BtnItem : MonoBehaviour {
    
    public void OnClickItem(int itemID)
    {
        BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemUsed(itemID);
    }
}
