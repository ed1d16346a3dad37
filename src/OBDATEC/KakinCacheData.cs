/*
 * Holds one purchase record (product ID, data, price, device type) and turns it into a dictionary
 * string with NormalDictCodec and back again. The string constructor reads the same four keys that
 * ToStringData writes; if any key is missing, KeyNotFoundException is thrown.
 */
using UnityEngine;
using System.Collections.Generic;
using OBDATEC.Protocol;

namespace OBDATEC
{
	public class KakinCacheData
	{
		public string ProductID;
		public string Data;
		public string Price;
		public int DeviceType;
		
		public KakinCacheData(string productID, string data, string price, int deviceType)
		{
			this.Data = data;
			this.Price = price;
			this.DeviceType = deviceType;
			this.ProductID = productID;
		}
		
		public KakinCacheData(string dicString)
		{
			Dictionary<string, object> info = new Dictionary<string, object>();
			info = NormalDictCodec.Decode(dicString);
			this.Data = info["Data"].ToString();
			this.Price = info["Price"].ToString();
			// DeviceType is stored as a number and read back through its text form.
			this.DeviceType = int.Parse(info["DeviceType"].ToString());
			this.ProductID = info["ProductID"].ToString();
		}
		
		public string ToStringData()
		{
			Dictionary<string, object> info = new Dictionary<string, object>();
			info["Data"] = this.Data;
			info["Price"] = this.Price;
			info["DeviceType"] = DeviceType;
			info["ProductID"] = ProductID;
			return NormalDictCodec.Encode(info);
		}	
	}
}
