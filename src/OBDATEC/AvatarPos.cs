/*
 * Per-slot equip handlers for an avatar, each deriving from AvatarPosBase and implementing EquipOn
 * and EquipOff as coroutines. All of them read and fill the same AvatarPosDataInitParam:
 * ResourcesList gathers the avatar data to load, SkinData holds per-slot objects, and Model holds
 * the built preview model. Work ends in the base's OnSwitchDataFinished, either directly or from a
 * loading or combine callback. The body handler picks which body pieces to load, the accessory
 * handler attaches hair-linked headwear, and the weapon handler attaches weapon components to the
 * preview model and, when asked, to the main player.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using OBDATEC.Common;

namespace OBDATEC
{
    /// <summary>
    /// Handles the upper and lower body slots, where a jumpsuit item fills both at once.
    /// </summary>
    public class AvatarPosBody : AvatarPosBase
    {
        public AvatarPosBody() { }

        public override IEnumerator EquipOn(AvatarPosDataInitParam initParam)
        {
            // A jumpsuit is one asset that covers both halves, so it is loaded alone and split
            // afterwards.
            if (initParam.Data.IsJumpsuit == (int)YesNoEnum.YES)
            {
                // Clearing first makes the jumpsuit the only entry in the list.
                initParam.ResourcesList.Clear();
                initParam.ResourcesList.Add(initParam.Data);

                initParam.LoadingFinishedCallback =
                    delegate(List<GameObject> list)
                    {
                        GameObject rootObj = list[0];
                        // The loaded prefab must hold at least two skinned meshes. The first is
                        // taken as the upper body and the second as the lower body.
                        SkinnedMeshRenderer[] skinArray = rootObj.GetComponentsInChildren<SkinnedMeshRenderer>(true);

                        // SkinData is indexed by AvatarPosType, so each renderer's parent object
                        // fills the matching body slot.
                        initParam.SkinData[(int)AvatarPosType.BodyUpper] = skinArray[0].transform.parent.gameObject;
                        initParam.SkinData[(int)AvatarPosType.BodyLower] = skinArray[1].transform.parent.gameObject;

                        OnSwitchDataFinished(initParam);
                        list.Clear();
                        list = null;
                    };

                StartDownloadAssetBundle(initParam.Data, initParam.Mono, _resourcesList);
                yield break;
            }
            else
            {
                // Appends the equipped item after any base dress added below, then starts loading
                // everything in ResourcesList.
                Action downloadStart =
                    delegate()
                    {
                        initParam.ResourcesList.Add(initParam.Data);
                        StartLoad(initParam);
                    };

                // Only the current upper-body ID is checked. If it has no group data, the item is
                // loaded on its own.
                bool isContainKey = BaseData<int, AvatarGroupData>.Data.ContainsKey(initParam.Info.AvatarBodyUpper);

                if (isContainKey == false)
                {
                    downloadStart();
                    yield break;
                }

                // Looks up the opposite half. Equipping into BodyUpper reads AvatarBodyLower, and
                // any other slot reads AvatarBodyUpper.
                AvatarData anotherBodyData = AvatarGroupData.GetAvatarDataByGender(
                    (initParam.Data.EquipPos == (int)AvatarPosType.BodyUpper) ? initParam.Info.AvatarBodyLower :
                    initParam.Info.AvatarBodyUpper, 
                    (int)initParam.Info.PlayerGender);

                // If the other half is missing or is not a jumpsuit, only the new item needs
                // loading.
                if (anotherBodyData == null ||
                    anotherBodyData.IsJumpsuit != (int)YesNoEnum.YES)
                {
                    downloadStart();
                    yield break;
                }

                // 另半身连体
                Dictionary<int, int> baseSkinGroup = AvatarEquipHelper.Instance.HumanBaseDressID[(int)initParam.Info.PlayerGender];
                // The other half is a jumpsuit that this item breaks, so that half is swapped for
                // the gender's base dress. baseSkinGroup maps an AvatarPosType value to a base
                // item ID.
                AvatarPosType posType = (initParam.Data.EquipPos == (int)AvatarPosType.BodyUpper) ? AvatarPosType.BodyLower : AvatarPosType.BodyUpper;
                anotherBodyData = AvatarGroupData.GetAvatarDataByGender(baseSkinGroup[(int)posType], (int)initParam.Info.PlayerGender);

                initParam.ResourcesList.Add(anotherBodyData);

                downloadStart();
            }
        }

        /// <summary>
        /// Unequipping a body item restores the gender's base dress.
        /// </summary>
        public override IEnumerator EquipOff(AvatarPosDataInitParam initParam)
        {
            Dictionary<int, int> baseGroup = AvatarEquipHelper.Instance.HumanBaseDressID[(int)initParam.Info.PlayerGender];

            // Removing a jumpsuit empties both halves, so both base pieces are queued.
            if (initParam.Data.IsJumpsuit == (int)YesNoEnum.YES)
            {
                AvatarData upper = AvatarGroupData.GetAvatarDataByGender(baseGroup[(int)AvatarPosType.BodyUpper], (int)initParam.Info.PlayerGender);
                AvatarData lower = AvatarGroupData.GetAvatarDataByGender(baseGroup[(int)AvatarPosType.BodyLower], (int)initParam.Info.PlayerGender);

                initParam.ResourcesList.Add(upper);
                initParam.ResourcesList.Add(lower);

                StartLoad(initParam);
                yield break;
            }
            else
            {
                // EquipPos is used directly as the key into the base dress map, so it must match
                // an AvatarPosType value.
                AvatarData bodyData = AvatarGroupData.GetAvatarDataByGender(baseGroup[initParam.Data.EquipPos], (int)initParam.Info.PlayerGender);

                initParam.ResourcesList.Add(bodyData);

                StartLoad(initParam);
            }
        }
    }

    /// <summary>
    /// Handles accessory slots. Hair-linked items are attached through AvatarHeadWearLink instead
    /// of being loaded as meshes.
    /// </summary>
    public class AvatarPosOther : AvatarPosBase
    {
        public AvatarPosOther() { }

        public override IEnumerator EquipOn(AvatarPosDataInitParam initParam)
        {
            /* 如果是发饰联动类  */
            if (initParam.Data.IsHairLink == (int)YesNoEnum.YES)
            {
                int equipPos = initParam.Data.EquipPos;
                // The equip slot gives a backpack position, and that position gives the item ID.
                // An ID of -1 means no item is there.
                int itemPos = BasePlayerInfoMediator<AvatarMediator>.Instance.AvatarEquipInfo[equipPos];
                int itemID = BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemID("BackPack", itemPos);

                // 如果背包里有这样一件装备
                if (itemID != -1)
                {
                    // Falls back to the initial object for this slot, or null past the array's
                    // end. For example, with Length 5 and equipPos 5, 4 < 5 gives null.
                    initParam.SkinData[equipPos] = (initParam.InitialData.Length - 1 < equipPos) ? null : initParam.InitialData[equipPos];
                }

                // Only the preview model is rebuilt here. When the main model is updated, the
                // switch finishes straight away.
                if (initParam.IsUpdateMainModel == false)
                {
                    Action<GameObject> onCombineFinished =
                        delegate(GameObject combine)
                        {
                            initParam.Model = combine;
                            AvatarHeadWearLink linkObj = initParam.Model.AddComponent<AvatarHeadWearLink>();

                            Action callback = delegate()
                            {
                                // The Avatar layer is applied once the link object reports it is
                                // created.
                                UIlayerSettingHelper.SettingLayer(combine, LayerMask.NameToLayer("Avatar"), true);
                            };

                            linkObj.Create(initParam.Model, string.Empty, initParam.Data.PrefabID, initParam.Info.PlayerHairStyle, initParam.Info.PlayerGender, callback);
                            OnSwitchDataFinished(initParam);
                        };

                    // Waits for the preview role to be built. onCombineFinished then stores it,
                    // attaches the link, and finishes the switch.
                    yield return initParam.Mono.StartCoroutine(SetWindowRoleInstance(initParam, onCombineFinished));
                    yield break;
                }

                OnSwitchDataFinished(initParam);
                yield break;
            }

            // For a normal accessory on the preview, the link flag is cleared. Once the switch
            // finishes, hair-linked items in other slots are re-attached to the new role instance.
            if (initParam.IsUpdateMainModel == false)
            {
                AvatarManager.Instance.SetLinkAccessoryFlag(false);
                initParam.OnSwitchDataFinishedCallback += (instance) => { AvatarManager.Instance.StartCoroutine(WaitInstanceCombineFinished(initParam)); };
            }

            initParam.ResourcesList.Add(initParam.Data);
            StartLoad(initParam);
        }

        public override IEnumerator EquipOff(AvatarPosDataInitParam initParam)
        {
            int equipPos = initParam.Data.EquipPos;
            initParam.SkinData[equipPos] = (initParam.InitialData.Length - 1 < equipPos) ? null : initParam.InitialData[equipPos];

            if (initParam.Data.IsHairLink == (int)YesNoEnum.YES)
            {
                OnSwitchDataFinished(initParam);
                yield break;
            }

            OnSwitchDataFinished(initParam);
            yield break;
        }

        /// <summary>
        /// Polls RoleInstance every 0.1 s, up to 50 ticks (about 5 s). It continues once the role
        /// appears or the limit runs out.
        /// </summary>
        IEnumerator WaitInstanceCombineFinished(AvatarPosDataInitParam initParam)
        {
            int maxTickCount = 50; WaitForSeconds timeTick = new WaitForSeconds(0.1f); int i = 0;

            while (i < maxTickCount)
            {
                if (AvatarManager.Instance.RoleInstance == null) yield return timeTick;
                else break;
                i++;
            }

            // The needed values are copied first because Info and Data are cleared on the next
            // line.
            int curHairStyle = initParam.Info.PlayerHairStyle;
            int curGender = initParam.Info.PlayerGender;
            int curItemEquipPos = initParam.Data.EquipPos;
            int curHeadItemID = initParam.Info.AvatarHeadWear;
            int curBackItemID = initParam.Info.AvatarBack;

            initParam.Info = null; initParam.Data = null;
            GameObject newInstance = AvatarManager.Instance.RoleInstance;
            SetLinkSkin(curHeadItemID, curItemEquipPos, curGender, curHairStyle, newInstance);
            SetLinkSkin(curBackItemID, curItemEquipPos, curGender, curHairStyle, newInstance);
            AvatarManager.Instance.SetLinkAccessoryFlag(true);
        }
		
        /// <summary>
        /// Attaches a hair link for itemID only when it has group data, is hair-linked, and is not
        /// in the slot just equipped.
        /// </summary>
        void SetLinkSkin(int itemID, int equipPos, int gender, int style, GameObject obj)
        {
            if (BaseData<int, AvatarGroupData>.Data.ContainsKey(itemID))
            {
                var avatarGroup = BaseData<int, AvatarGroupData>.Data[itemID];
                // An item in the slot just equipped is skipped, since that slot now holds the new
                // item.
                if (avatarGroup.EquipPos == equipPos) return;
                if (avatarGroup.IsHairLink == (int)YesNoEnum.YES)
                {
                    var data = AvatarGroupData.GetAvatarDataByGender(itemID, gender);
                    var prefabID = data.PrefabID;

                    AvatarHeadWearLink linkObj = obj.AddComponent<AvatarHeadWearLink>();
                    linkObj.Create(obj, string.Empty, prefabID, style, gender, null);
                }
            }
        }
    }

    /// <summary>
    /// Handles the weapon slot by adding AvatarWeapon components to the preview model and
    /// optionally to the main player.
    /// </summary>
    public class AvatarPosWeapon : AvatarPosBase
    {
        public AvatarPosWeapon() { }

        public override IEnumerator EquipOn(AvatarPosDataInitParam initParam)
        {
            // Equipping uses the item's prefab. Unequipping, below, uses Info.AwakeWeapon.
            yield return initParam.Mono.StartCoroutine(OnSwitchWeapon(initParam, initParam.Data.PrefabID, OnSwitchDataFinished));
        }

        public override IEnumerator EquipOff(AvatarPosDataInitParam initParam)
        {
            yield return initParam.Mono.StartCoroutine(OnSwitchWeapon(initParam, initParam.Info.AwakeWeapon, OnSwitchDataFinished));
        }

        IEnumerator OnSwitchWeapon(AvatarPosDataInitParam initParam, int initPrefabID, Action<AvatarPosDataInitParam> callback)
        {
            // The callback is set to null after its first call, so OnSwitchDataFinished runs at
            // most once even if CreateWeapon invokes the wrapper again.
            Action callbackWrapper = delegate()
            {
                if (callback != null)
                {
                    callback(initParam);
                    callback = null;
                }
            };

            // With an existing model the weapon is attached at once. Otherwise the preview role is
            // built first.
            if (initParam.Model != null)
            {
                SetWeaponInstance(initParam, initPrefabID, callbackWrapper);
                yield break;
            }

            Action<GameObject> onCombineFinished =
                delegate(GameObject roleAvatar)
                {
                    initParam.Model = roleAvatar;
                };

            yield return initParam.Mono.StartCoroutine(SetWindowRoleInstance(initParam, onCombineFinished));

            WaitForSeconds timeTick = new WaitForSeconds(0.1f);

            // Polls every 0.1 s with no limit until onCombineFinished has set Model.
            while (initParam.Model == null)
                yield return timeTick;

            SetWeaponInstance(initParam, initPrefabID, callbackWrapper);
        }

        /// <summary>
        /// Each call adds a new AvatarWeapon to the preview model. When IsUpdateMainModel is set
        /// and a current main player exists, the same prefab is also attached to that player.
        /// </summary>
        void SetWeaponInstance(AvatarPosDataInitParam initParam, int initPrefabID, Action callback)
        {
            MecanimeController mecanim = GetInstanceMecanime(initParam.Model);
            AvatarWeapon weaponInstance = initParam.Model.AddComponent<AvatarWeapon>();
            weaponInstance.CreateWeapon(initParam.Model, initPrefabID, false, true, mecanim, callback);

            if (initParam.IsUpdateMainModel == true && 
                MainPlayerInfoComponent.IsCurrentNull() == false)
            {
                GameObject mainPlayer = MainPlayerInfoComponent.Current.gameObject;
                AvatarWeapon otherWeapon = mainPlayer.AddComponent<AvatarWeapon>();

                // A weapon state of NO passes no animator controller to the main player's weapon.
                otherWeapon.CreateWeapon(mainPlayer, initPrefabID, false, false, (initParam.Info.CurrnetWeaponState == (int)YesNoEnum.NO) ?
                    null : GetInstanceMecanime(mainPlayer), null);
            }
        }

        /// <summary>
        /// Returns the object's MecanimeController, adding one if absent. A null object logs an
        /// error and yields null.
        /// </summary>
        MecanimeController GetInstanceMecanime(GameObject obj)
        {
            if (obj == null)
            {
                CommonLogger.Error("[AvatarPosWeapon.CheckInstanceMecanime] obj is null");
                return null;
            }

            MecanimeController mecanim = obj.GetComponent<MecanimeController>();

            if (mecanim == null)
            {
                mecanim = obj.AddComponent<MecanimeController>();
            }

            return mecanim;
        }
    }
}
