/*
 * Fills one row of an infinite scrolling mail list from a mail record dictionary and lets the
 * player take the attached item or currency. Init unpacks the record and decodes its item data,
 * then runs SetTitle, SetContent, SetItemIcon, SetSpanDataDict and SetPostTime in that order. The
 * last two share the static _spanDataDict, so the span must be written before the post time reads
 * it. An attachment counts as an item when its id is a key of the Icontable data; anything else is
 * treated as currency described by money_type and money_value.
 */
namespace OBDATEC
{
    using System;
    using System.Collections.Generic;
    using Zenlebex.Framework.Logging;
    using UnityEngine;
    using OBDATEC.ClientPlugin;
    using OBDATEC.Common;
    using OBDATEC.Protocol;

    public class UIMailBehavior : InfiniteItemBehavior
    {
        public UILabel MailContents;
        public UILabel MailTitle;
        public UILabel MailPostTime;
        public UILabel MailGetItemButtonText;
        public UISprite MailItemIcon;
        /// <summary>
        /// Maps span index 0 to 3 (days, hours, minutes, seconds, as filled in SetSpanDataDict) to
        /// the localization key for that unit.
        /// </summary>
        private static Dictionary<int, string> _localizeTimeDict;
        /// <summary>
        /// Shared by all rows and rebuilt by every Init, so it only holds the span of the row that
        /// was initialised last.
        /// </summary>
        private static Dictionary<int, int> _spanDataDict;
        private Dictionary<string, object> _itemDataDict;
        private Dictionary<string, object> _mailDataDict;
        private PlayerInfo _info;
        private long[] _mailGuidGroup;
        private long _mailPostTime;
        private int _mailGuid;
        private int _mailItemID;
        private string _mailItemData;
        private string _mailTitle;
        private string _mailContents;
        private DateTime _postTime;
        private DateTime _curTime;
        private TimeSpan _span;
        private int _breakIndex;

        static UIMailBehavior()
        {
            Dictionary<int, string> timeKeys = new Dictionary<int, string>();
            timeKeys.Add(0, "474");
            timeKeys.Add(1, "475");
            timeKeys.Add(2, "476");
            timeKeys.Add(3, "477");
            _localizeTimeDict = timeKeys;
            _spanDataDict = new Dictionary<int, int>();
        }

        /// <summary>
        /// Builds the title, amount and currency type for this attachment and forwards them, with
        /// the guid array, item id and row index, to MainUIMediator's take handler. An attachment
        /// that is neither an item nor carries money_type sends nothing.
        /// </summary>
        public void GetMailItem()
        {
            Dictionary<string, object> itemDataDict = this._itemDataDict;
            string key = this._mailItemID.ToString();
            string stack = string.Empty;
            // The amount comes from stack for ids in the Icontable data and from money_value
            // otherwise.
            if (BaseData<string, Icontable>.Data.ContainsKey(key))
            {
                stack = itemDataDict["stack"].ToString();
            }
            else
            {
                stack = itemDataDict["money_value"].ToString();
            }

            string itemTitle = string.Empty;

            // The lambda captures itemTitle as a variable, so the title assigned in each branch
            // below is the one the handler receives.
            Action<string> action = delegate(string type)
            {
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnMailTakeBtnClicked(this._mailGuidGroup, new string[] { itemTitle, stack, type }, this._mailItemID, base.ItemDataIndex);
            };
            if (ItemDataUtility.IsItem(key))
            {
                itemTitle = Localization.Get("N" + key);
                action(string.Empty);
            }
            else if (itemDataDict.ContainsKey("money_type"))
            {
                string moneyType = itemDataDict["money_type"].ToString();
                if (!UIAccumulateBaseHelper.IsContainKey(UIAccumulateBaseHelper.CheckType.KeyToLocalizeIDDict, moneyType))
                {
                    itemTitle = string.Empty;
                    // A currency key with no localization mapping still sends the request, with an
                    // empty title and type.
                    action(string.Empty);
                }
                else
                {
                    itemTitle = Localization.Get(UIAccumulateBaseHelper.GetLocalizeID(moneyType));
                    action(moneyType);
                }
            }
        }

        /// <summary>
        /// The unboxing casts need each record value to be boxed as exactly the stated type (long
        /// for time_stamp, int for mail_guid and item_id); any other boxed type throws
        /// InvalidCastException.
        /// </summary>
        public override void Init(object data)
        {
            this._info = MainPlayerInfoComponent.Current.Info as PlayerInfo;
            this._mailDataDict = (Dictionary<string, object>)data;
            this._mailPostTime = (long)this._mailDataDict["time_stamp"];
            this._mailGuid = (int)this._mailDataDict["mail_guid"];
            this._mailItemID = (int)this._mailDataDict["item_id"];
            this._mailItemData = (string)this._mailDataDict["item_data"];
            this._mailTitle = (string)this._mailDataDict["title"];
            this._mailContents = (string)this._mailDataDict["message"];
            this._mailGuidGroup = new long[] { this._mailGuid };
            this._itemDataDict = NormalDictCodec.Decode(this._mailItemData);
            // time_stamp is read as DateTime ticks (100-nanosecond units counted from year 1) and
            // compared with local DateTime.Now.
            this._postTime = new DateTime(this._mailPostTime);
            this._curTime = DateTime.Now;
            this.SetTitle();
            this.SetContent();
            this.SetItemIcon();
            this.SetSpanDataDict();
            this.SetPostTime();
            this.MailGetItemButtonText.text = Localization.Get("680");
        }

        /// <summary>
        /// The message is either plain text or 'prefix:key,arg1,arg2'; the part before the first
        /// colon and anything after a second colon are ignored. For 'm:101' the localized format
        /// for 101 gets the localized title as its only argument. For 'm:101,5,Bob' it gets "5" and
        /// "Bob" as {0} and {1}. Any exception is logged and leaves the label empty.
        /// </summary>
        private void SetContent()
        {
            try
            {
                string[] mailContentGroup = this._mailContents.Split(new char[] { ':' });
                if (mailContentGroup.Length <= 1)
                {
                    this.MailContents.text = this._mailContents;
                }
                else
                {
                    string[] parameterGroup = mailContentGroup[1].Split(new char[] { ',' });
                    if (parameterGroup.Length <= 1)
                    {
                        this.MailContents.text = string.Format(Localization.Get(parameterGroup[0]), Localization.Get(this._mailTitle));
                    }
                    else
                    {
                        string[] textGroup = new string[parameterGroup.Length - 1];
                        for (int index = 1; index < parameterGroup.Length; index++)
                        {
                            textGroup[index - 1] = parameterGroup[index];
                        }
                        // The string[] converts to the params object[] itself, so each entry
                        // becomes a separate format argument rather than one array argument.
                        this.MailContents.text = string.Format(Localization.Get(parameterGroup[0]), textGroup);
                    }
                }
            }
            catch (Exception e)
            {
                CommonLogger.Error("[UIMailBehavior.SetContent] Exceptions Occur [" + e.Message + "]");
                this.MailContents.text = string.Empty;
            }
        }

        /// <summary>
        /// Items use their own Icontable icon. Currencies map money_type to a coin index and use
        /// that index's icon when one exists. Both paths set the sprite name before loading its
        /// atlas through UIAtlasLoader.
        /// </summary>
        private void SetItemIcon()
        {
            if (BaseData<string, Icontable>.Data.ContainsKey(this._mailItemID.ToString()))
            {
                this.MailItemIcon.spriteName = BaseData<string, Icontable>.Data[this._mailItemID.ToString()].IconID;

                UIAtlasLoader.LoadAtlas(this._mailItemID, this.MailItemIcon, this);
            }
            else
            {
                string moneyType = this._itemDataDict["money_type"].ToString();
                if (!UIAccumulateBaseHelper.IsContainKey(UIAccumulateBaseHelper.CheckType.KeyToCoinTypeIndex, moneyType))
                {
                    this.MailItemIcon.spriteName = string.Empty;
                }
                else
                {
                    int coinIndex = UIAccumulateBaseHelper.GetCoinIndex(moneyType);
                    if (!BaseData<string, Icontable>.Data.ContainsKey(coinIndex.ToString()))
                    {
                        this.MailItemIcon.spriteName = string.Empty;
                    }
                    else
                    {
                        this.MailItemIcon.spriteName = BaseData<string, Icontable>.Data[coinIndex.ToString()].IconID;

                        UIAtlasLoader.LoadAtlas(coinIndex, this.MailItemIcon, this);
                    }
                }
            }
        }

        /// <summary>
        /// Picks the first of days, hours, minutes and seconds that is above zero. A span of 0
        /// days, 3 hours, 20 minutes shows 3 with the hour unit; 2 days, 5 hours shows 2 with the
        /// day unit. If all four are zero, _breakIndex keeps its previous value, which is 0 on a
        /// fresh row.
        /// </summary>
        private void SetPostTime()
        {
            for (int i = 0; i < 4; i++)
            {
                if (_spanDataDict[i] > 0)
                {
                    this._breakIndex = i;
                    break;
                }
            }
            this.MailPostTime.text = _spanDataDict[this._breakIndex] + Localization.Get(_localizeTimeDict[this._breakIndex]) + Localization.Get("761");
        }

        private void SetSpanDataDict()
        {
            // Days is the whole-day count; Hours, Minutes and Seconds are the remaining components
            // (0-23, 0-59, 0-59), not totals.
            this._span = this._curTime - this._postTime;
            // Clear comes before Add because Add throws on keys left over from the previous row.
            _spanDataDict.Clear();
            _spanDataDict.Add(0, this._span.Days);
            _spanDataDict.Add(1, this._span.Hours);
            _spanDataDict.Add(2, this._span.Minutes);
            _spanDataDict.Add(3, this._span.Seconds);
        }

        private void SetTitle()
        {
            if (BaseData<string, Icontable>.Data.ContainsKey(this._mailItemID.ToString()))
            {
                // The stack value is unboxed here, so it must be stored as an int, while
                // GetMailItem only reads it through ToString.
                this.MailTitle.text = Localization.Get("N" + this._mailItemID) + " X " + ((int)this._itemDataDict["stack"]).ToString();
            }
            else
            {
                string moneyType = this._itemDataDict["money_type"].ToString();
                string localizeID = string.Empty;
                if (!UIAccumulateBaseHelper.IsContainKey(UIAccumulateBaseHelper.CheckType.KeyToLocalizeIDDict, moneyType))
                {
                    this.MailTitle.text = localizeID;
                }
                else
                {
                    localizeID = UIAccumulateBaseHelper.GetLocalizeID(moneyType);
                    this.MailTitle.text = Localization.Get(localizeID) + " X " + this._itemDataDict["money_value"].ToString();
                }
            }
        }
    }
}
