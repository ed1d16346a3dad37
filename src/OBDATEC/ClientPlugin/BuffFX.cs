/*
 * Plays the visual side of a buff on its owner: animations, spawned effects, shader colour, camera
 * effects and hiding of model, name or HP bar, all driven by indexed string columns of the buff's
 * data row. Affect starts these when the buff applies, IntervalAffect replays the per-interval
 * animation and effects, and RemoveAffect plays end effects and reverses the shader, effect,
 * turning-speed and appearance changes. UpdateEffect looks up the owner's object again and
 * reapplies the applied-state effects. Fields carry state between these calls: started effect
 * controllers, the shader controller, the saved turning speed and the hidden renderers.
 */
using Fabric.Core;
using Framework.ForDisplay;
using Zenlebex.Framework;
using UnityEngine;
using OBDATEC.Common;
using OBDATEC.Protocol.EntityBase;

namespace OBDATEC.ClientPlugin
{
	public class BuffFX : BaseBuff
	{
		/// 
		/// Buff specific flag index for UINPCDisplayInfo
		/// 
		public enum AppearenceControlIndex
		{
			/// <summary>
			/// Bit flags combined in column 76 of the buff data; each set bit hides one thing, so 6
			/// (2|4) hides HP bar and name but keeps the model.
			/// </summary>
			NotDisplayModel = 0x1,
			NotDisplayHPBar = 0x2,
			NotDisplayName = 0x4,
		}
		
		/// 
		/// buff data
		/// 
		private BuffMainData _data;

		/// 
		/// owner
		/// 
		private ICharacterBase _info;
		
		/// <summary>
		/// Owner's spawned object found by actor ID; while null, each callback plays only its
		/// animations and skips everything else.
		/// </summary>
		private GameObject _self;
		
		private EffectController _fxcontroller;
		
		private MobShaderController _shader;
		
		/// <summary>
		/// Turning speed saved just before it is zeroed for the three listed buff IDs, and written
		/// back in RemoveAffect.
		/// </summary>
		private float _angularSpeed;
		/// <summary>
		/// Column-14 camera effect, held in this buff's own field rather than the component's
		/// shared CameraEffect slot, so RemoveAffect stops exactly this one.
		/// </summary>
		private EffectController _cameraDuringEffect;
		/// <summary>
		/// These three are cached on first hide so CloseAppearenceControl re-enables the same
		/// objects.
		/// </summary>
		private ShadowProjector _shadowProjector;
		private SkinnedMeshRenderer _meshRenderer;
		private Transform _displayModelRootForPlayer;
		
		
		/// <summary>
		/// The owner's object is looked up only here and in UpdateEffect; if it is not spawned yet,
		/// _self stays null.
		/// </summary>
		public BuffFX(BuffMainData data,ICharacterBase info)
		{
			_data = data;
			_info = info;
			if(Singleton<UnitySpawnContainer>.Instance.GameObjects.ContainsKey(_info.ActorInfoID))
				_self = Singleton<UnitySpawnContainer>.Instance.GameObjects[_info.ActorInfoID];	
		}
		
		public override void Affect()
		{
			base.Affect();
			
			//施放動畫
			if(int.Parse(_data.BuffData[10])!=0)
				_info.ChangeAction(int.Parse(_data.BuffData[10]));
			
			//施放動畫
			if(int.Parse(_data.BuffData[13])!=0)
				_info.ChangeAction(int.Parse(_data.BuffData[13]));
			
			// Animations above run even without a spawned object; every later step needs _self.
			if(_self == null)
				return;
			
			//buff stand
			EffectManager.StartEffect(_self,_data.BuffData[9],1,false);
			
			//buff
			PlayerInfo pInfoInfo_ = _info as PlayerInfo;
			// In PVP, a player owner who is not a teammate gets the RankPVP constant's effect, and
			// below its shader value, instead of the buff's own; mobs and other scenes use column
			// 12.
			if(pInfoInfo_ != null && Singleton<SceneManager>.Instance.CurrentSceneType == SceneType.PVP)
			{
				if(BasePlayerInfoMediator<PVPMediator>.Instance.IsTeammate(pInfoInfo_.PlayerName))
				{
					_fxcontroller = EffectManager.StartEffect(_self,_data.BuffData[12],1,false);
				}
				else
				{
					_fxcontroller = EffectManager.StartEffect(_self,BaseData<string,Constant>.Data["RankPVP"].Value11,1,false);
				}				
			}
			else
			{
				_fxcontroller = EffectManager.StartEffect(_self,_data.BuffData[12],1,false);
			}
			
			_shader = _self.GetComponent<MobShaderController>();
			// Without a shader controller Affect stops here, so colour, turn lock, appearance,
			// camera and special-function steps are all skipped; RemoveAffect copes because it
			// null-checks _shader.
			if(_shader == null)
			{
				Debug.LogError("[BuffFX.Affect] not found MobShaderController. _self: "+_self.gameObject.name, _self.gameObject);
				return;
			}
			
			//change color
			if(int.Parse(_data.BuffData[77])!=0)//default value
			{
				// Column 77 zero leaves the shader alone; otherwise it is the value given to
				// InitShaderFromData, swapped for RankPVP Value10 for non-teammates in PVP.
				if(pInfoInfo_ != null && Singleton<SceneManager>.Instance.CurrentSceneType == SceneType.PVP)
				{
					if(BasePlayerInfoMediator<PVPMediator>.Instance.IsTeammate(pInfoInfo_.PlayerName))
					{
						_shader.InitShaderFromData(int.Parse(_data.BuffData[77]));
					}
					else
					{
						_shader.InitShaderFromData(int.Parse(BaseData<string, Constant>.Data["RankPVP"].Value10));
					}
				}
				else
				{
					_shader.InitShaderFromData(int.Parse(_data.BuffData[77]));
				}
			}
			
			
			// Remaining steps need a PlayerInfoComponent with a non-null Navi.
			var pinfo = _self.GetComponent<PlayerInfoComponent>();
			if(pinfo == null || pinfo.Navi == null) 
				return;
			
			
			//Ghost draw
			if(!ghostDraw(true))
				return;
			
			// The saved speed is what RemoveAffect restores.
			if(_data.ID == 10302110 || _data.ID == 10302120 ||
			   _data.ID == 10420022)
			{
				_angularSpeed = pinfo.Navi.AngularSpeed;
				pinfo.Navi.AngularSpeed = 0;
			}
			
			// Zero means nothing is hidden; any other value is passed on as a flag set.
			int apperanceControlFlagSet = int.Parse(_data.BuffData[76]);
			if (apperanceControlFlagSet != 0) OpenAppearenceControl(apperanceControlFlagSet, pinfo);

			
			// Camera effects run only when a main camera exists and the owner's component is a
			// MainPlayerInfoComponent.
			if(Camera.main != null && pinfo is MainPlayerInfoComponent)
			{
				//during
				if(_data.BuffData[11] != "0")
				{
					// CameraEffect is one slot on the component, shared by every buff on it;
					// starting column 11 stops whatever is there first, so one such effect runs at
					// a time.
					if(pinfo.CameraEffect != null)
						EffectManager.StopEffect(pinfo.CameraEffect);
					pinfo.CameraEffect = EffectManager.StartEffect(Camera.main.gameObject,_data.BuffData[11],1,false);
				}
				
				if(_data.BuffData[14] != "0")
				{
					// The shared slot is stopped here only when column 11 did not already replace
					// it; the column-14 effect then goes to this buff's own field.
					if(pinfo.CameraEffect != null && _data.BuffData[11] == "0")
						EffectManager.StopEffect(pinfo.CameraEffect);
					_cameraDuringEffect = EffectManager.StartEffect(Camera.main.gameObject,_data.BuffData[14],1,false);
				}
			}
			
			if(pinfo is MainPlayerInfoComponent)
			{
				// Reached only after every earlier early return was passed.
				DoBSF206();
			}
		}
		
		/// <summary>
		/// Interval counterpart of Affect using column 16 for animation, 15 for the object effect
		/// and 17 for the camera, which replaces the shared slot like column 11.
		/// </summary>
		public override void IntervalAffect()
		{
			base.IntervalAffect();
			if(int.Parse(_data.BuffData[16])!=0)
				_info.ChangeAction(int.Parse(_data.BuffData[16]));
			
			if(_self == null)
				return;
			
			//buff stand
			EffectManager.StartEffect(_self,_data.BuffData[15],1,false);
			
			var pinfo = _self.GetComponent<PlayerInfoComponent>();
			if(pinfo == null || pinfo.Navi == null) 
				return;
			
			if(Camera.main != null && pinfo is MainPlayerInfoComponent)
			{
				if(_data.BuffData[17] != "0")
				{
					if(pinfo.CameraEffect != null)
						EffectManager.StopEffect(pinfo.CameraEffect);
					pinfo.CameraEffect = EffectManager.StartEffect(Camera.main.gameObject,_data.BuffData[17],1,false);
				}
			}
		}
		
		public override void RemoveAffect()
		{
			base.RemoveAffect();
			if(int.Parse(_data.BuffData[19])!=0)
				_info.ChangeAction(int.Parse(_data.BuffData[19]));
			
			if(_self == null)
				return;
			
			// Restores with the same column-77 value Affect applied; skipped when Affect found no
			// controller.
			if(_shader != null && int.Parse(_data.BuffData[77])!=0)
				_shader.RestoreShaderFromData(int.Parse(_data.BuffData[77]));
			
			EffectManager.StartEffect(_self,_data.BuffData[18],1,false);
			
			// Stops the buff effect from Affect or UpdateEffect; the column-18 end effect was
			// started just before.
			if(_fxcontroller!=null)
				EffectManager.StopEffect(_fxcontroller);
			
			// Same gates as Affect's later steps: no PlayerInfoComponent, no Navi or a failed
			// ghostDraw ends removal here.
			var pinfo = _self.GetComponent<PlayerInfoComponent>();
			if(pinfo == null || pinfo.Navi == null) 
				return;
			
			//Ghost draw
			if(!ghostDraw(false))
				return;
			
			if(_data.ID == 10302110 || _data.ID == 10302120 ||
			   _data.ID == 10420022)
			{
				pinfo.Navi.AngularSpeed = _angularSpeed;
			}
			
			int apperanceControlFlagSet = int.Parse(_data.BuffData[76]);
			// CloseAppearenceControl recomputes visibility from the other buffs instead of showing
			// everything.
			if (apperanceControlFlagSet != 0) CloseAppearenceControl(pinfo);

			if(Camera.main != null && pinfo is MainPlayerInfoComponent)
			{
				// Stopped through this buff's own reference, so another buff's effect in the
				// shared slot is not touched.
				if(_cameraDuringEffect != null)
					EffectManager.StopEffect(_cameraDuringEffect);

				if(_data.BuffData[20] != "0")
				{
					if(pinfo.CameraEffect != null)
						EffectManager.StopEffect(pinfo.CameraEffect);
					pinfo.CameraEffect = EffectManager.StartEffect(Camera.main.gameObject,_data.BuffData[20],1,false);
				}
			}
		}
		
		/// <summary>
		/// Unlike Affect, ignores the PVP teammate substitution, plays no animations, skips special
		/// function 206 and continues when no shader controller is found.
		/// </summary>
		public void UpdateEffect()
		{
            if (Singleton<UnitySpawnContainer>.Instance.GameObjects.ContainsKey(_info.ActorInfoID))
				_self = Singleton<UnitySpawnContainer>.Instance.GameObjects[_info.ActorInfoID];
			
			if(_self == null)
				return;
			
			
			_shader = _self.GetComponent<MobShaderController>();
			if(_shader != null)
			{
				//change color
				if(int.Parse(_data.BuffData[77])!=0)//default value
				{
					_shader.InitShaderFromData(int.Parse(_data.BuffData[77]));
				}
			}
			else
			{
				Debug.LogError("[BuffFX.UpdateEffect] not found MobShaderController. _self: "+_self.name);
			}
			
			
			
			//buff stand
			EffectManager.StartEffect(_self,_data.BuffData[9],1,false);
			
			//buff
			_fxcontroller = EffectManager.StartEffect(_self,_data.BuffData[12],1,false);
			
			var pinfo = _self.GetComponent<PlayerInfoComponent>();
			if(pinfo == null || pinfo.Navi == null) 
				return;
			
			//Ghost draw
			if(!ghostDraw(true))
				return;
			
			if(_data.ID == 10302110 || _data.ID == 10302120
			   || _data.ID == 10420022)
			{
				_angularSpeed = pinfo.Navi.AngularSpeed;
				pinfo.Navi.AngularSpeed = 0;
			}
			
			int apperanceControlFlagSet = int.Parse(_data.BuffData[76]);
			if (apperanceControlFlagSet != 0) OpenAppearenceControl(apperanceControlFlagSet, pinfo);

			if(Camera.main != null && pinfo is MainPlayerInfoComponent)
			{
				// Here the shared slot is always cleared first, even when column 11 is "0".
				if(pinfo.CameraEffect != null)
					EffectManager.StopEffect(pinfo.CameraEffect);

				if(_data.BuffData[11] != "0")
				{
					pinfo.CameraEffect = EffectManager.StartEffect(Camera.main.gameObject,_data.BuffData[11],1,false);
				}
				
				if(_data.BuffData[14] != "0")
				{
					_cameraDuringEffect = EffectManager.StartEffect(Camera.main.gameObject,_data.BuffData[14],1,false);
				}
			}
		}

		/// <summary>
		/// Starts from everything visible, clears the HP-bar and name flags set in ctrl, and
		/// registers the result under the entity ID for mobs or the player name otherwise; ctrl 5
		/// hides model and name but keeps the HP bar.
		/// </summary>
		private void OpenAppearenceControl(int ctrl, PlayerInfoComponent buffTarget)
		{
			var displayInfo = new UINPCDisplayInfo();
			displayInfo.IsDisplayHPBar = displayInfo.IsDisplayName = true;

			if ((ctrl & (int)AppearenceControlIndex.NotDisplayHPBar) != 0) displayInfo.IsDisplayHPBar = false;
			if ((ctrl & (int)AppearenceControlIndex.NotDisplayName) != 0) displayInfo.IsDisplayName = false;
			if (buffTarget is MobInfoComponent) {
				UINPCIconHelper.SetDisplayInfo(buffTarget.Info.EntityID.ToString(), displayInfo);
			}
			else {
				var playerInfo = buffTarget.Info as PlayerInfo;
				UINPCIconHelper.SetDisplayInfo(playerInfo.PlayerName, displayInfo);
			}

			if ((ctrl & (int)AppearenceControlIndex.NotDisplayModel) != 0) {
				// For players the child named Root is also deactivated.
				_shadowProjector = _shadowProjector == null ? buffTarget.transform.GetComponentInChildren<ShadowProjector>() : _shadowProjector;
				_meshRenderer = _meshRenderer == null ? buffTarget.transform.GetComponentInChildren<SkinnedMeshRenderer>() : _meshRenderer;

				if (!(buffTarget is MobInfoComponent)) {
					_displayModelRootForPlayer = buffTarget.transform.FindChild("Root");
					// Unity's implicit bool is false for missing or destroyed objects.
					if(_displayModelRootForPlayer)
						_displayModelRootForPlayer.gameObject.SetActive (false);
				}

				if (_shadowProjector)
					_shadowProjector.enabled = false;

				if (_meshRenderer)
					_meshRenderer.enabled = false;
			}
		}

		/// <summary>
		/// Any other buff in the owner's container whose column 76 has a hide flag keeps that part
		/// hidden; with another buff of flags 1 present, the model stays hidden while HP bar and
		/// name return.
		/// </summary>
		private void CloseAppearenceControl(PlayerInfoComponent buffTarget)
		{
			var displayInfo = new UINPCDisplayInfo();
			displayInfo.IsDisplayHPBar = displayInfo.IsDisplayName = true;

			//special check: if other hide model buff is acting, not display model
			bool shouldDisplayModel = true;
			foreach (var _buff in _info.BuffContainer.Values) {
				if (this._data.ID == _buff.BuffID) continue;
				// This local _data shadows the field; the field is reached through this._data
				// above.
				var _data = BaseData<int, BuffMainData>.Data[_buff.BuffID];
				int apperanceControlFlagSet = int.Parse(_data.BuffData[76]);
				if (apperanceControlFlagSet == 0) continue;
				if ((apperanceControlFlagSet & (int)BuffFX.AppearenceControlIndex.NotDisplayModel) != 0) shouldDisplayModel = false;
				if ((apperanceControlFlagSet & (int)BuffFX.AppearenceControlIndex.NotDisplayHPBar) != 0) displayInfo.IsDisplayHPBar = false;
				if ((apperanceControlFlagSet & (int)BuffFX.AppearenceControlIndex.NotDisplayName) != 0)	displayInfo.IsDisplayName = false;
			}
			if (buffTarget is MobInfoComponent) {
				UINPCIconHelper.SetDisplayInfo (buffTarget.Info.EntityID.ToString (), displayInfo);
			} else {
				var playerInfo = buffTarget.Info as PlayerInfo;
				UINPCIconHelper.SetDisplayInfo (playerInfo.PlayerName, displayInfo);
			}

			// Only objects cached by OpenAppearenceControl are re-enabled; if it never hid the
			// model these fields are null and nothing changes.
			if (shouldDisplayModel) {
				if (!(buffTarget is MobInfoComponent) && _displayModelRootForPlayer) _displayModelRootForPlayer.gameObject.SetActive (true);
				if (_shadowProjector) _shadowProjector.enabled = true;
				if (_meshRenderer) _meshRenderer.enabled = true;
			}
		}
		
		/// <summary>
		/// Params[0] names a UI special effect and Params[1] is parsed as its duration; unknown
		/// names are ignored, but a non-numeric duration throws before the name is checked.
		/// </summary>
		private void DoBSF206()
		{
			var bsf = FindBuffSpecialFunction(BSFConditionType.CreateBuff, 206);
			if(bsf == null)
				return;
			
			var uiEffectSignature = bsf.Params[0];
			var duration = float.Parse(bsf.Params[1]);
			
			//process special function
			if(UISpecialEffect.StringToUISpecialEffectTypeDict.ContainsKey(uiEffectSignature))
			{
				UISpecialEffect.Instance.OpenSpecialEffect(UISpecialEffect.StringToUISpecialEffectTypeDict[uiEffectSignature], duration);
			}
		}
		
		/// <summary>
		/// Returns the first entry of the given condition type whose MethodID matches, or null when
		/// none matches or no data is set.
		/// </summary>
		private BuffSpecialFunctionData FindBuffSpecialFunction(BSFConditionType type, int id)
		{
			if(_data == null)
				return null;
			
			var list = _data.BuffSpecialFunctions[type];
			if(list.Count > 0)
			{
				for (int i = 0; i < list.Count; i++) {
					if(list[i].MethodID == id)
						return list[i];
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Only buff 10410127 toggles the owner's GhostDraw component; false comes back only when
		/// that buff lacks it, which stops callers before the turn lock, appearance and camera
		/// steps.
		/// </summary>
		private bool ghostDraw(bool state)
		{
			if(_data.ID == 10410127)
			{
				var scriptCompo = _self.GetComponent<GhostDraw>();
				
				if(scriptCompo == null)
				{
					Debug.LogError("[BuffFX.ghostDraw] not found GhostDraw. _self: "+_self.gameObject.name+", _data.ID: "+_data.ID, _self.gameObject);
					return false;
				}
				
				scriptCompo.enabled = state;
			}
			
			return true;
		}
		
		
		
	}
}
