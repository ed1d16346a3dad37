/*
 * Builds a small buff-information popup next to a UI anchor. The static Show method takes the
 * popup prefab named in BuffIntroTable.Instance, puts a copy under the anchor, strips its click
 * handling and lays it out using the item's own BuffIntroTable. It fills the title and description
 * labels from the item and returns the popup's BuffInfoMono component, which keeps that table.
 */
using UnityEngine;
using DivInt32 = System.Int32;
using DivUInt64 = System.UInt64;

namespace OBDATEC
{
	public class BuffInfoMono: MonoBehaviour
	{
		public BuffIntroTable IntroTable {get;set;}
		
		public static BuffInfoMono Show(IItemCombo baseobject,Vector3 posOffset,Transform TransToAnchor, BuffIntroData data)
		{
			// The popup prefab comes from the shared BuffIntroTable.Instance, but its sizes come
			// from the item's own table further down.
			GameObject foo = UIPrefabManager.Instance.GetInstance(BuffIntroTable.Instance.buffInfoWindow,TransToAnchor);
			UIButton btn = foo.GetComponent<UIButton>();
			// If the prefab carries a UIButton, the button, its BoxCollider and its
			// UIEventListener are all removed so the popup only shows text and takes no clicks.
			if(btn!=null)
			{
				UnityUtils.SafeDestroy(btn);
				UnityUtils.SafeDestroy(foo.GetComponent<BoxCollider>());
				UnityUtils.SafeDestroy(foo.GetComponent<UIEventListener>());
			}
			
			// Only the root object takes the anchor's layer; children keep the layer they had in
			// the prefab.
			foo.layer = TransToAnchor.gameObject.layer;
			BuffInfoMono Mono = foo.GetComponent<BuffInfoMono>();
			
			// Places the popup at the anchor's origin, pushed to local z -320.
			foo.transform.localPosition = new Vector3(0f, 0f, -320);
			
			UISprite sp = foo.transform.FindChild("Background").GetComponent<UISprite>();
			UILabel[] foolb = foo.GetComponentsInChildren<UILabel>();
			Mono.IntroTable = baseobject.IntroTable;
            BuffIntroTable intro = baseobject.IntroTable;
            
            sp.width = intro.background.v3scale[0];
            
			foreach(UILabel l in foolb)
			{
				if(l.gameObject.name.CompareTo("TxtTitle") == 0)
				{
					l.text = baseobject.Name;
				}
				else if(l.gameObject.name.CompareTo("ItemIntro") == 0)
				{
					// The description is narrower than the background by describe.v3scale[0]. For
					// example, a background width of 400 and a describe value of 40 give a label
					// width of 360.
					l.width = sp.width - intro.describe.v3scale[0] ;
					l.text = baseobject.Intro;
				}
			}
			
			return Mono;
		}
	}
}
