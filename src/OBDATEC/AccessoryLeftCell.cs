/*
 * One equipment slot cell in the left panel. TurnOn reads the slot number from the GameObject's
 * name and shows the equip in that slot, or the empty name and icon. An empty slot opens the item
 * list page on click. Otherwise clicks alternate through _btnClickedIndex. The first notifies the
 * mediator, shows the toggle and swaps the label text after the tween; the second opens the item
 * list. PlayReverse puts the cell back to its first state.
 */
using UnityEngine;

namespace OBDATEC
{
    using Protocol;

    public class AccessoryLeftCell : MonoBehaviour
    {
        private const string _jewelryItemPage = "JewelryItemPage";

        public GameObject Toggle;
        public UIPlayTween LabelTweener;
        public UISprite Icon;
        public UILabel Name;
        public string EmptyIcon;
        public string EmptyNameID;

        private int _btnIndex;
        private Equip _curEquip;
        private Color _gradientColor = new Color(1.0f, 0.83529f, 0.149019f); // #FFD526
        private Color _enableColor = new Color(1.0f, 0.83529f, 0.619607f); //#FFD59E

        private AccessoryLeft _leftController;
        private ClickedIndex _btnClickedIndex;

        public void TurnOn(AccessoryLeft left)
        {
            // The name must be an integer, for example "3" for slot (EquipPosType)3; other names
            // make int.Parse throw.
            _btnIndex = int.Parse(gameObject.name);
            _leftController = left;
            _curEquip = BasePlayerInfoMediator<EquipMediator>.Instance.GetEquipInPos((EquipPosType)_btnIndex);
            _btnClickedIndex = ClickedIndex.None;
            Name.text = _curEquip == null ? Localization.Get(EmptyNameID) : Localization.Get("N" + _curEquip.ItemID);
            Name.color = _curEquip == null ? Color.gray : _enableColor;
            Name.gradientBottom = _curEquip == null ? Color.white : _gradientColor;
            // The icon is looked up by the item ID as a string; without an entry the sprite name
            // is set to empty.
            Icon.spriteName = _curEquip == null ? EmptyIcon : Common.BaseData<string, Common.Icontable>.Data.ContainsKey(_curEquip.ItemID.ToString()) ? 
                Common.BaseData<string, Common.Icontable>.Data[_curEquip.ItemID.ToString()].IconID : string.Empty;
        }

        public void TurnOff()
        {
            _curEquip = null;
            _leftController = null;
            Toggle.gameObject.SetActive(false);
            LabelTweener.onFinished.Clear();
        }

        public void PlayForward()
        {
            if (_curEquip == null)
            {
                _leftController.OnEntryItemList();
                _leftController.Manager.Change(_jewelryItemPage);
                return;
            }
          
            switch (_btnClickedIndex)
            {
                case ClickedIndex.None:
                    // None is passed as 0, the state for which AccessoryRight opens the item info.
                    BasePlayerInfoMediator<MainUIMediator>.Instance.OnAccessoryBtnClicked((int)_btnClickedIndex, _curEquip);                  
                    Toggle.gameObject.SetActive(true);
                    // Plays with false; OnTweenerFinished then swaps the text and flips the state
                    // before playing with true.
                    PlayTweener(false, OnTweenerFinished);
                    break;

                case ClickedIndex.First:
                    _leftController.OnEntryItemList();
                    _leftController.Manager.Change(_jewelryItemPage);
                    break;
            }
        }

        public void PlayReverse()
        {
            if (_curEquip == null)
            {
                return;
            }
            Toggle.gameObject.SetActive(false);
            // This also runs OnTweenerFinished, which turns First back into None and restores the
            // item name.
            PlayTweener(false, OnTweenerFinished);
        }

        private void OnTweenerFinished()
        {
            Name.text = _btnClickedIndex == ClickedIndex.First ? Localization.Get("N" + _curEquip.ItemID) : Localization.Get("940");
            // Flips between None and First; each finished tween started with a callback changes
            // the state once.
            _btnClickedIndex = _btnClickedIndex == ClickedIndex.First ? ClickedIndex.None : ClickedIndex.First;
            PlayTweener(true, null);
        }

        private void PlayTweener(bool value, EventDelegate.Callback callback)
        {
            if (callback != null)
            {
                // Passing null clears every finish callback, so the final play started by
                // OnTweenerFinished does not call it again.
                LabelTweener.onFinished.Add(new EventDelegate(callback));
            }
            else
            {
                LabelTweener.onFinished.Clear();
            }
            LabelTweener.Play(value);
        }

        public enum ClickedIndex
        {
            None,
            First,
        }
    }
}
