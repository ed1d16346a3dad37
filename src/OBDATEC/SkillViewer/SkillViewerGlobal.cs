/*
 * Gender and track-shape enumerations for the skill viewer.
 */
using UnityEngine;

namespace OBDATEC.SkillViewer
{
	public enum GenderEnum
	{
		Female = 0,
		Male = 1,
	}
	
	public enum TrackType
	{
		Line,
		Arc,
	}
}
