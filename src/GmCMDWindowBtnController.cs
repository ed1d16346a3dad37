/*
 * A single GM command button in the command window. Its label holds the command name. A click
 * sends "cmd_set " plus that name as a GM message through the current main player, then toggles
 * the window through GmCMDBtnController.Instance.
 */
using UnityEngine;

public class GmCMDWindowBtnController : MonoBehaviour {
    public UILabel NameLabel;
	// Use this for initialization
	void Start () {
        if (checkPublicAvailability())
        {
            return;
        }
        
	}

    public void SetUpBtnName(string name)
    {
        NameLabel.text = name;
    }

    public void OnBtnClick()
    {
        if (OBDATEC.MainPlayerInfoComponent.Current == null)
        {
            Debug.LogError("[GmCMDWindowBtnController.OnBtnClick] MainPlayerInfoComponent.Current is null");
            return;
        }

        // For a label reading X the message sent is "cmd_set X"; the label text is the only source
        // of the command.
        OBDATEC.MainPlayerInfoComponent.Current.SendGMMessage("cmd_set " + NameLabel.text);

        // Relies on GmCMDBtnController.Instance being registered; since the window is open when
        // its button is clicked, this toggle closes it.
        GmCMDBtnController.Instance.OnBtnClick();
    }
    
    //检查基本对象的引用是否存在
    private bool checkPublicAvailability()
    {
        if (NameLabel == null)
        {
            Debug.LogError("[GmCMDWindowBtnController.checkPublicAvailability] NameLabel is null. gameObject.name: " + gameObject.name, gameObject);
            Object.Destroy(this);
            return true;
        }
        return false;
    }
}
