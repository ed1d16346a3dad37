/*
 * Top bar of the recasting window: Start shows only the recasting title out of the three shared
 * titles. Closing first resets the bottom controls to item selection and then closes through
 * Manager.
 */
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol;

public class UIObjRecastingTop : OBDATEC.UIObject
{
    public GameObject TitleRecasting;
    public GameObject TitleEnchanting;
    public GameObject TitleStreng;
    public UIObjRecastingBottom RecastingBottomSC;

    // ** method

    public void OnPressClose()
    {
        RecastingBottomSC.OnClear();
        Manager.Close();
    }

    // ** private calculation

    private void Start()
    {
        if(TitleRecasting != null)
        {
            TitleRecasting.SetActive(true);
        }

        if(TitleEnchanting != null)
        {
            TitleEnchanting.SetActive(false);
        }

        if(TitleStreng != null)
        {
            TitleStreng.SetActive(false);
        }
        OnStart();
    }
}
