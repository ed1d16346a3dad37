/*
 * Waits for the UIicon_04 atlas to load. It then collects every EMotion.Data entry whose type is
 * Emotion and hands the list to the populator's table view. With no populator assigned, it logs an
 * error and stops.
 */
using UnityEngine;
using System.Collections;
using OBDATEC.Common;

public class EmoInfinite : MonoBehaviour {
	
	public InfiniteListPopulator ItemPopulator;
	
	private IEnumerator Start () {
		if (ItemPopulator == null){
			Debug.LogError("[EmoInfinite.Start] ItemPopulator is null");
			yield break;
		}
		
		yield return StartCoroutine(OBDATEC.UIAtlasLoader.LoadAtlas("UIicon_04", this));
		
		ArrayList emotions = new ArrayList();
		var iter = EMotion.Data.GetEnumerator();
		while(iter.MoveNext()){
			if (iter.Current.Value.type == (int)EMotion.EMotionType.Emotion){
				emotions.Add (iter.Current.Value);
			}
		}
		
		ItemPopulator.InitTableView(emotions);
		
	}
	
}
