/*
 * Invite kinds, interactive reward kinds with Count 3 as their total, and reply codes 0–5 for an
 * invitation.
 */
using System;

namespace OBDATEC.Common
{
	public enum InviteType
	{
		Team = 0,
		Trade = 1,
		Friend = 2,
		Guild = 3,
	}

	public enum InteractiveReceiveRewardType
	{
		Money = 0,
		Memory = 1,
		Item = 2,

		Count,
	}

	public enum InviteReplyType
	{
		Yes = 0,
		No = 1,
		Busy = 2,
		BlackList = 3,
		BaggageIsFull = 4,
		TargetInOtherTeam = 5,
	}

}
