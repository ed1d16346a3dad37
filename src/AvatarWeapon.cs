/// <summary>
/// Loads a weapon prefab asynchronously, mounts it under the Root/A_Weapon node of a character
/// object, and can add a pooled effect and switch the character's animator to the weapon's layer.
/// CreateWeapon picks the item ID and starts the load. The load callback finds the mount point,
/// removes the first object already mounted there, clones the asset and hands it to AttachWeapon,
/// which places it and sets layers and animator state. Every outcome, failure or success, ends in
/// one wrapped callback that runs the caller's action at most once and then destroys this
/// component, so each instance serves a single request.
/// </summary>
public class AvatarWeapon : UnityEngine.MonoBehaviour
{
    #region Constant Variables

    private const string _effectPool = "Effect";
    private const string _effectPath = "ResourcesAB/Effect/";

    #endregion

    /// <summary>
    /// Creates the weapon.
    /// </summary>
    /// <param name="role">Role.</param>
    /// <param name="weaponItemID">Weapon item I.</param>
    /// <param name="isCreatePage">If set to <c>true</c> is create page.</param>
    /// <param name="isSetToAvatar">If set to <c>true</c> is set to avatar.</param>
    /// <param name="mecanime">Mecanime.</param>
    /// <param name="callback">Callback.</param>
    public void CreateWeapon(UnityEngine.GameObject role, int weaponItemID, bool isCreatePage, bool isSetToAvatar = false, Zenlebex.Framework.MecanimeController mecanime = null, System.Action callback = null)
    {
        // Every exit goes through this wrapper. The caller's action is cleared after it runs, so a
        // second call cannot repeat it, and the component then removes itself.
        System.Action callbackWrapper = () =>
        {
            if (callback != null)
            {
                callback.Invoke();
                callback = null;
            }
            UnityEngine.Object.Destroy(this);
        };

        // Item ID 0 means there is nothing to load, so the request finishes at once without
        // touching the character.
        if (weaponItemID == 0)
        {
            callbackWrapper();
            return;
        }

        OBDATEC.UIPrefabManager.UnityObjectCallback callBackEventOut = (asset, listParam) =>
        {
            if (asset == null)
            {
                Zenlebex.Framework.Logging.CommonLogger.Error("[AvatarWeapon.CreateWeapon] asset is null");
                callbackWrapper();
                return;
            }

            // The mount point is looked up only when the asset arrives. A character destroyed in
            // the meantime compares equal to null, and the request then simply finishes.
            UnityEngine.Transform rootPoint = GetWeaponRoot(role);
            if (rootPoint == null)
            {
                callbackWrapper();
                return;
            }

            // Only the first child of the mount point is replaced. It is unparented before
            // AvatarManager releases it, so it no longer counts as mounted there.
            if (rootPoint.childCount > 0)
            {
                UnityEngine.Transform child = rootPoint.GetChild(0);
                child.parent = null;
                UnityEngine.GameObject tmpChild = child.gameObject;
                OBDATEC.AvatarManager.Instance.CleanInstance(ref tmpChild);
            }

            UnityEngine.GameObject w = UnityEngine.Object.Instantiate(asset) as UnityEngine.GameObject;

            if (w == null)
            {
                Zenlebex.Framework.Logging.CommonLogger.Error("[AvatarWeapon.CreateWeapon] GameObject is null");
                callbackWrapper();
                return;
            }

            // The clone starts on the "LoadingResource" layer, and AttachWeapon moves it to its
            // final layer on every path.
            UIlayerSettingHelper.SettingLayer(w, "LoadingResource", true);

            AttachWeapon(w, rootPoint, weaponItemID, isSetToAvatar, mecanime, callbackWrapper);
        };

        // On the create page the requested ID only selects a weapon index, and the ID stored in
        // InitWeaponIndex for that index is what gets loaded; elsewhere the requested ID is loaded
        // as is. The lookup runs in both cases, so the index must be valid either way.
        int itemIDAfterInit = AvatarHelper.Instance.InitWeaponIndex[Common.WeaponUtility.GetWeaponIndex(weaponItemID)];
        int calculateWeaponItemID = isCreatePage ? itemIDAfterInit : weaponItemID;

        // The asset path is the chosen ID appended to the weapon folder, e.g. ID 1203 gives
        // "ResourcesAB/Weapon/1203". The load coroutine runs on this component.
        StartCoroutine(Zenlebex.Framework.Singleton<OBDATEC.UIPrefabManager>.Instance.GetAssetObjectAsync(gameObject, callBackEventOut, "ResourcesAB/Weapon/" + calculateWeaponItemID.ToString(), true));
    }

    /// <summary>
    /// Gets the weapon root.
    /// </summary>
    /// <returns>The weapon root.</returns>
    /// <param name="instance">Instance.</param>
    private static UnityEngine.Transform GetWeaponRoot(UnityEngine.GameObject instance)
    {
        if (instance == null)
        {
            return null;
        }

        // The mount must sit at Root/A_Weapon directly below the given object. If either level is
        // missing, it is logged and null is returned.
        UnityEngine.Transform root = instance.transform.FindChild("Root");
        if (root == null)
        {
            Zenlebex.Framework.Logging.CommonLogger.Error("[AvatarWeapon.GetWeaponRoot] instance [" + instance.name + "] can not find child [Root]");

            return null;
        }

        UnityEngine.Transform attachPoint = root.FindChild("A_Weapon");
        if (attachPoint == null)
        {
            Zenlebex.Framework.Logging.CommonLogger.Error("[AvatarWeapon.GetWeaponRoot] instance [" + instance.name + "]'s child [Grid] can not find its child [A_Weapon]");

            return null;
        }

        return attachPoint;
    }

    /// <summary>
    /// Sets the instance layer.
    /// </summary>
    /// <param name="weapon">Weapon.</param>
    /// <param name="layer">Layer.</param>
    /// <param name="isSetLayer">If set to <c>true</c> is set layer.</param>
    private void SetInstanceLayer(UnityEngine.Transform weapon, int layer, bool isSetLayer)
    {
        // When isSetLayer is false, the given layer is ignored and the Default layer is applied
        // instead.
        UIlayerSettingHelper.SettingLayer(weapon.gameObject, isSetLayer ? layer : UnityEngine.LayerMask.NameToLayer("Default"), true);
    }

    /// <summary>
    /// Attachs up to the weapon on instance
    /// </summary>
    /// <param name="w">The weapon instance.</param>
    /// <param name="rootPoint">Root point.</param>
    /// <param name="itemID">Item I.</param>
    /// <param name="isSetToAvatar">If set to <c>true</c> is set to avatar.</param>
    /// <param name="mecanime">Mecanime.</param>
    /// <param name="callback">Callback.</param>
    private void AttachWeapon(UnityEngine.GameObject w, UnityEngine.Transform rootPoint, int itemID, bool isSetToAvatar, Zenlebex.Framework.MecanimeController mecanime, System.Action callback)
    {
        UnityEngine.Transform attachPoint = rootPoint;

        // The weapon is reset to the mount's local origin with no rotation and unit scale, so the
        // transform on the prefab's root is discarded.
        w.transform.parent = attachPoint;
        w.transform.localPosition = UnityEngine.Vector3.zero;
        w.transform.localRotation = UnityEngine.Quaternion.identity;
        w.transform.localScale = UnityEngine.Vector3.one;

        // Avatar is the layer applied when isSetToAvatar is true; otherwise the objects fall back
        // to Default.
        int itemLayer = UnityEngine.LayerMask.NameToLayer("Avatar");

        // Effects are added only for items listed in WeaponEffectData, and never in the gacha
        // scene. All other items go straight to the layer and animator step below.
        if (OBDATEC.Common.BaseData<int, OBDATEC.WeaponEffectData>.Data.ContainsKey(itemID) 
            && Zenlebex.Framework.Singleton<Zenlebex.Framework.SceneManager>.Instance.CurrentSceneType != Zenlebex.Framework.SceneType.GachaScene)
        {
            OBDATEC.WeaponEffectData weaponEffect = OBDATEC.Common.BaseData<int, OBDATEC.WeaponEffectData>.Data[itemID];

            // An EffectName of "0" skips the effect but still applies the layer and animator step.
            if (weaponEffect.EffectName == "0")
            {
                SetMecanimeAndLayer(w, mecanime, itemLayer, itemID, isSetToAvatar);
                callback();
                return;
            }

            // Effects are spawned from the "Effect" pool by path, e.g. EffectName "Glow" spawns
            // "ResourcesAB/Effect/Glow". If the pool lacks the entry, it is logged and the weapon
            // is finished without an effect.
            UnityEngine.GameObject effectInstance = OBDATEC.PoolHelper.Spawn(_effectPool, _effectPath + weaponEffect.EffectName);
            if (effectInstance == null)
            {
                Zenlebex.Framework.Logging.CommonLogger.Error("[AvatarWeapon.ApplyWeapon] Pool [" + _effectPool + "] not contain effect [" + weaponEffect.EffectName + "]");
                SetMecanimeAndLayer(w, mecanime, itemLayer, itemID, isSetToAvatar);
                callback();
                return;
            }

            // The effect is parented to the weapon clone, so it follows the weapon's transform.
            effectInstance.transform.SetParent(w.transform);

            // The scan covers the whole mount point, which now holds the weapon and its effect,
            // and it runs before the weapon's own layer is set.
            AttachEffectTargetToRender(attachPoint, itemLayer, isSetToAvatar);
            SetMecanimeAndLayer(w, mecanime, itemLayer, itemID, isSetToAvatar);
            callback();
            return;
        }

        SetMecanimeAndLayer(w, mecanime, itemLayer, itemID, isSetToAvatar);
        callback();
    }

    /// <summary>
    /// Sets the mecanime and layer.
    /// </summary>
    /// <param name="w">The weapon instance.</param>
    /// <param name="mecanime">Mecanime.</param>
    /// <param name="layer">Layer.</param>
    /// <param name="weaponItemID">Weapon item ID.</param>
    /// <param name="isSetToAvatar">If set to <c>true</c> is set to avatar.</param>
    private void SetMecanimeAndLayer(UnityEngine.GameObject w, Zenlebex.Framework.MecanimeController mecanime, int layer, int weaponItemID, bool isSetToAvatar)
    {
        SetInstanceLayer(w.transform, layer, isSetToAvatar);
        // Unity's object truth test skips a missing or destroyed controller. Otherwise the
        // animator switches to the layer that AvatarHelper maps to this weapon ID.
        if (mecanime)
        {
            mecanime.OnSwitchWeapon(AvatarHelper.Instance.GetAinmatorLayer(weaponItemID));
        }
    }

    /// <summary>
    /// Attachs the effect target to render.
    /// </summary>
    /// <param name="root">Root.</param>
    /// <param name="itemLayer">Item layer.</param>
    /// <param name="isSetToAvatarLayer">If set to <c>true</c> is set to avatar layer.</param>
    private void AttachEffectTargetToRender(UnityEngine.Transform root, int itemLayer, bool isSetToAvatarLayer)
    {
        // This search finds only active targets, while the renderer search below also includes
        // inactive children.
        OBDATEC.UIGetComponentTarget[] componets = root.GetComponentsInChildren<OBDATEC.UIGetComponentTarget>();
        for (int i = 0; i < componets.Length; i++)
        {
            // Targets of any type other than Effect are left untouched.
            if (componets[i].Type != OBDATEC.UIGetComponentTarget.TargetType.Effect)
            {
                continue;
            }

            // Each effect target is snapped to its parent's origin with identity rotation and unit
            // scale.
            componets[i].transform.localPosition = UnityEngine.Vector3.zero;
            componets[i].transform.localRotation = UnityEngine.Quaternion.identity;
            componets[i].transform.localScale = UnityEngine.Vector3.one;

            UnityEngine.Renderer[] renders = componets[i].GetComponentsInChildren<UnityEngine.Renderer>(true);
            for (int j = 0; j < renders.Length; j++)
            {
                // Every renderer under an effect target, the target itself included, gets the
                // layer choice. Any renderer without a UIGetComponentTarget receives one.
                SetInstanceLayer(renders[j].transform, itemLayer, isSetToAvatarLayer);
                if (renders[j].GetComponent<OBDATEC.UIGetComponentTarget>() == null)
                {
                    renders[j].gameObject.AddComponent<OBDATEC.UIGetComponentTarget>();
                }
            }
        }
    }
}
