/*
 * Runs a purchase confirmation dialog for a mall entry. SetUp stores the entry and the quantity,
 * works out the price and the player's balance in the entry's currency, and fills the first info
 * panel. It allows OK only when the balance covers the price. OnOKButtom turns the page and
 * currency into a request code and sends the code, table version, entry id and quantity through
 * the player's RPC. It then hides the panels and itself.
 */
using UnityEngine;
using System.Collections.Generic;
using OBDATEC.Common;

namespace OBDATEC
{
    public class KakinDoubleBtn : MonoBehaviour
    {
        private const string _kakunin = "666";
        private const string _diamondSpriteName = "iconUI_mallcoin";
        private const string _coinSpriteName = "iconUI_coin";
        /// <summary>
        /// This currency type value means paying with an inventory item; it sits outside
        /// CurrencyType.
        /// </summary>
        private const int _substituteCurrencyType = 50;
        public GameObject Info01Table;
        public KakinDoubleInfo[] KakinInfos = new KakinDoubleInfo[3];
        public GameObject[] ButtomDisableObj = new GameObject[2];

        private OBDATEC.ClientPlugin.MallTableList _kakinData;
        private int _numOfItem;
        private int _needOfMoney;
        private int _ownOfMoney;
        private string _spriteName;
        private bool _isEnable;

        /// <summary>
        /// Reused for every send: [0] request code, [1] MallTable.Version, [2] entry id, [3]
        /// quantity.
        /// </summary>
        private long[] _req = new long[4];

        #region enum
        private enum CurrencyType
        {
            Free = 0,
            Diamond = 1,
            CoinPoint = 2,
            Active = 3
        }

        private enum PageType
        {
            None = 0,
            Gacha = 1,
            Item = 2
        }
        #endregion

        /// <summary>
        /// _isEnable is set by SetUpText; when it is false the click does nothing and the dialog
        /// stays open.
        /// </summary>
        public void OnOKButtom()
        {
            if (_isEnable)
            {
                Dictionary<int, MallTable> _mallTable = BaseData<int, MallTable>.Data;
                int reqNum = _numOfItem;
                int reqCost = -1;
                // The currency is read from the MallTable row with the entry's id; if that id is
                // missing, the dictionary lookup throws.
                CurrencyType substituteCurrencyType = (CurrencyType)_mallTable[_kakinData.ID].CurrencyType;
                // Example: a Gacha page paid in CoinPoint sends code 2, and a currency outside the
                // enum such as 50 sends 4. Item pages send 5 only for Diamond; any other case
                // keeps -1 and nothing is sent.
                if (_kakinData.Page == (int)PageType.Gacha)
                {
                    switch (substituteCurrencyType)
                    {
                        case CurrencyType.Diamond:
                            reqCost = 1;
                            break;
                        case CurrencyType.CoinPoint:
                            reqCost = 2;
                            break;
                        case CurrencyType.Free:
                            reqCost = 3;
                            break;
                        default:
                            reqCost = 4;
                            break;
                    }
                }
                else if (_kakinData.Page == (int)PageType.Item &&
                    substituteCurrencyType == CurrencyType.Diamond)
                {
                    reqCost = 5;
                }

                if (reqCost > -1)
                {
                    _req[0] = reqCost;
                    _req[1] = MallTable.Version;
                    _req[2] = _kakinData.ID;
                    _req[3] = reqNum;

                    LitJson.JsonData jsonData = new LitJson.JsonData();
                    OBDATEC.ClientPlugin.PlayerInfo playerInfo = MainPlayerInfoComponent.Current.Info as OBDATEC.ClientPlugin.PlayerInfo;
                    playerInfo.SendRPC(12, new object[] { 39, _req, jsonData.ToJson() });
                }
                else
                {
                    Debug.LogError("[KakinDoubleBtn.OnOKButtom] req is null. GameObject : " + gameObject.name);
                }
                // The panels and the dialog close whether or not a request was sent.
                CloseAllInfos();
                gameObject.SetActive(false);
            }

        }

        public void OnCancelButtom()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Order matters: SetUpText computes _needOfMoney, which SetUpInfo reads.
        /// </summary>
        public void SetUp(OBDATEC.ClientPlugin.MallTableList kakinData, int itemCount)
        {
            _kakinData = kakinData;
            _numOfItem = itemCount;
            SetUpText();
            SetUpInfo();
            gameObject.SetActive(true);
        }

        private void SetUpText()
        {
            KakinInfos[0].Labels[0].text = Localization.Get(_kakunin);
            KakinInfos[0].Labels[1].text = string.Format(Localization.Get("652"), Localization.Get(_kakinData.GoodsNameID));

            // A positive sale price replaces the regular price; with a sale price of 80, a regular
            // price of 100 and quantity 3, the price is 240.
            if (_kakinData.CurrencyValueSales > 0)
            {
                _needOfMoney = _kakinData.CurrencyValueSales * _numOfItem;
            }
            else
            {
                _needOfMoney = _kakinData.CurrencyValue * _numOfItem;
            }

            if ((int)_kakinData.CurrencyType == (int)CurrencyType.Diamond)
            {
                _spriteName = _diamondSpriteName;
                _ownOfMoney = BasePlayerInfoMediator<MainUIMediator>.Instance.Diamond;
            }
            else if ((int)_kakinData.CurrencyType == (int)CurrencyType.CoinPoint)
            {
                _spriteName = _coinSpriteName;
                _ownOfMoney = BasePlayerInfoMediator<MainUIMediator>.Instance.Money;
            }
            else if ((int)_kakinData.CurrencyType == (int)CurrencyType.Free)
            {
                // For Free, _ownOfMoney is not assigned here and keeps its previous value, which
                // is 0 on first use.
                _spriteName = _diamondSpriteName;
            }
            else if ((int)_kakinData.CurrencyType == _substituteCurrencyType)
            {
                // Currency 50 pays with an item: the balance is the owned count of SubstituteItem
                // and the price is SubstituteCount times the quantity. The sprite is N plus that
                // item's IconID.
                _ownOfMoney = BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(_kakinData.SubstituteItem, ItemFilterType.All);
                _needOfMoney = _kakinData.SubstituteCount * _numOfItem;
                _spriteName = "N" + BaseData<string, Icontable>.Data[_kakinData.SubstituteItem.ToString()].IconID;
            }


            // An equal balance counts as enough. _isEnable is set inside the loops, so with an
            // empty ButtomDisableObj it keeps its previous value.
            if (_needOfMoney <= _ownOfMoney)
            {
                KakinInfos[0].Labels[2].text = _needOfMoney.ToString();
                KakinInfos[0].Labels[4].text = Localization.Get("656");
                foreach (GameObject go in ButtomDisableObj)
                {
                    go.SetActive(false);
                    _isEnable = true;
                }
            }
            else
            {
                // Wraps the price and the label in NGUI colour markup when the balance is short.
                KakinInfos[0].Labels[2].text = "[DC0300]" + _needOfMoney.ToString() + "[-]";
                KakinInfos[0].Labels[4].text = "[DC0300]" + Localization.Get("656") + "[-]";
                foreach (GameObject go in ButtomDisableObj)
                {
                    go.SetActive(true);
                    _isEnable = false;
                }
            }

            KakinInfos[0].Labels[3].text = _ownOfMoney.ToString();
            KakinInfos[0].Sprites[0].spriteName = _spriteName;
            KakinInfos[0].Sprites[1].spriteName = _spriteName;
        }

        private void SetUpInfo()
        {
            CloseAllInfos();
            // Info01Table is shown only for a nonzero price.
            if (_needOfMoney != 0)
            {
                Info01Table.SetActive(true);
            }
            else
            {
                Info01Table.SetActive(false);
            }
            KakinInfos[0].gameObject.SetActive(true);
        }

        private void CloseAllInfos()
        {
            // Hides every panel; SetUpInfo then shows only the first one again.
            for (int i = 0; i < KakinInfos.Length; i++)
            {
                KakinInfos[i].gameObject.SetActive(false);
            }
        }
    }
}
