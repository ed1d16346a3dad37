using OBDATEC.Common;

namespace OBDATEC.ClientPlugin
{
	/// <summary>
	/// One buff on one character. It hooks RemoveAffect to the character's removed event so the
	/// buff ends with the character, and unhooks it when the buff is removed.
	/// </summary>
	public sealed class BuffInfo : BaseBuff
	{
		private BuffMainData _data;
		private ICharacterBase _character;
		
		private bool _isRemoveable;
		
		
		public BuffInfo(BuffMainData data, ICharacterBase character)
		{
			_data = data;
			_character = character;
			_character.AddRemovedEvent(RemoveAffect);
			
			_isRemoveable = false;
		}
		
		/// <summary>
		/// Get buff id
		/// </summary>
		public int BuffID {
			get{
				// These properties parse BuffData on every access; a non-numeric field throws.
				return int.Parse(_data.BuffData[(int)BuffMainDataParam.ID]);
			}
		}
		
		/// <summary>
		/// Get buff family id
		/// </summary>
		/// <value>
		/// The family I.
		/// </value>
		public int FamilyID {
			get{
				return int.Parse(_data.BuffData[(int)BuffMainDataParam.FamilyID]);
			}
		}
		
		/// <summary>
		/// Get buff level.
		/// </summary>
		/// <value>
		/// The buff level.
		/// </value>
		public int BuffLevel {
			get{
				return int.Parse(_data.BuffData[(int)BuffMainDataParam.Level]);
			}
		}
		
		/// <summary>
		/// Get buff group id.
		/// </summary>
		/// <value>
		/// The group I.
		/// </value>
		public int GroupID {
			get{
				return int.Parse(_data.BuffData[(int)BuffMainDataParam.CheckGroupID]);
			}
		}

		public string Name {
			get{
				return _data.BuffData[(int)BuffMainDataParam.Name];
			}
		}
		
		public string Tip {
			get{
				return _data.BuffData[(int)BuffMainDataParam.Introduction];
			}
		}
		
		
		
		public override void Affect()
		{
			base.Affect();
		}
		
		public override void RemoveAffect()
		{
			base.RemoveAffect();
			// Set after the components' RemoveAffect has run.
			_isRemoveable = true;
			_character.RemoveRemovedEvent(RemoveAffect);
			
			//最愛SAVIOR
			foreach (int id in SaviorModData.BuffData)
			{
				if (_data.ID == id && UITeamMemberController.Instance != null)
				{
					UITeamMemberController.Instance.SetSavior(_character as PlayerInfo, false);
				}
			}
		}
		
		public bool IsRemoveable()
		{
			return _isRemoveable;
		}
	}
}
