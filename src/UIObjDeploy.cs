/*
 * Skill deployment panel with three pages and nine skill slots, numbered 0 to 8. Each slot shows a
 * name label, an icon sprite and a level label. FixData fills all nine slots from SkillMediator on
 * turn-on and on each page switch, and SlotChange updates one slot when the mediator reports a
 * change. OnClickSkillN passes a slot's skill to the mediator. OnClickbtnN stores the slot in
 * SelectSlot and moves to SkillSlotPage2. The slot-change subscription is added in OnTurnOn and
 * removed in OnTurnOff.
 */
using UnityEngine;
using OBDATEC.Common;

public class UIObjDeploy : OBDATEC.UIObject {
    /// <summary>
    /// Only one of the three pages is active at a time; the OnClickPage handlers switch between
    /// them.
    /// </summary>
    public GameObject Page1 , Page2 , Page3;
    /// <summary>
    /// Per-slot widget arrays, indexed by slot number 0 to 8. FixData rebinds SkillName from child
    /// labels; SpriteName and LVLable keep the references they were given.
    /// </summary>
    public UILabel[] SkillName = new UILabel[9] ;
    public UISprite[] SpriteName = new UISprite[9] ;
    public UILabel[] LVLable = new UILabel[9] ;
    /// <summary>
    /// Slot chosen for editing; -1 means none. OnTurnOn resets it and each OnClickbtn sets it.
    /// </summary>
    public int SelectSlot = -1 ;

    /// <summary>
    /// Shows page 1 only, then refreshes every slot so the newly shown widgets hold current data.
    /// </summary>
    public void OnClickPage1() {
        Page1.SetActive( true ) ;
        Page2.SetActive( false ) ;
        Page3.SetActive( false ) ;
        FixData() ;
    }


    public void OnClickPage2() {
        Page1.SetActive( false ) ;
        Page2.SetActive( true ) ;
        Page3.SetActive( false ) ;
        FixData() ;
    }

    public void OnClickPage3() {        
        Page1.SetActive( false ) ;
        Page2.SetActive( false ) ;
        Page3.SetActive( true ) ;
        FixData() ;
    }


    /// <summary>
    /// Looks up the skill held in slot 0 and reports a click on it to the mediator. OnClickSkill1
    /// to OnClickSkill8 do the same for their slots.
    /// </summary>
    public void OnClickSkill0() {
        int skill = OBDATEC.BasePlayerInfoMediator<OBDATEC.SkillMediator>.Instance.GetSkillBySlot( 0 ) ;
        OBDATEC.BasePlayerInfoMediator<OBDATEC.SkillMediator>.Instance.OnSkillCellClicked( skill ) ;
    }


    public void OnClickSkill1() {
        int skill = OBDATEC.BasePlayerInfoMediator<OBDATEC.SkillMediator>.Instance.GetSkillBySlot( 1 ) ;
        OBDATEC.BasePlayerInfoMediator<OBDATEC.SkillMediator>.Instance.OnSkillCellClicked( skill ) ;
    }

    public void OnClickSkill2() {
        int skill = OBDATEC.BasePlayerInfoMediator<OBDATEC.SkillMediator>.Instance.GetSkillBySlot( 2 ) ;
        OBDATEC.BasePlayerInfoMediator<OBDATEC.SkillMediator>.Instance.OnSkillCellClicked( skill ) ;
    }


    public void OnClickSkill3() {
        int skill = OBDATEC.BasePlayerInfoMediator<OBDATEC.SkillMediator>.Instance.GetSkillBySlot( 3 ) ;
        OBDATEC.BasePlayerInfoMediator<OBDATEC.SkillMediator>.Instance.OnSkillCellClicked( skill ) ;
    }


    public void OnClickSkill4() {
        int skill = OBDATEC.BasePlayerInfoMediator<OBDATEC.SkillMediator>.Instance.GetSkillBySlot( 4 ) ;
        OBDATEC.BasePlayerInfoMediator<OBDATEC.SkillMediator>.Instance.OnSkillCellClicked( skill ) ;
    }


    public void OnClickSkill5() {
        int skill = OBDATEC.BasePlayerInfoMediator<OBDATEC.SkillMediator>.Instance.GetSkillBySlot( 5 ) ;
        OBDATEC.BasePlayerInfoMediator<OBDATEC.SkillMediator>.Instance.OnSkillCellClicked( skill ) ;
    }


    public void OnClickSkill6() {
        int skill = OBDATEC.BasePlayerInfoMediator<OBDATEC.SkillMediator>.Instance.GetSkillBySlot( 6 ) ;
        OBDATEC.BasePlayerInfoMediator<OBDATEC.SkillMediator>.Instance.OnSkillCellClicked( skill ) ;
    }


    public void OnClickSkill7() {
        int skill = OBDATEC.BasePlayerInfoMediator<OBDATEC.SkillMediator>.Instance.GetSkillBySlot( 7 ) ;
        OBDATEC.BasePlayerInfoMediator<OBDATEC.SkillMediator>.Instance.OnSkillCellClicked( skill ) ;
    }


    public void OnClickSkill8() {
        int skill = OBDATEC.BasePlayerInfoMediator<OBDATEC.SkillMediator>.Instance.GetSkillBySlot( 8 ) ;
        OBDATEC.BasePlayerInfoMediator<OBDATEC.SkillMediator>.Instance.OnSkillCellClicked( skill ) ;

    }


    /// <summary>
    /// Stores slot 0 as the one to edit, then opens SkillSlotPage2. OnClickbtn1 to OnClickbtn8 do
    /// the same for their slots.
    /// </summary>
    public void OnClickbtn0() {
        SelectSlot = 0 ;
        Manager.Change( "SkillSlotPage2" ) ;
    }

    public void OnClickbtn1() {
        SelectSlot = 1 ;
        Manager.Change( "SkillSlotPage2" ) ;
    }


    public void OnClickbtn2() {
        SelectSlot = 2 ;
        Manager.Change( "SkillSlotPage2" ) ;
    }


    public void OnClickbtn3() {
        SelectSlot = 3 ;
        Manager.Change( "SkillSlotPage2" ) ;
    }


    public void OnClickbtn4() {
        SelectSlot = 4 ;
        Manager.Change( "SkillSlotPage2" ) ;
    }
    public void OnClickbtn5() {
        SelectSlot = 5 ;
        Manager.Change( "SkillSlotPage2" ) ;
    }


    public void OnClickbtn6() {
        SelectSlot = 6 ;
        Manager.Change( "SkillSlotPage2" ) ;
    }


    public void OnClickbtn7() {
        SelectSlot = 7 ;
        Manager.Change( "SkillSlotPage2" ) ;
    }


    public void OnClickbtn8() {
        SelectSlot = 8 ;
        Manager.Change( "SkillSlotPage2" ) ;
    }

    /// <summary>
    /// Clears any previous slot choice, subscribes before filling, then fills all nine slots.
    /// </summary>
    protected override void OnTurnOn() {
        SelectSlot = -1 ;
        OBDATEC.BasePlayerInfoMediator<OBDATEC.SkillMediator>.Instance.OnSkillSlotChangedCallback += SlotChange ;
        FixData() ;
        base.OnTurnOn() ;
    }

    /// <summary>
    /// slot indexes the 0-8 arrays. A skill ID missing from SkillMainData blanks the slot and shows
    /// the "skill_bottom" sprite.
    /// </summary>
    protected void SlotChange( int slot , int skillID ) {
        if ( BaseData<int , SkillMainData>.Data.ContainsKey( skillID ) ) {
            // The icon key is the skill's GroupID as text. If Icontable has no row for it, that
            // text becomes the sprite name: GroupID 12 with no row gives sprite "12".
            string iconStr = BaseData<int , SkillMainData>.Data[ skillID ].GroupID.ToString() ;
            // Name text comes from key "N" + ID, so skill 1001 reads key "N1001".
            SkillName[ slot ].text = Localization.Get( "N" + skillID ) ;
            if ( BaseData<string , Icontable>.Data.ContainsKey( iconStr ) ) {
                SpriteName[ slot ].spriteName = BaseData<string , Icontable>.Data[ iconStr ].IconID ;
            } else {
                SpriteName[ slot ].spriteName = iconStr ;
            }

            // Level text is key "281" followed either by key "695" for derived skills or by the
            // numeric Level.
            if ( OBDATEC.SkillShowInfo.IsDerivation( skillID ) ) {
                LVLable[ slot ].text = Localization.Get( "281" ) + Localization.Get( "695" ) ;
            } else {
                LVLable[ slot ].text = Localization.Get( "281" ) + BaseData<int , SkillMainData>.Data[ skillID ].Level ;
            }
        } else {
            SkillName[ slot ].text = " " ;
            SpriteName[ slot ].spriteName = "skill_bottom" ;
            LVLable[ slot ].text = " " ;
        }
    }

    /// <summary>
    /// Removes the handler that OnTurnOn added, so a closed panel no longer receives slot updates.
    /// </summary>
    protected override void OnTurnOff() {
        OBDATEC.BasePlayerInfoMediator<OBDATEC.SkillMediator>.Instance.OnSkillSlotChangedCallback -= SlotChange ;
        base.OnTurnOff() ;
    }

    /// <summary>
    /// Two passes. The first binds SkillName[0..8] to child labels named name1 to name9, including
    /// inactive ones. The second fills every slot the same way SlotChange does.
    /// </summary>
    private void FixData() {

        UILabel[] tempLabel = GetComponentsInChildren<UILabel>( true ) ;
        for ( int i = 0 ; i < tempLabel.Length ; i++ ) {
            if ( tempLabel[ i ].name == "name1" ) {
                SkillName[ 0 ] = tempLabel[ i ] ;
            }
            if ( tempLabel[ i ].name == "name2" ) {
                SkillName[ 1 ] = tempLabel[ i ] ;
            }
            if ( tempLabel[ i ].name == "name3" ) {
                SkillName[ 2 ] = tempLabel[ i ] ;
            }
            if ( tempLabel[ i ].name == "name4" ) {
                SkillName[ 3 ] = tempLabel[ i ] ;
            }
            if ( tempLabel[ i ].name == "name5" ) {
                SkillName[ 4 ] = tempLabel[ i ] ;
            }
            if ( tempLabel[ i ].name == "name6" ) {
                SkillName[ 5 ] = tempLabel[ i ] ;
            }
            if ( tempLabel[ i ].name == "name7" ) {
                SkillName[ 6 ] = tempLabel[ i ] ;
            }
            if ( tempLabel[ i ].name == "name8" ) {
                SkillName[ 7 ] = tempLabel[ i ] ;
            }
            if ( tempLabel[ i ].name == "name9" ) {
                SkillName[ 8 ] = tempLabel[ i ] ;
            }
        }

        // Each of the nine slots is read from the mediator and shown in the same format as
        // SlotChange.
        for ( int i = 0 ; i < 9 ; i++ ) {
            int skillID = OBDATEC.BasePlayerInfoMediator<OBDATEC.SkillMediator>.Instance.GetSkillBySlot( i ) ;

            if ( BaseData<int , SkillMainData>.Data.ContainsKey( skillID ) ) {
                string iconStr = BaseData<int , SkillMainData>.Data[ skillID ].GroupID.ToString() ;
                SkillName[ i ].text = Localization.Get( "N" + skillID ) ;

                if ( BaseData<string , Icontable>.Data.ContainsKey( iconStr ) ) {
                    SpriteName[ i ].spriteName = BaseData<string , Icontable>.Data[ iconStr ].IconID ;
                } else {
                    SpriteName[ i ].spriteName = iconStr ;
                }

                if ( OBDATEC.SkillShowInfo.IsDerivation( skillID ) ) {
                    LVLable[ i ].text = Localization.Get( "281" ) + Localization.Get( "695" ) ;
                } else {
                    LVLable[ i ].text = Localization.Get( "281" ) + BaseData<int , SkillMainData>.Data[ skillID ].Level ;
                }
            } else {

                // In the empty-slot branch, each widget is checked for null before it is written.
                if ( SkillName[ i ] != null ) {
                    SkillName[ i ].text = " " ;
                }
 

                if ( SpriteName[ i ] != null ) {
                    SpriteName[ i ].spriteName = "skill_bottom" ;
                }
                if ( LVLable[ i ] != null ) {
                    LVLable[ i ].text = " " ;
                }
            }
        }            
    }

}
