/*
 * Field positions for a face or hair model record, and its two kinds.
 */
using System;

namespace OBDATEC.Common
{
	public enum CharFaceHairDataIndex
	{
		ModelID,
		Name,
		Gender,
		Type,
	}

	public enum FaceHairType
	{
		Face = 1,
		Hair = 2,
	}
}
