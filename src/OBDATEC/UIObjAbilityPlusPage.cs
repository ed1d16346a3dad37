/*
 * Accessory and sub-avatar page. TurnOn starts a coroutine that puts up a blocking panel and loads
 * seven atlases one after another. It then shows both halves and fills five accessory cells from
 * the equipped items and six sub-avatar cells from the player's sub-avatar data. Clicking an
 * accessory cell downloads an accessory info window, shows it for that item, and destroys it after
 * its reverse tween. Clicking a sub-avatar cell passes the cell's position type and data map to
 * SubAvatarInfo. TurnOff only hides the two halves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.Protocol;
using OBDATEC.Common;
using OBDATEC.ClientPlugin;

namespace OBDATEC
{
    public class UIObjAbilityPlusPage : MonoBehaviour 
    {
        public GameObject Left;
        public GameObject Right;
        public UIObjAbilityPlusPageSubAvatarInfo SubAvatarInfo;
        public UIObjAbilityPlusPageCell[] AccessoryCell;
        public UIObjAbilityPlusPageCell[] SubAvatarCell;

        public void TurnOn()
        {
            // Returns at once; the halves and cells appear only when the coroutine finishes.
            StartCoroutine(StartDownloadAtlas());
        }

        public void TurnOff()
        {
            Left.SetActive(false);
            Right.SetActive(false);
        }

        IEnumerator StartDownloadAtlas()
        {
            // Each yield waits for the previous atlas to finish loading before starting the next
            // one. The panel stays blocked until all seven are loaded and the cells are filled.
            BlockingPanel.Instance.TurnOn(BlockingPanel.BlockingType.UIObjAbilityPlusPage);
            yield return StartCoroutine(UIAtlasLoader.LoadAtlas("UItexture_Avatar_0", this));
            yield return StartCoroutine(UIAtlasLoader.LoadAtlas("UItexture_Avatar_2", this));
            yield return StartCoroutine(UIAtlasLoader.LoadAtlas("UItexture_Avatar_3", this));
            yield return StartCoroutine(UIAtlasLoader.LoadAtlas("UItexture_Avatar_4", this));
            yield return StartCoroutine(UIAtlasLoader.LoadAtlas("UItexture_Avatar_5", this));
            yield return StartCoroutine(UIAtlasLoader.LoadAtlas("UItexture_Avatar_6", this));
            yield return StartCoroutine(UIAtlasLoader.LoadAtlas("UIicon_Enchant", this));

            Left.SetActive(true);
            Right.SetActive(true);

            InitAccessory();
            InitSubAvatar();
            BlockingPanel.Instance.TurnOff(BlockingPanel.BlockingType.UIObjAbilityPlusPage);
        }

        void InitAccessory()
        {
            List<EquipPosType> posType = new List<EquipPosType>();
            posType.Add(EquipPosType.AccNeck);
            posType.Add(EquipPosType.AccWrist);
            posType.Add(EquipPosType.AccFinger);
            posType.Add(EquipPosType.AccAnkle);
            posType.Add(EquipPosType.AccWaist);

            for (int i = 0; i < posType.Count; i++)
            {
                EquipPosType type = posType[i];
                // The cell index is the enum value minus one, so a slot whose value is 1 fills
                // AccessoryCell[0]. The array must reach the largest value minus one.
                int index = (int)type - 1;

                // A slot whose index is out of range, or whose cell is unassigned, is logged and
                // skipped without stopping the loop.
                if (AccessoryCell.Length <= index)
                {
                    Debug.Log("[UIObjAbilityPlusPage.TurnOn] AccessoryCell index out of range");
                    continue;
                }
                else if (AccessoryCell[index] == null)
                {
                    Debug.Log("[UIObjAbilityPlusPage.TurnOn] AccessoryCell index [" + index + "] is null");
                    continue;
                }

                Equip equip = BasePlayerInfoMediator<EquipMediator>.Instance.GetEquipInPos(type);
                AccessoryCell[index].TurnOn(equip, OnAccessoryCellClicked);
            }
        }

        void InitSubAvatar()
        {
            List<string> keys = new List<string>();
            
            keys.Add("Weapon");
            keys.Add("Hair");
            keys.Add("BodyUpper");
            keys.Add("BodyLower");
            keys.Add("Waist");
            keys.Add("Back");
            // Position i in keys fills SubAvatarCell[i], so the order of keys matters. Each cell's
            // data is read from NewSubAvaterData under "SubAvatar" plus the key, for example
            // "SubAvatarHair".
            PlayerInfo player = MainPlayerInfoComponent.Current.Info as PlayerInfo;

            for (int i = 0; i < keys.Count; i++)
            {
                string key = keys[i];
                string subAvatarKey = string.Empty;
                // A key missing from MapKeyToPosType is logged and leaves its cell untouched.
                if (!AvatarDataType.MapKeyToPosType.ContainsKey(key))
                {
                    Debug.Log("[UIObjAbilityPlusPage.TurnOn] AvatarDataType's MapKeyToPosType not contain key [" + key + "]");
                    continue;
                }
                else
                {
                    subAvatarKey = "SubAvatar" + key;
                    SubAvatarCell[i].TurnOn(AvatarDataType.MapKeyToPosType[key], player.NewSubAvaterData[subAvatarKey], OnSubAvatarCellClicked);
                }
            }
        }

        void OnAccessoryCellClicked(Equip equip)
        {
            // Download calls this with the loaded window. It releases the block first, then
            // ignores a null result or one that is not an AccessoryItemInfo.
            Action<BaseItemInfoNew> callback = delegate(BaseItemInfoNew item)
            {
                BlockingPanel.Instance.TurnOff(BlockingPanel.BlockingType.ALLType);
                if (item == null)
                    return;
            
                if (!(item is AccessoryItemInfo))
                    return;

                // Destroys the downloaded window's GameObject once its reverse tween has finished.
                Action endCallback = delegate()
                {
                    GameObject go = item.gameObject;
                    GameObject.Destroy(go);
                };

                AccessoryItemInfo accessory = null;
                accessory = item as AccessoryItemInfo;
                accessory.TurnOn((ItemBase)equip);
                accessory.OnTweenerReverseFinishedEvent += endCallback;
            };

            // Input is blocked before the download starts and released in the callback.
            BlockingPanel.Instance.TurnOn(BlockingPanel.BlockingType.ALLType);
            BaseItemInfoNew.Download(InfoUIType.Accessory, this, callback);
        }

        void OnSubAvatarCellClicked(int type, Dictionary<string, SubAvatarUtility.SubAvatarData> mapSub)
        {
            SubAvatarInfo.TurnOn(type, mapSub);
        }
    }
}
