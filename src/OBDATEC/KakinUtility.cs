/*
 * Shows a purchase confirmation dialog for the mall item held in the static KakinData and, on
 * confirmation, sends the purchase request. DoubleButtonSetUp computes the cost and the player's
 * holding in the item's currency and stores the quantity in a static field. It then gives
 * InputBaseController a callback: OKButtonToDiamondList when diamonds fall short, otherwise
 * OKButton. OKButton maps page and currency to a type code, records the spend with
 * MetapsController, and sends an RPC carrying that code, the table version, the item ID and the
 * quantity. KakinData and the quantity are shared statics, so setup must run before the callback.
 */
using UnityEngine;
using Zenlebex.Framework.SyncEntityFramework;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
    using LitJson;

    /// <summary>
    /// 課金　ポップアップで購入を確認をつける
    /// 　UIButtonのコンポーネントに記述の必要あり
    ///  MVのアイテム購入ボタン（土台）から呼出して表示させる
    /// </summary>
    public class KakinUtility : MonoBehaviour
    {
        private const string _kakunin = "666";    /// <summary> ローカライズ　「本当に購入しますか？」 </summary>
        /// <summary>
        /// Set from outside before DoubleButtonSetUp; while it is null, setup does nothing.
        /// </summary>
        public static MallTableList KakinData;    /// <summary> 課金情報 </summary>

        /// <summary>
        /// Written by DoubleButtonSetUp and read when OK is pressed, so a second setup before
        /// confirming replaces the quantity that is bought.
        /// </summary>
        private static int _roundCount = 0;

        /// <summary>
        /// 　購入確認ボタン生成と表示
        /// 　コンポーネントに記述してバトンタッチ
        /// </summary>
        /// <param name="mono"></param>
        /// <param name="roundCount"></param>
        public static void DoubleButtonSetUp(MonoBehaviour mono, int roundCount)
        {
            if (KakinData == null)
            { return; }


            _roundCount = roundCount;

            InputKakinInfo kakinInfo = new InputKakinInfo();

            kakinInfo.Title = Localization.Get(_kakunin);    //@本当に購入しますか           

            kakinInfo.BuyItemCount = roundCount;

            kakinInfo.KakinData = KakinData;

            // A positive sale price wins over the list price: sale 0, price 50 and roundCount 3
            // give a cost of 150.
            if (KakinData.CurrencyValueSales > 0)
            {
                kakinInfo.CostValue = KakinData.CurrencyValueSales * roundCount;
            }
            else
            {
                kakinInfo.CostValue = KakinData.CurrencyValue * roundCount;
            }
            
            kakinInfo.CurrencyID = (int)KakinData.CurrencyType;
			
            // Only these four currencies set OwnValue; for any other type it keeps the value the
            // new InputKakinInfo started with.
            if (KakinData.CurrencyType == PlayerAccumulatePropBase.CoinType.Diamond)
            {
                kakinInfo.OwnValue = BasePlayerInfoMediator<MainUIMediator>.Instance.Diamond;//@所持数量表示
            }
            else if (KakinData.CurrencyType == PlayerAccumulatePropBase.CoinType.GameCoin)
            {
                kakinInfo.OwnValue = BasePlayerInfoMediator<MainUIMediator>.Instance.Money;
            }
            else if (KakinData.CurrencyType == PlayerAccumulatePropBase.CoinType.ArenaPoint)
            {
                kakinInfo.OwnValue = BasePlayerInfoMediator<MainUIMediator>.Instance.Exchange;
            }
            else if (KakinData.CurrencyType == PlayerAccumulatePropBase.CoinType.DailyPoint)
            {
                // Daily points are paid with a substitute item: the holding is the container count
                // of that item, and the cost becomes SubstituteCount times the quantity, replacing
                // the price set above.
                kakinInfo.OwnValue = BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(KakinData.SubstituteItem, ItemFilterType.All);
                kakinInfo.CostValue = KakinData.SubstituteCount * roundCount;
            }


            // Only diamonds are checked for a shortfall: a cost of 150 against 100 owned sends OK
            // to the diamond menu instead of a purchase, while other currencies get the buying
            // callback.
            if (KakinData.CurrencyType == PlayerAccumulatePropBase.CoinType.Diamond && kakinInfo.CostValue > kakinInfo.OwnValue)
            {

                kakinInfo.Context = Localization.Get("657");
                InputBaseController.Init(mono, kakinInfo, OKButtonToDiamondList, null, InputBaseController.ControllerType.KakinCheck);
            }
            else
            {
                InputBaseController.Init(mono, kakinInfo, OKButton, null, InputBaseController.ControllerType.KakinCheck);
            }
        }

        /// <summary>
        /// メニューで表示されたOKボタンをクリックした時の挙動
        /// </summary>
        /// <param name="str">外部参照</param>
        public static void OKButton(string str)
        {
            

            // The currency type is read again from the MallTable entry for KakinData.ID instead of
            // being taken from KakinData itself.
            var dicT = BaseData<int, MallTable>.Data;

            int rankCount = _roundCount;
            int metapsType = -1;
            PlayerAccumulatePropBase.CoinType coinType = dicT[KakinData.ID].CurrencyType;
            // Page 1 maps each currency to a code, with any unlisted currency giving 4. Page 2
            // gives code 5 only for diamonds, and every other case keeps -1.
            if (KakinData.Page == 1)
            {
                switch (coinType)
                {
                    case PlayerAccumulatePropBase.CoinType.Diamond:
                        metapsType = 1;
                        break;
                    case PlayerAccumulatePropBase.CoinType.GameCoin:
                        metapsType = 2;
                        break;
                    case PlayerAccumulatePropBase.CoinType.Energy:
                        metapsType = 3;
                        break;
                    case PlayerAccumulatePropBase.CoinType.ArenaPoint:
                        metapsType = 6;
                        break;
                    default:
                        metapsType = 4;
                        break;
                }
            }
            else if (KakinData.Page == 2 &&
                    coinType == PlayerAccumulatePropBase.CoinType.Diamond)
            {
                metapsType = 5;
            }
            // A code of -1 skips both tracking and the request and only logs an error.
            if (metapsType > -1)
            {
                // Request parameters go in a fixed order: type code, MallTable.Version, mall item
                // ID, quantity.
                long[] aryParams =
                {
                    metapsType,
                    MallTable.Version,
                    KakinData.ID,
                    rankCount
                };
                // The spend is tracked before the request is sent, using the item ID as a string
                // and the quantity.
                MetapsController.Instance.AddTrackSpend(MetapsController.SpendCategory.Item, KakinData.ID.ToString(), rankCount);
                JsonData _jsonData = new JsonData();
                // The player info is cast to its sync entity base to reach SendRPC, and the last
                // argument is a freshly created JsonData serialized with ToJson.
                PlayerInfo playerInfo = MainPlayerInfoComponent.Current.Info as PlayerInfo;
                //購入リクエスト
                ((SyncEntityBase<OBDATEC.Protocol.EntityBase.PlayerInfoBase<ServerPeer, MapView>, ServerPeer, MapView>)playerInfo).SendRPC((byte)12, new object[] { 39, aryParams, _jsonData.ToJson() });
            }
            else
            {
                Debug.LogError("[KakinUtility.OnOKButtom] req is null.");
            }
            
        }

        /// <summary>
        /// 　ゲーム与でダイヤの表示があった場合取りあえず購入なしで
        /// 　ダイヤモンド交換ページに誘導するだけ
        /// </summary>
        /// <param name="str"></param>
        public static void OKButtonToDiamondList(string str)
        {
            // Only opens the diamond menu; nothing is bought, and str is ignored.
            BasePlayerInfoMediator<MainUIMediator>.Instance.OpenDiamondMenu();
        }

        /// <summary>
        /// Boolによる分岐　OKが押された場合
        ///　 
        /// 使用禁止　下の行を使用すること
        /// </summary>
        /// <param name="result"></param>
        public static void OKButton(bool result)
        {
            // A false result does nothing.
            if (result)
            {
                var dicT = BaseData<int, MallTable>.Data;

                int rankCount = _roundCount;
                int metapsType = -1;
                PlayerAccumulatePropBase.CoinType coinType = dicT[KakinData.ID].CurrencyType;
                if (KakinData.Page == 1)
                {
                    // This switch has no ArenaPoint case, so ArenaPoint on page 1 gives code 4
                    // here but 6 in the string overload.
                    switch (coinType)
                    {
                        case PlayerAccumulatePropBase.CoinType.Diamond:
                            metapsType = 1;
                            break;
                        case PlayerAccumulatePropBase.CoinType.GameCoin:
                            metapsType = 2;
                            break;
                        case PlayerAccumulatePropBase.CoinType.Energy:
                            metapsType = 3;
                            break;
                        default:
                            metapsType = 4;
                            break;
                    }
                }
                else if (KakinData.Page == 2 &&
                        coinType == PlayerAccumulatePropBase.CoinType.Diamond)
                {
                    metapsType = 5;
                }
                if (metapsType > -1)
                {
                    long[] aryParams =
                    {
                    metapsType,
                    MallTable.Version,
                    KakinData.ID,
                    rankCount
                };
                    MetapsController.Instance.AddTrackSpend(MetapsController.SpendCategory.Item, KakinData.ID.ToString(), rankCount);
                    JsonData _jsonData = new JsonData();
                    PlayerInfo playerInfo = MainPlayerInfoComponent.Current.Info as PlayerInfo;
                    //購入リクエスト
                    ((SyncEntityBase<OBDATEC.Protocol.EntityBase.PlayerInfoBase<ServerPeer, MapView>, ServerPeer, MapView>)playerInfo).SendRPC((byte)12, new object[] { 39, aryParams, _jsonData.ToJson() });
                }
                else
                {
                    Debug.LogError("[KakinUtility.OnOKButtom] req is null.");
                }
            }
        }

    }

}
