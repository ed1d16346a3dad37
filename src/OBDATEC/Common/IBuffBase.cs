/*
 * Contract for a buff that holds component buffs, applies and removes effects, ticks, and answers
 * state checks.
 */
using OBDATEC.Common;

namespace OBDATEC.Common
{
	public interface IBuffBase
	{
		void AddComponent(IBuffBase component);
		void Affect();
		void RemoveAffect();
		void IntervalAffect();
		int BuffProcessType(CheckBuffType type);
		void Update(float deltaTime);
		/// <summary>
		/// Returns IBuffBase, not T, so callers must cast the result to reach T's members.
		/// </summary>
		IBuffBase GetInfo<T>() where T : IBuffBase;
	}
}
