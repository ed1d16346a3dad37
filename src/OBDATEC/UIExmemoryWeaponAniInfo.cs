/*
 * Loads a weapon prefab by ID asynchronously and shows it in the UI. Init stores the settings and
 * starts CallAssetBundle, which asks UIPrefabManager to build the prefab. AssetBundleCallback then
 * receives the instance, moves it to the NGUI layer, parents it, attaches a UIAwakeRotatePoint and
 * can give its first material a shadow look. Update spins the weapon while _isRotateWeapon is set,
 * and DestroyWeapon removes it.
 */
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace OBDATEC
{
	public class UIExmemoryWeaponAniInfo : MonoBehaviour
	{
		private enum WeaponType
		{
			SwordShort,
			SwordLong,
			SwordBastard,
			WandLong,
			WandShort
		}
        
		private const string _commonShaderName = "WB_Model/Standard";
        
		private const string _specShaderName = "WB_Model/StandardSpec";
        
		private const string _layerName = "NGUI";
        
		private const string _prefabPath = "ResourcesAB/Weapon/";
        
		private const int _rotateAngle = 30;
        
		private int _weaponID;
        
		private int _weaponDataType;
        
		private bool _isRotateWeapon;
        
		private bool _isOpenShadow;
        
		private MeshRenderer _cacheMeshRenderer;
        
		private Transform _curWeaponRoot;
        
		private Transform _curWeaponTrans;
        
		private GameObject _weaponGameObject;
        
		/// <summary>
		/// Nothing is shown until the coroutine's callback runs, so the weapon fields are still
		/// null when this returns.
		/// </summary>
		public void Init(int weaponID, int weaponDataType = 0, bool isOpenShadow = false, Transform weaponRoot = null)
		{
			this._curWeaponRoot = weaponRoot;
			this._weaponID = weaponID;
			this._weaponDataType = weaponDataType;
			this._isOpenShadow = isOpenShadow;
			base.StartCoroutine(this.CallAssetBundle());
		}
        
		public void DestroyWeapon()
		{
			if (this._weaponGameObject == null)
			{
				return;
			}
			// Destroy only takes effect at the end of the frame, so the object is hidden first.
			// Clearing the flag stops Update from rotating a transform that is being removed.
			this._weaponGameObject.SetActive(false);
			this._isRotateWeapon = false;
			UnityEngine.Object.Destroy(this._weaponGameObject);
		}
        
		private void Update()
		{
			if (this._isRotateWeapon)
			{
				// Applies Euler angles of 30 degrees per second about Y and Z. At 0.02 s per frame
				// that is 0.6 degrees on each axis.
				this._curWeaponTrans.Rotate(new Vector3(0f, 1f, 1f) * _rotateAngle * Time.deltaTime);
			}
		}
        
		private IEnumerator CallAssetBundle()
		{
			// The path is the folder plus the ID, e.g. weapon 1203 loads
			// "ResourcesAB/Weapon/1203".
			yield return base.StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(base.gameObject, new ResourceManager.GameObjectCallback(this.AssetBundleCallback), "ResourcesAB/Weapon/" + this._weaponID, true));	
			yield break;
		}
        
		private void AssetBundleCallback(GameObject downloadedGameObject, List<object> paraObj)
		{
			if (downloadedGameObject == null)
			{
				CommonLogger.Error("[UIExmemoryWeaponAniInfo.AssetBundleCallback] DownloadedGameObject is null");
				return;
			}
			this._weaponGameObject = downloadedGameObject;
			UIlayerSettingHelper.SettingLayer(this._weaponGameObject, "NGUI", true);
			this._curWeaponTrans = this._weaponGameObject.transform;
			// Type 0 goes under the root passed to Init, which is the scene root if that was null.
			// Any other type goes under this component's object, and the same test picks Animation
			// or Awake below.
			this._curWeaponTrans.SetParent((this._weaponDataType != 0) ? base.gameObject.transform : this._curWeaponRoot);
			this._curWeaponTrans.gameObject.AddComponent<UIAwakeRotatePoint>().TurnOn((this._weaponDataType != 0) ? AssetType.Awake : AssetType.Animation);
			if (this._isOpenShadow)
			{
				this._cacheMeshRenderer = downloadedGameObject.GetComponentInChildren<MeshRenderer>();
				if (this._cacheMeshRenderer == null)
				{
					// Returning here leaves the weapon shown with its own unchanged material.
					CommonLogger.Error("[UIExmemoryWeaponAniInfo.AssetBundleCallback] CacheMeshRenderer is null");
					return;
				}
				this._cacheMeshRenderer.materials[0].shader = Shader.Find("WB_Model/Standard");
				this._cacheMeshRenderer.materials[0].mainTexture = (Resources.Load("WeaponShadow") as Texture);
				this._cacheMeshRenderer.materials[0].SetColor("_EffectColor", new Color(0.055f, 0f, 0.133f));
			}
		}
	}
}
