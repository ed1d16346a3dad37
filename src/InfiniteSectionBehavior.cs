/*
 * Each frame while the populator's scroll view has vertical momentum, an item checks whether its
 * label is inside the panel. On a change it toggles its collider, and when it becomes hidden it
 * has the populator run ItemIsInvisible for its ItemNumber as a coroutine.
 */
using UnityEngine;

public class InfiniteSectionBehavior : MonoBehaviour
{
	public UILabel Label;
	public UIPanel Panel;
	
	public InfiniteListPopulator ListPopulator;
	public int ItemNumber;
	public int ItemDataIndex;
	
	public bool IsVisible = true;
	
	private BoxCollider thisCollider;

	public bool verifyVisibility() {
		if(!Panel.IsVisible(Label)) {
			return false;
		}

		return true;
	}
	
	void Start () 
	{
		thisCollider = GetComponent<BoxCollider>();
		
		transform.localScale = new Vector3(1,1,1);
	}
	
	// Update is called once per frame
	void Update () 
	{
        if (Mathf.Abs(ListPopulator.DraggablePanel.currentMomentum.y) > 0f)
		    CheckVisibilty ();
	}
	
	void CheckVisibilty() 
	{
		bool tempIsVisible = Panel.IsVisible(Label);
		if(tempIsVisible != IsVisible) 
		{
			IsVisible = tempIsVisible;
			thisCollider.enabled = IsVisible;
			
			if(!IsVisible) 
			{
				ListPopulator.StartCoroutine(ListPopulator.ItemIsInvisible(ItemNumber));
			}
		}
	}	
}
