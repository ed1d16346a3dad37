/*
 * Keeps one of five equipment-slot buttons highlighted. Each press sets the current slot's sprite
 * to its disabled name, stores the new slot in Curr, then sets that slot's sprite to its enabled
 * name. All sprite names are looked up by the numeric value of Curr.
 */
using UnityEngine;
using OBDATEC;
using OBDATEC.Protocol;

public class UIObjStrengSelectType : OBDATEC.UIObject
{
    public OBDATEC.EquipPosType Curr;

    /// <summary>
    /// Sprite, enableName and disableName are parallel arrays indexed by (int)Curr, so every slot
    /// value used must fall within 0 to 4.
    /// </summary>
    public UISprite[] Sprite = new UISprite[5];
    private string[] enableName = new string[5];
    private string[] disableName = new string[5];

    public void OnPressButton1()
    {
        Sprite[(int)Curr].spriteName = disableName[(int)Curr];
        // The first button uses slot value 0 directly.
        Curr = 0;
        Sprite[(int)Curr].spriteName = enableName[(int)Curr];
    }

    public void OnPressButton2()
    {
        Sprite[(int)Curr].spriteName = disableName[(int)Curr];
        Curr = OBDATEC.EquipPosType.AccNeck;
        Sprite[(int)Curr].spriteName = enableName[(int)Curr];
    }

    public void OnPressButton3()
    {
        Sprite[(int)Curr].spriteName = disableName[(int)Curr];
        Curr = OBDATEC.EquipPosType.AccWrist;
        Sprite[(int)Curr].spriteName = enableName[(int)Curr];
    }

    public void OnPressButton4()
    {
        Sprite[(int)Curr].spriteName = disableName[(int)Curr];
        Curr = OBDATEC.EquipPosType.AccAnkle;
        Sprite[(int)Curr].spriteName = enableName[(int)Curr];
    }

    public void OnPressButton5()
    {
        Sprite[(int)Curr].spriteName = disableName[(int)Curr];
        Curr = OBDATEC.EquipPosType.AccFinger;
        Sprite[(int)Curr].spriteName = enableName[(int)Curr];
    }

	// Use this for initialization
	void Start () {
        // Both name tables are filled before OnPressButton1 runs below, since every press reads
        // them.
        enableName[0] = "packUI_necklace_01";
        enableName[1] = "packUI_bracelet_01";
        enableName[2] = "packUI_ring_01";
        enableName[3] = "packUI_footring_01";
        enableName[4] = "packUI_belt_01";

        disableName[0] = "packUI_necklace_gr01";
        disableName[1] = "packUI_bracelet_gr01";
        disableName[2] = "packUI_ring_gr01";
        disableName[3] = "packUI_footring_gr01";
        disableName[4] = "packUI_belt_gr01";
        this.OnStart();
        // Starts with the first slot highlighted.
        OnPressButton1();
	}
}
