/*
 * Holds the GM command button, a static instance that lets window buttons toggle the command
 * window. Start checks that the window reference is set, registers the instance, hides the button
 * for non-GM players and fills the window with the GM command list. Each click toggles the
 * window's visibility.
 */
using UnityEngine;

public class GmCMDBtnController : MonoBehaviour {

    public GmCMDWindowController CMDWindowController;
    static GmCMDBtnController _instance;
    bool windowVisable;

    public static GmCMDBtnController Instance
    {
        get { return _instance; }
    }

	// Use this for initialization
	void Start () {
	    if (checkPublicAvailability())
	    {
	        return;
	}
		
		
	    // Set only after the reference check passes, so Instance stays null if this component
	    // destroyed itself.
	    _instance = this;
		
		if(!AvatarHelper.Instance.GmLevel)
		{
			gameObject.SetActive(false);
		}
		CMDWindowController.SetUpGmdList(AvatarHelper.Instance.GmCommandList);
	}
	
	void OnDestroy () 
	{
	    _instance = null;

	}

    public void OnBtnClick()
    {
        // windowVisable starts false, so the first click shows the window and the next one hides
        // it.
        windowVisable = !windowVisable;
        CMDWindowController.gameObject.SetActive(windowVisable);
    }

    //检查基本对象的引用是否存在
    private bool checkPublicAvailability()
    {
        if (CMDWindowController == null)
        {
            Debug.LogError("[GmCMDBtnController.checkPublicAvailability] CMDWindowController is null. gameObject.name: " + gameObject.name, gameObject);
            // Removes only this component. Returning true makes Start stop before registering the
            // instance.
            Object.Destroy(this);
            return true;
        }
        return false;
    }
}
