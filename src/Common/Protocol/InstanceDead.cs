/*
 * Defines a single negative code, AllBossDeadOrTerminal, equal to -1.
 */
using Protocol;

namespace Common.Protocol
{
	public enum InstanceDead
	{
		AllBossDeadOrTerminal = -1,
	}
}
