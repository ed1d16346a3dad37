namespace OBDATEC.Common {
	using System;

	/*
	DB field name               DB filed tyle   Description
	ID                          int(11)         角色ID，=角色状态表ID
	Level                       int(11)         角色等级
	P_PLAYER_AP_ACCUMULATION    int(11)         光能
	N_PLAYER_AP_ACCUMULATION    int(11)         暗能
	CombatSkill                 int(11)         战斗经验（技能经验）
	P_VITALITY_BOUNDARY_VALUE   int(11)         光能活力值
	N_VITALITY_BOUNDARY_VALUE   int(11)         暗能活力值
	Savior                      int(11)         救世经验
	Trainer                     int(11)         传授经验
	Memory                      int(11)         内存
	 */
	public enum PlayerExpDataIndex : byte {
		/// <summary>
		/// Values are fixed positions that start at 2 and run without gaps to 9, with no member for
		/// 0 or 1. The byte base keeps each value one byte wide.
		/// </summary>
		Level = 2,
		Light = 3,
		Dark = 4,
		CombatSkill = 5,
		Vitality = 6,
		Savior = 7,
		Tutor = 8,
		Memory = 9,
	}
}
