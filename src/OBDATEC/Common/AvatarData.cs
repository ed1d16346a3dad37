/*
 * Plain data record for one avatar or equipment entry. All its fields are public and mutable, and
 * it defines no parsing or other behaviour.
 */
namespace OBDATEC.Common
{
	public class AvatarData
	{
		public int PrefabID;
		public int SelectType;
		public int Gender;
		public int ActionStyleID;
		public int Career;
		public string EquipStringPos;
		public int EquipPos;
		public string EquipName;
		public int CurrencyType;
		public int CurrencyValue;
		public int DecomposeNum;
		public int Quality;
		public int IsJumpsuit;
		public int IsHairLink;
		public int ModelID;
		public int FilterValue;
		public int EnchantID;
		public int EnchantLV;
	}

}
