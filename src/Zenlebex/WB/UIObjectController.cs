/*
 * Shows or hides the optional NewTag object, and does nothing when it is unassigned.
 */
using UnityEngine;

namespace Zenlebex.WB
{
	public class UIObjectController : MonoBehaviour
	{
		public UnityEngine.GameObject NewTag;
		
		public void ShowNewTag(bool bshow)
		{
			if(NewTag)
			{
				NewTag.SetActive(bshow);
			}
		}
	}
}
