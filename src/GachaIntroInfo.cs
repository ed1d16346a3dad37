/*
 * Exposes two inspector-assigned widgets: a gold ring and an iron ring.
 */
using UnityEngine;

public class GachaIntroInfo : MonoBehaviour {


	public UIWidget GoldRingWidget;	
	public UIWidget IronRingWidget;		
}
