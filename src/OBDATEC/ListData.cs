/*
 * Plain field holder: a channel byte and three strings named for talker, target and message; it
 * has no methods.
 */
#region

using System;
using Framework.ForDisplay;
using Zenlebex.Framework;
using UnityEngine;
using OBDATEC.Common;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;
using Object = UnityEngine.Object;

#endregion

namespace OBDATEC
{
		public class ListData 
		{
				public byte Channel;
				public string Talker;
				public string TarName;
				public string TalkString;
		}
}
