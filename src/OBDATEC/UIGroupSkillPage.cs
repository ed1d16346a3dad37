/*
 * Declares an empty UIGroup subclass with no members of its own.
 */
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;

namespace OBDATEC
{
	public class UIGroupSkillPage : UIGroup
	{
	}
}
