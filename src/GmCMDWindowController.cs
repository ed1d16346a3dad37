/*
 * Builds the GM command window's button list. SetUpGmdList destroys the previously created
 * buttons, clones the Btn template once per command under Grid, labels each clone through its
 * GmCMDWindowBtnController and asks the grid to lay them out. Start only checks that the template
 * and grid are assigned.
 */
using System.Collections.Generic;
using UnityEngine;

public class GmCMDWindowController : MonoBehaviour {

    public GameObject Btn;
    public UIGrid Grid;
    /// <summary>
    /// Every clone made by SetUpGmdList, so ClearUp can remove them before the next rebuild.
    /// </summary>
    List<GameObject> btnobj = new List<GameObject>();
	// Use this for initialization
	void Start () {
        if (checkPublicAvailability())
        {
            return;
        }
       
	}

    public void SetUpGmdList(List <string> gmdlist)
    {
        // Calling this again replaces the old buttons rather than appending to them.
        ClearUp();
        for (int i = 0; i < gmdlist.Count;i++ )
        {
            GameObject obj =(GameObject) GameObject.Instantiate(Btn);
            // Tracked before the controller check, so clones without a controller are still
            // removed by ClearUp.
            btnobj.Add(obj);
            obj.transform.parent = Grid.transform;
            // Setting transform.parent keeps the world transform, so local scale and position are
            // reset afterwards to fit the grid.
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            // The clone is activated explicitly, so the template itself can stay inactive in the
            // scene.
            obj.gameObject.SetActive(true);
            GmCMDWindowBtnController btnController = obj.GetComponent<GmCMDWindowBtnController>();
            if (btnController == null)
            {
                Debug.LogError("[GmCMDWindowController.SetUpGmdList] btnController is null", obj);
                continue;
            }
            btnController.SetUpBtnName(gmdlist[i]);
        }

        // Lays the new children out once, after all have been added.
        Grid.Reposition();
    }

    public void ClearUp()
    {
        for (int i = 0; i < btnobj.Count; i++)
        {
            // Destroy takes effect at the end of the frame, but the list is emptied at once, so
            // every object is destroyed only once.
            GameObject.Destroy(btnobj[i]);
        }
        btnobj.Clear();
    }
    
    //检查基本对象的引用是否存在
    private bool checkPublicAvailability()
    {
        if (Btn == null)
        {
            Debug.LogError("[GmCMDWindowController.checkPublicAvailability] Btn is null. gameObject.name: " + gameObject.name, gameObject);
            Object.Destroy(this);
            return true;
        }

        if (Grid == null)
        {
            Debug.LogError("[GmCMDWindowController.checkPublicAvailability] Grid is null. gameObject.name: " + gameObject.name, gameObject);
            Object.Destroy(this);
            return true;
        }
        return false;
    }
}
