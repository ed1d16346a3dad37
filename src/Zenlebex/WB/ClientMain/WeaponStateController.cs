using UnityEngine;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;

namespace Zenlebex.WB.ClientMain
{
    /// <summary>
    /// The battle HUD's weapon button (UIRootUISkillController.WeaponState): its icon shows whether
    /// the main player's weapon is out; a click asks the server to take it out or put it away.
    /// </summary>
    public class WeaponStateController : MonoBehaviour
    {
        public UISprite Icon;
        public string TakeOutSpriteName = "";
        public string PutAwaySpriteName = "";

        public void SetIcon(int weaponState)
        {
            if (Icon != null)
                Icon.spriteName = weaponState == (int)WeaponState.TakeOut ? TakeOutSpriteName : PutAwaySpriteName;
        }

        public void OnChangeStateClicked()
        {
            if (MainPlayerInfoComponent.IsCurrentNull())
                return;
            PlayerInfo info = MainPlayerInfoComponent.Current.Info as PlayerInfo;
            if (info == null)
                return;
            info.SendRPCChangeWeaponState(info.CurrnetWeaponState == (int)WeaponState.TakeOut ? (int)WeaponState.None : (int)WeaponState.TakeOut);
        }
    }
}
