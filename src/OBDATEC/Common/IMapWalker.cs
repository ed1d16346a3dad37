/*
 * Movement stepping on a map: update the target, and compute the next position from speed and
 * time.
 */
using UnityEngine;

namespace OBDATEC.Common
{
	#region IMapWalker
	public interface IMapWalker
	{
		void UpdateTarget(Vector3 curPos, Vector3 tarPos);

		Vector3 GetNextPos(Vector3 curPos, Vector3 tarPos, float speed, float time);
	}
	#endregion
}
