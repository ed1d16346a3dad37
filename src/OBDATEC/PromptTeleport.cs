/*
 * Registers its GameObject as PromptGO.Instance.TeleportObj on Start, creating the placeholder
 * singleton if needed.
 */
namespace OBDATEC
{
	using UnityEngine;

	// 如果object本身是傳送點，則這個Script是負責傳送點的Prompt提示用 ([因為要顯示任務升降光柱：要防呆讓該object不能消失])

	public class PromptTeleport : MonoBehaviour
	{
		// 讓PromptGO維護該物件的Reference
		public PromptTeleport()
		{
		}

		private void Start()
		{
			PromptGO.Instance.TeleportObj = this.gameObject;
		}
	}
}
