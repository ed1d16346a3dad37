/*
 * A quantity picker for using, buying or selling an item. TurnOn copies the bounds and unit price
 * from InputValueInfo into fields, lays out the center area by DisplayType, then hooks the text
 * field and the four step buttons. Typed values are clamped to the range by OnValueChange, which
 * also recomputes the total price shown. The buttons step by 1 or 10 and wrap between the two
 * ends. In buy mode the upper bound is first lowered to what the player's money can cover.
 */
using System;
using System.Linq;
using UnityEngine;

namespace OBDATEC
{
    /// <summary>
    /// 輸入道具的數量
    /// </summary>
    public class InputValueInfo : InputInfo
    {
        public string Content;
        public Int32 ItemUnitPrice; // 購買或販賣的單位
        public CenterDisplayType DisplayType;

        /// <summary>
        /// Inclusive bounds of the quantity. MaxValue also decides the text field's character
        /// limit.
        /// </summary>
        public Int32 MinValue = 1; // 數量最小值, 如果有限制
        public Int32 MaxValue = 999; // 數量最大值, 如果有限制
    }

    /// <summary>
    /// 輸入道具的數量 控制UI元件
    /// </summary>
    public class InputValueController : InputAbstractController
    {
        public UIWidget     ItemSet;

        public UILabel      CenterContent;
        public UIWidget     CPSet;
        public MoneyWidget  CostSet;
        public MoneyWidget  MoneySet;

		public UIButton AddUnitButton;
		public UIButton AddMutiButton;

		public UIButton SubUnitButton;
        public UIButton SubMutiButton;

        public UIInput  InputController;

        /// <summary>
        /// Copies of the current info's price and bounds. _maxValue can end up lower than
        /// info.MaxValue after UpdateMaxByOwnedMoney.
        /// </summary>
        private Int32 _itemUnitPrice;
		private Int32 _minValue;
		private Int32 _maxValue;

        public override string GetInputValue()
        {
            return string.IsNullOrEmpty(InputController.value) ? "1" : InputController.value;
        }

        public override void TurnOn(InputInfo valueInfo)
        {
            if (!(valueInfo is InputValueInfo))
            {
                Zenlebex.Framework.Logging.CommonLogger.Error("[InputValueController.TurnOn] valueInfo is not InputValueInfo");
                return;
            }

            var info = valueInfo as InputValueInfo;
            // These must be stored before initFunc runs, because the buy layout reads
            // _itemUnitPrice and may lower _maxValue.
            _minValue = info.MinValue;
            _maxValue = info.MaxValue;
            _itemUnitPrice = info.ItemUnitPrice;

            var initFunc = GetInitAction(info.DisplayType);
            initFunc(info);

            InputController.validation = UIInput.Validation.Integer;
            InputController.defaultText = "1";
            InputController.onChange.Add(new EventDelegate(OnValueChange));
            InputController.onSubmit.Add(new EventDelegate(RemovePrefixZero));
            // The limit is one more than the digits of info.MaxValue, for example 999 gives 4. It
            // uses the info's bound, not a _maxValue lowered by money.
            InputController.characterLimit = info.MaxValue.ToString().Length + 1;

			AddUnitButton.onClick.Add(new EventDelegate(OnClickButtonAdd1));
			AddMutiButton.onClick.Add(new EventDelegate(OnClickButtonAdd10));

			SubUnitButton.onClick.Add(new EventDelegate(OnClickButtonSub1));
			SubMutiButton.onClick.Add(new EventDelegate(OnClickButtonSub10));
        }

        public override void TurnOff()
        {
        }

        /// <summary>
        /// 初始化不同類型的UI元件
        /// </summary>
        private Action<InputValueInfo> GetInitAction(CenterDisplayType type)
        {
            // An unknown type logs an error and falls back to the layout without prices.
            switch (type)
            {
                case CenterDisplayType.CPSetOff:    return InitLayoutNone;
                case CenterDisplayType.CPSetBuy:    return InitLayoutBuy;
                case CenterDisplayType.CPSetSell:   return InitLayoutSell;
                default:
                    UnityEngine.Debug.LogError("Unknown CenterDisplayType : " + type);
                    return InitLayoutNone;
            }
        }

        /// <summary>
        /// 初始化移動商店道具使用UI
        /// </summary>
        private void InitLayoutNone(InputValueInfo info)
        {
            CenterContent.text = info.Content;
            ItemSet.transform.localPosition = new Vector3(0, -25f, 0);
            // With CPSet inactive, RefreshNeedCP skips its work, so no total price is computed in
            // this layout.
            CPSet.gameObject.SetActive(false);
        }

        /// <summary>
        /// 初始化購買道具使用UI
        /// </summary>
        private void InitLayoutBuy(InputValueInfo info)
        {
            // Runs first so the cap from owned money is in place before the quantity is edited.
            UpdateMaxByOwnedMoney();

            CenterContent.text = info.Content;
            ItemSet.transform.localPosition = new Vector3(0, 0, 0);

            CPSet.gameObject.SetActive(true);
            MoneySet.gameObject.SetActive(true);
            CostSet.gameObject.SetActive(true);

            MoneySet.transform.localPosition = new Vector3(40f, -60f, 0);
            MoneySet.LocalizeKey = "225";
            MoneySet.Value = BasePlayerInfoMediator<MainUIMediator>.Instance.Money.ToString();

            CostSet.transform.localPosition = new Vector3(-200f, -60f, 0);
            CostSet.LocalizeKey = "654";
            CostSet.Value = _itemUnitPrice.ToString();
        }

        /// <summary>
        /// 初始化販賣道具使用UI
        /// </summary>
        private void InitLayoutSell(InputValueInfo info)
        {
            CenterContent.text = info.Content;
            ItemSet.transform.localPosition = new Vector3(0f, 0f, 0);

            CPSet.gameObject.SetActive(true);
            MoneySet.gameObject.SetActive(false);
            CostSet.gameObject.SetActive(true);

            CostSet.transform.localPosition = new Vector3(-80, -60f, 0);
            CostSet.LocalizeKey = "964"; // 字串中不需要控制換行，靠MoneyWidget中的UILabel的gameObject - Label - Overflow控制。
            CostSet.Value = _itemUnitPrice.ToString();
        }

		/// <summary>
		/// 按下+1按钮
		/// </summary>
		private void OnClickButtonAdd1()
		{
			SetInputLabel(1);
		}

		/// <summary>
		/// 按下+10按钮	
		/// </summary>
		private void OnClickButtonAdd10()
		{
			SetInputLabel(10);
		}

		/// <summary>
		/// 按下-1按钮
		/// </summary>
		private void OnClickButtonSub1()
		{
			SetInputLabel(-1);
		}

		/// <summary>
		/// 按下-10按钮
		/// </summary>
		private void OnClickButtonSub10()
		{
			SetInputLabel(-10);
		}

        /// <summary>
        /// 按下上下按键之后运算新的input值
        /// </summary>
        private void SetInputLabel(Int32 value)
        { 
            // A step at an end wraps: a positive step at max jumps to min, and a negative step at
            // min jumps to max. Anything else adds the step and clamps. For example, with bounds
            // 1..20, +10 from 15 gives 25, which clamps to 20; the next +1 or +10 from 20 gives 1.
            var oldValue = Int32.Parse(InputController.label.text);
            if (oldValue == _maxValue && value > 0)
            {
                oldValue = _minValue;
            }
            else if (oldValue == _minValue && value < 0)
            {
                oldValue = _maxValue;
            }
            else
            {
                oldValue = BoundInputValue(oldValue + value);
            }

            InputController.value = oldValue.ToString();
        }

        /// <summary>
        /// 根据持有的金钱修改需要购买的数量
        /// </summary>
        private void UpdateMaxByOwnedMoney()
        {
            // A zero price would make the division below fail, so the bound is left as given.
            if (_itemUnitPrice == 0) // 解决除0错误
            {
                return;
            }

            // Integer division floors the count, then the result is raised to at least 1 and can
            // only lower _maxValue. For example, money 250 at price 100 gives 2, so the max
            // becomes min(2, 999) = 2. Money 50 gives 0, which is raised to 1.
            var numByOwnMoney = BasePlayerInfoMediator<MainUIMediator>.Instance.Money / _itemUnitPrice;
            if (numByOwnMoney < 1)
            {
                numByOwnMoney = 1;
            }
			
			_maxValue = Math.Min(numByOwnMoney, _maxValue);
        }

        /// <summary>
        /// 强制InputValue的值不能有前置零 所以改变时动态输出
        /// </summary>
        private void RemovePrefixZero()
        {
            Int32 tmp;
            // Reparsing drops leading zeros, so "007" becomes "7". Text that does not parse, such
            // as an empty field, falls back to _minValue.
            if (!Int32.TryParse(InputController.label.text, out tmp))
            {
                InputController.value = _minValue.ToString();
            }
            else
            {
                InputController.value = tmp.ToString();
            }
        }

        /// <summary>
        /// Clamps to the inclusive range. With bounds 1..999, 0 becomes 1 and 1200 becomes 999.
        /// </summary>
        private Int32 BoundInputValue(Int32 inputValue)
        {
            if (inputValue < _minValue)
            {
                return _minValue;
            }
            else if (inputValue > _maxValue)
            {
                return _maxValue;
            }
            else
            {
                return inputValue;
            }
        }

        /// <summary>
        /// 显示数值变动之后
        /// </summary>
        private void OnValueChange()
        {
            int	typedCount;
            // Text that does not parse yet, such as an empty field or a lone minus sign, is left
            // alone here; submit handles it.
            if (!Int32.TryParse(InputController.label.text, out typedCount))
            {
                return;
            }

            Int32 boundNum = BoundInputValue(typedCount);
            // An out-of-range number is replaced by the clamped one. The price is recomputed here
            // only when the typed number is already in range.
            if (boundNum != typedCount)
            {
                InputController.value = boundNum.ToString();
            }
            else
            {
                RefreshNeedCP();
            }
        }

        /// <summary>
        /// 刷新需要的自动蛋白数量显示
        /// </summary>
        private void RefreshNeedCP()
        {
            if (CPSet.gameObject.activeSelf == true)
            {
                // The total is unit price times count, for example 30 × 4 = 120. It is shown for
                // both buy and sell, since both layouts activate CPSet.
                var currentCnt = Int32.Parse(InputController.label.text);
                CostSet.Value = (_itemUnitPrice * currentCnt).ToString();
            }
        }

    }
}
