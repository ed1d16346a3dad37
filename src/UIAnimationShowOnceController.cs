/*
 * Deactivates its object UIAnimationTime seconds of wall-clock time after it is enabled. After
 * that, it deactivates the object again immediately whenever it is re-enabled, so the animation
 * shows only once for the component's lifetime.
 */
using UnityEngine;

public class UIAnimationShowOnceController : MonoBehaviour
{

	private bool isshow = false;

	public float UIAnimationTime = 5f;

	private System.DateTime uianimationEndTime = System.DateTime.Now;

	// Use this for initialization
	void Start ()
	{
		isshow = false;
	}
	
	void OnEnable()
	{
		if (this.isshow) {
			gameObject.SetActive(false);
			return;
		}
		uianimationEndTime = System.DateTime.Now.AddSeconds(UIAnimationTime);
	}
	
	// Update is called once per frame
	void Update ()
        {
            if(!isshow&& uianimationEndTime<System.DateTime.Now)
            {
                isshow = true;
                gameObject.SetActive(false);
            }
	}
}
