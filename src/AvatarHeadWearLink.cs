/*
 * Attaches a hair or back equipment prefab, loaded asynchronously, to a bone of a character and
 * then positions it from table data. Create clears the attach point and starts the load. The load
 * callback instantiates the prefab and parents it under the bone that GetRootPoint finds. It can
 * swap shaders, then SetLinkTransformData applies an offset chosen by hair ID and gender. Each
 * exit in the load callback, and the early exit in Create, calls the wrapped callback, which calls
 * the caller's callback once and destroys this component.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using OBDATEC;
using OBDATEC.Common;

public class AvatarHeadWearLink : MonoBehaviour
{		
	#region Logic	
	/// <summary>
	/// Bone path for back equipment; GetRootPoint looks up each name among the direct children of
	/// the previous one.
	/// </summary>
	private static readonly List<string> BackRootList = new List<string>
			{
				"Root",
				"A_Accessories_2"
			};
	
	private static readonly List<string> HairRootList = new List<string>
			{
				"Root",
				"B_Hip",
				"B_Waist",
				"B_Chest",
				"B_Neck",
				"B_Head",
				"A_Accessories_1"
			};
	
	/// <summary>
	/// Equipment positions missing here make GetRootPoint return the role's own transform.
	/// </summary>
	private static readonly Dictionary<int, List<string>> EquipPosToRootList = new Dictionary<int, List<string>>
			{
				{(int)AvatarPosType.Hair, HairRootList},
				{(int)AvatarPosType.Back, BackRootList},
			};	
	
	public void Create(GameObject role, string shader, int itemPrefabID, int roleHair, int roleGender, Action callback = null)
	{
		// Nulling callback keeps a second call of the wrapper from calling it again, and
		// destroying this component ends its single use.
		Action callbackWrapper = () => {
			if (callback != null)
			{
				callback();
				callback = null;
			}
			Destroy(this);
		};
		
		// The item stays on the LoadingResource layer until it is positioned, then moves to Avatar
		// at the end.
		OBDATEC.UIPrefabManager.UnityObjectCallback callbackLoad = (asset, listParam) =>{
			
			if (asset == null)
			{
				CommonLogger.Error("[AvatarHeadWearLink.Create] asset is null");
				callbackWrapper();
				return;
			}
			
			var downloadItem = Instantiate(asset) as GameObject;
			UIlayerSettingHelper.SettingLayer(downloadItem, LayerMask.NameToLayer("LoadingResource"),true);	
			if (downloadItem == null) 
			{
				CommonLogger.Error("[AvatarHeadWearLink.Create] downloadItem is null");
				callbackWrapper();
				return;
			}
			
			if (!AvatarGroupData.PrefabIDToEquipPosDict.ContainsKey(itemPrefabID))
			{
				CommonLogger.Error("[AvatarHeadWearLink.Create] AvatarGroupData.PrefabIDToEquipPosDict not contain key [" + itemPrefabID + "]");
				callbackWrapper();
				return;			
			}
			RemoveHairAvatar(role,itemPrefabID);
			// Position, scale and rotation set here are overwritten by SetLinkTransformData when
			// its lookups succeed.
			var root = GetRootPoint(role, AvatarGroupData.PrefabIDToEquipPosDict[itemPrefabID]);
			var item = downloadItem.transform;
			item.parent = root;		
			item.localPosition = new Vector3(0,0,0);
			item.localScale = Vector3.one;
			item.localRotation = root.localRotation;
			
			item = null;
			var mesh = downloadItem.GetComponent<MeshRenderer>();
			// An empty shader name leaves the prefab's own shaders in place.
			if(mesh != null && !string.IsNullOrEmpty(shader))
			{
				var shaderFind = Shader.Find(shader);
				for(var i = 0; i < mesh.renderer.materials.Length; i++)
				{
					mesh.renderer.materials[i].shader = shaderFind;
				}
			}
			
			SetLinkTransformData(downloadItem, itemPrefabID, roleHair, roleGender, callbackWrapper);
			UIlayerSettingHelper.SettingLayer(downloadItem, LayerMask.NameToLayer("Avatar"),true);			
		};
		
		// Old accessories are cleared before loading starts and again after it finishes, so
		// anything attached in between is also removed. A prefab ID with no equipment position
		// ends here without loading.
		if (!AvatarGroupData.PrefabIDToEquipPosDict.ContainsKey(itemPrefabID))
		{
			CommonLogger.Error("[AvatarHeadWearLink.Create] AvatarGroupData.PrefabIDToEquipPosDict not contain key [" + itemPrefabID + "]");
			callbackWrapper();
			return;
		}
		RemoveHairAvatar(role, itemPrefabID);
		// For example, prefab ID 3012 loads "ResourcesAB/MiscEquipment/3012".
		StartCoroutine(Singleton<OBDATEC.UIPrefabManager>.Instance.GetAssetObjectAsync(gameObject, callbackLoad, "ResourcesAB/MiscEquipment/" + itemPrefabID, true));
	}
	
	
	
	
	/// <summary>
	/// Children are unparented before Destroy, which only takes effect later in the frame, so
	/// childCount drops at once; walking backwards keeps indices valid. The prefab ID must already
	/// be in PrefabIDToEquipPosDict, as this lookup has no guard.
	/// </summary>
	private void RemoveHairAvatar(GameObject role, int curPrefabID)
	{
		if (role == null){
			return;
		}
		
		Transform root = GetRootPoint(role, AvatarGroupData.PrefabIDToEquipPosDict[curPrefabID]);
		if (root.childCount > 0)
		{
			for(int i = root.childCount - 1; i >= 0; i--){
				Transform childTransform = root.GetChild(i);
				childTransform.parent = null;
				childTransform.gameObject.SetActive(false);
				GameObject.Destroy(childTransform.gameObject);
			}
		}
	}
	
	
	/// <summary>
	/// Expects the first child to have a child of its own.
	/// </summary>
	private void SetItemRootLayer(Transform root, int layer)
	{
		if (root.childCount > 0)
		{
			root.GetChild(0).gameObject.layer = layer;
			root.GetChild(0).GetChild(0).gameObject.layer = layer;
		}
	}
	
	
	/// <summary>
	/// If any name is missing, the walk stops and the role root is used rather than a partial path;
	/// a hair rig lacking B_Neck, for example, logs that name and attaches at the role root.
	/// </summary>
	private Transform GetRootPoint(GameObject role, int equipPos)
	{
		if(!EquipPosToRootList.ContainsKey(equipPos))
		{
			CommonLogger.Error("[AvatarHeadWearLink.GetHearWearPosRoot] _equipPosToRootList not contain key [" + equipPos + "]");
			return role.transform;
		}
		
		List<string> nameList = EquipPosToRootList[equipPos];
		var point = role.transform;
		for (int i = 0; i < nameList.Count; i++)
		{
			point = point.FindChild(nameList[i]);
			if (point == null) 
			{
				CommonLogger.Error("[AvatarManager.GetHearWearPosRoot] Invalid Root [" + nameList[i] + "]");
				break;
			}
		}
		
		if (point == null) 
		{
			return role.transform;
		}
		
		return point;		
	}
	
	
	/// <summary>
	/// Follows prefab ID to item ID to gender-specific avatar data to link group; a failed lookup
	/// calls callback and keeps Create's transform, and a missing link group does so without
	/// logging.
	/// </summary>
	private void SetLinkTransformData(GameObject target, int itemPrefab, int hairID, int roleGender, Action callback)
	{
		if (!AvatarGroupData.PrefabIDToItemIDDict.ContainsKey(itemPrefab))
		{
			CommonLogger.Error("[AvatarHeadWearLink.SetLinkTransformData] AvatarGroupData PrefabIDToItemIDDict not contain key [" + itemPrefab + "]");
			callback();
			return;
		}
		
		int itemID = AvatarGroupData.PrefabIDToItemIDDict[itemPrefab];
		if (!AvatarGroupData.Data.ContainsKey(itemID))
		{
			CommonLogger.Error("[AvatarHeadWearLink.SetLinkTransformData] AvatarGroupData not contain key [" + itemID + "]");
			callback();
			return;
		}
		
		var avatarData = AvatarGroupData.GetAvatarDataByGender(itemID, roleGender);
		if (!AvatarLinkGroupData.Data.ContainsKey(avatarData.ModelID))
		{
			callback();
			return;
		}
		
		var linkGroupData = AvatarLinkGroupData.Data[avatarData.ModelID];
		var linkDataList = linkGroupData.AvatarLinkDataList;
		// The first entry matching the hair ID wins; with no match, entry 0 is used.
		int dataIndex = 0;
		for (int i = 0; i < linkDataList.Count; i++)
		{
			if (linkDataList[i].HairID == hairID)
			{
				dataIndex = i;
				break;
			}
		}
		
		var targetTransform = target.transform;
		// Resetting first makes Rotate apply the table angles from identity instead of on top of
		// the bone rotation copied earlier.
		targetTransform.localRotation = Quaternion.identity;
		targetTransform.localPosition = new Vector3(linkDataList[dataIndex].PositionX, 
			linkDataList[dataIndex].PositionY, linkDataList[dataIndex].PositionZ);
		targetTransform.Rotate(new Vector3(linkDataList[dataIndex].RotationX, 
			linkDataList[dataIndex].RotationY,linkDataList[dataIndex].RotationZ));
		targetTransform.localScale = new Vector3(linkDataList[dataIndex].ScaleX, 
		 	linkDataList[dataIndex].ScaleY, linkDataList[dataIndex].ScaleZ);		
		targetTransform = null;
		
		callback();
	}
	#endregion
}
