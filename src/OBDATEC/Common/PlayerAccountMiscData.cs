/*
 * Holds per-account buy records and the default account misc settings. AccountBuyRecordData
 * round-trips through a string: ToString encodes the count and both times, with each DateTime
 * stored as a ToBinary long. The string constructor decodes them back with FromBinary.
 * PlayerAccountMiscKey names the account misc keys and fills any absent ones from DefaultDict.
 */
using OBDATEC.Protocol;
using System;
using System.Collections.Generic;

namespace OBDATEC.Common
{
	public class AccountBuyRecordData
	{
		public int BuyCount = 0;
		public DateTime LastBuyTime = System.DateTime.MinValue;
		public DateTime LimitTime = System.DateTime.MaxValue;

		public AccountBuyRecordData()
		{
			BuyCount = 0;
			LastBuyTime = System.DateTime.MinValue;
			LimitTime = System.DateTime.MaxValue;
		}

		/// <summary>
		/// LimitTime stays at its field initializer value, DateTime.MaxValue.
		/// </summary>
		public AccountBuyRecordData(int count, DateTime time)
		{
			BuyCount = count;
			LastBuyTime = time;
		}

		public AccountBuyRecordData(int count, DateTime time, DateTime limitTime)
		{
			BuyCount = count;
			LastBuyTime = time;
			LimitTime = limitTime;
		}

		public AccountBuyRecordData(string stringData)
		{
			Dictionary<string, object> dataDict = NormalDictCodec.Decode(stringData) as Dictionary<string, object>;
			// The unboxing cast needs the decoded value to be a boxed int, and BuyCount must be
			// present, otherwise this throws. The two time keys are optional.
			BuyCount = (int)dataDict["BuyCount"];
			
			// A record without LastBuyTime gets DateTime.MinValue, and one without LimitTime gets
			// DateTime.MaxValue.
			if(dataDict.ContainsKey("LastBuyTime"))
			{
				LastBuyTime = System.DateTime.FromBinary(TypeConverter.GetJsonLong(dataDict["LastBuyTime"]));
			}
			else
			{
				dataDict.Add("LastBuyTime",System.DateTime.Now);
				LastBuyTime = System.DateTime.MinValue;
			}

			if(dataDict.ContainsKey("LimitTime"))
			{
				LimitTime = System.DateTime.FromBinary(TypeConverter.GetJsonLong(dataDict["LimitTime"]));
			}
			else
			{
				dataDict.Add("LimitTime",System.DateTime.MaxValue);
				LimitTime = System.DateTime.MaxValue;
			}
		}
		public override string ToString()
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["BuyCount"] =  BuyCount;
			data["LastBuyTime"] = LastBuyTime.ToBinary();
			data["LimitTime"] = LimitTime.ToBinary();
			return NormalDictCodec.Encode(data);
		}
	}
	public class PlayerAccountMiscKey
	{
		public const string ExtraRoleNum = "RolesColumn";
		public const string PendingMsg = "PendingMsg";
		public const string LastLoginRewardTime = "LastLoginRewardTime";
		public const string LoginRewardDays = "LoginRewardDays";
		public const string IsDoneTutorial = "IsDoneTutorial";
		public const string AccountGachaData = "AccountGachaData";
		public const string AccountKakinData = "AccountKakinData";
		public const string AccountRateApplication = "AccountRateApplication";

		public static Dictionary<string, object> DefaultDict = new Dictionary<string, object>()
		{
			{ExtraRoleNum,0},
			{PendingMsg,""},
			{LastLoginRewardTime,DateTime.MinValue.ToBinary()},
			{LoginRewardDays,0},
			{IsDoneTutorial,0},
			{AccountGachaData,""},
			{AccountKakinData,""},
			{AccountRateApplication,0}
		};

		/// <summary>
		/// Adds each default key that srcDict lacks and returns how many were added, leaving
		/// existing values unchanged. A dictionary holding only PendingMsg gets the other seven
		/// keys and the method returns 7.
		/// </summary>
		public static int UpdateDataDict(Dictionary<string, object> srcDict)
		{
			int count = 0;
			foreach(KeyValuePair<string, object> kv in DefaultDict)
			{
				string key = kv.Key;
				object value = kv.Value;
				if(false == srcDict.ContainsKey(key))
				{
					srcDict[key] = value;
					count++;
				}
			}
			return count;
		}
	}

}
