/*
 * Plays the max-up result screen for one equip. Init fills the name, icon, star, stat and
 * stat-difference widgets, and reads the old and new level caps from ReforgeData using the equip's
 * reforge count. It then starts a coroutine that counts the new-level label up from the old cap to
 * the new one. Closing plays the reverse tween and, once that finishes, stops the count coroutine
 * and hides the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
    public class MaxUpResult : MonoBehaviour
    {
        public MaxUpRoot Root;

        /// <summary>
        /// Set to InfoUIType.Accessory by default.
        /// </summary>
        public InfoUIType Type = InfoUIType.Accessory;

        /// <summary>
        /// Sound key played once each time Init runs.
        /// </summary>
        public string LevelUpSound = "S_UI_LVUP";

        public UILabel[] ItemNames;

        public UISprite[] ItemIcons;

        public UISprite[] ItemStars;

        public UILabel[] StatusName;

        public UILabel[] OriginalStatus;

        public UILabel[] RaiseStatus;

        public UILabel[] AddStatus;

        public UILabel OrignalLevel;

        public UILabel NewLevel;

        public UILabel MaxLevel;

        public PlayTweenController TweenController;

        public GameObject BlackButton;

        /// <summary>
        /// Total duration in seconds of the level count-up in LevelPlay.
        /// </summary>
        public float FinishSecond = 1f;

        private ItemBase _currentItem;

        private int _curItemID;

        private Equip _selectEquip;

        /// <summary>
        /// Level currently shown by the count-up; LevelPlay advances it toward _targetLevel.
        /// </summary>
        private int _currentLevel;

        private int _targetLevel;

        /// <summary>
        /// Kept so the close handler can stop the same count-up coroutine that Init started.
        /// </summary>
        private IEnumerator _coroutineBuffer;

        /// <summary>
        /// Every widget in the name and icon arrays shows the same item, since they are separate
        /// views of one result.
        /// </summary>
        public void Init(ItemBase item)
        {
            _currentItem = item;
            _selectEquip = _currentItem as Equip;
            _curItemID = _currentItem.ItemID;
            UILabel[] itemNames = ItemNames;
            foreach (UILabel uILabel in itemNames)
            {
                uILabel.text = ItemDataUtility.GetItemName(_curItemID);
            }
            UISprite[] itemIcons = ItemIcons;
            foreach (UISprite uISprite in itemIcons)
            {
                uISprite.spriteName = ItemDataUtility.GetIconSpriteName(_curItemID);
            }
            ItemDataUtility.SetStar(ItemStars, ItemDataUtility.GetItemQuality(_currentItem.SrcType, _curItemID));
            ItemDataUtility.SetCombatAttrData(_selectEquip, StatusName, OriginalStatus);
            ItemDataUtility.SetMaxUpAttrDiff(_selectEquip, RaiseStatus, AddStatus);
            // ReforgeData row ReforgeNum + 1 holds the current cap and row ReforgeNum + 2 the next
            // one. For example, with ReforgeNum 0, rows 1 and 2 give the old level and the
            // count-up target.
            OrignalLevel.text = "Lv." + BaseData<int, ReforgeData>.Data[_selectEquip.ReforgeNum + 1].LevelLimit;
            _currentLevel = BaseData<int, ReforgeData>.Data[_selectEquip.ReforgeNum + 1].LevelLimit;
            // NewLevel starts at the old cap and is raised by LevelPlay.
            NewLevel.text = "Lv." + BaseData<int, ReforgeData>.Data[_selectEquip.ReforgeNum + 1].LevelLimit;
            _targetLevel = BaseData<int, ReforgeData>.Data[_selectEquip.ReforgeNum + 2].LevelLimit;
            base.gameObject.SetActive(true);
            for (int k = 0; k < ItemIcons.Length; k++)
            {
                UIAtlasLoader.LoadAtlas(_selectEquip.ItemID, ItemIcons[k], this);
            }
            // The maximum label uses the equip definition's own ReforgeNum, so it shows the
            // highest reachable cap rather than the next one.
            int reforgeNum = BaseData<int, EquipData>.Data[_selectEquip.ItemID].ReforgeNum;
            MaxLevel.text = "（最大上限Lv. " + BaseData<int, ReforgeData>.Data[reforgeNum + 1].LevelLimit + "）";
            if (TweenController != null)
            {
                TweenController.PlayTweeners(true);
            }
            _coroutineBuffer = LevelPlay();
            StartCoroutine(_coroutineBuffer);
            AudioPrefabController.Instance.PlayAudio(LevelUpSound, AudioPrefabController.AudioType.Sound, false);
            if (BlackButton != null)
            {
                // Tapping the dark background closes the result the same way as the close button.
                UIEventListener.Get(BlackButton).onClick = delegate
                {
                    OnClickCloseButton();
                };
            }
        }

        /// <summary>
        /// The coroutine is stopped only inside the tween-finished callback, so the count may keep
        /// running while the panel fades.
        /// </summary>
        public void OnClickCloseButton()
        {
            if (TweenController != null)
            {
                TweenController.SetOnFinishedEvent(delegate
                {
                    StopCoroutine(_coroutineBuffer);
                    base.gameObject.SetActive(false);
                });
                TweenController.PlayTweeners(false);
            }
        }

        /// <summary>
        /// The interval is FinishSecond spread evenly over the level gap. For example, FinishSecond
        /// 1 with levels 20 to 30 waits 0.1 s per step, and the label shows 21 through 30.
        /// </summary>
        private IEnumerator LevelPlay()
        {
            float secondRange = FinishSecond / (float)(_targetLevel - _currentLevel);
            while (_currentLevel < _targetLevel)
            {
                // The level is raised before the wait, but the label is written after it, so each
                // shown value appears one interval after the step starts.
                _currentLevel++;
                yield return new WaitForSeconds(secondRange);
                NewLevel.text = "Lv." + _currentLevel;
            }
        }
    }
}
