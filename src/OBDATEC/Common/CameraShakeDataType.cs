/*
 * Field positions 0–6 of a camera shake record; CameraShakeDataCount, 7, is the field total.
 */
using UnityEngine;

namespace OBDATEC.Common
{
	public enum CameraShakeDataType
	{

		CameraShakeID = 0,
		ShakeDecay = 1,
		ShakeIntensity = 2,
		ShakeRotaX = 3,
		ShakeRotaY = 4,
		ShakeRotaZ = 5,
		ShakePriority = 6,

		CameraShakeDataCount = 7,
	}
}
