/*
 * Marks a scene spot for the prompt: it gets a trigger sphere of radius Radin, and when the main
 * player enters it, it leaves PromptGO's list and destroys itself.
 */
namespace OBDATEC
{
	using UnityEngine;
	using System.Collections.Generic;
	using OBDATEC.ClientPlugin;
	using Zenlebex.Framework;

	// PromptGO的目標指定物件
	// PromptGO會被附加在主角上，然後顯示於此物件的位置
	public class PromptTarget : MonoBehaviour
	{
		private SphereCollider _collider;

		public int TargetOrderID = int.MaxValue;		// UI提示排序
		public float Radin = 1.0f;		// 提示半徑

		/// <summary>
		/// Adds the collider only once; later calls just update its radius from Radin.
		/// </summary>
		public void SetupPromptTarget()
		{
			if (_collider == null)
			{
				//產生區域偵測判斷
				_collider = (SphereCollider)gameObject.AddComponent(typeof(SphereCollider));
				_collider.isTrigger = true;
				UIlayerSettingHelper.SettingLayer(this.gameObject, "Ignore Raycast", true);
			}
			_collider.radius = Radin;
		}

		public void DestroySelf()
		{
			Destroy(this.gameObject);
		}

		void OnTriggerEnter(Collider other)
		{
			MainPlayerInfoComponent tempPlayerInfoComponent = other.GetComponent<MainPlayerInfoComponent>();
			if (tempPlayerInfoComponent != null)
			{
				// 觸發碰撞時自我刪除
				// 提示目標是單次觸發
				if (PromptGO.Instance.PromptTargetList.ContainsKey(this.TargetOrderID))
				{
					// Removed before the deferred Destroy, so getMinIDPromptTarget stops choosing
					// this ID at once.
					PromptGO.Instance.PromptTargetList.Remove(this.TargetOrderID);
				}
				Destroy(this.gameObject);
			}
		}
	}
}
