// A player's taps on the role screen (UICreateController), one a frame, each a click on the screen's
// own buttons: the slot of the role of the given name, then the start button; or, when the list
// lacks it, an empty slot (an account without roles starts there), then through the create steps
// (gender, the career with its first weapon, face, hair, the name typed in its box, confirm) to the
// create button, whose answer takes the game in with the new role. Used by the start and the tests.
using System;
using System.Threading;
using OBDATEC.Common;
using UnityEngine;
using Zenlebex.Framework;

namespace Player
{
    public class RoleTaps
    {
        // The screen ignores a slot, gender or career tap within half a second of the last one; a
        // player waits that long before tapping again.
        private static readonly TimeSpan SlowTapGap = TimeSpan.FromSeconds(0.55);

        private readonly string _name;
        private readonly PlayerClass _career;
        private DateTime _lastSlowTap = DateTime.MinValue;

        /// <summary>True once the start or create button is tapped.</summary>
        public bool Done { get; private set; }

        public RoleTaps(string name, int career = (int)PlayerClass.Warrior)
        {
            _name = name;
            _career = (PlayerClass)career;
        }

        /// <summary>
        /// Makes the tap the role screen calls for now; none while it is not up or busy (between
        /// steps it disables its step buttons and blocks the screen).
        /// </summary>
        public void Step()
        {
            UICreateController ui = AvatarHelper.Instance != null ? AvatarHelper.Instance.UICreate : null;
            if (Done || ui == null || !ui.enabled || Array.Exists(ui.MoveButton, button => !button.isEnabled))
            {
                return;
            }
            switch ((UICreateController.UIIndex)ui.CurrentState)
            {
                case UICreateController.UIIndex.Role:
                    PickSlot(ui);
                    break;
                case UICreateController.UIIndex.Career:
                    int weapon = ui.Container.GetWeapon();
                    if (ui.Container.GetCareer() != _career || weapon < AvatarHelper.MinWeapon || weapon > AvatarHelper.MaxWeapon)
                    {
                        SlowTap(_career == PlayerClass.Warrior ? ui.WarriorBtn.gameObject : ui.MageBtn.gameObject);
                        break;
                    }
                    Tap(ui.MoveButton[0].gameObject);
                    break;
                case UICreateController.UIIndex.Name:
                    if (ui.InputName.value != _name)
                    {
                        ui.InputName.value = _name;
                    }
                    Tap(ui.MoveButton[0].gameObject);
                    break;
                case UICreateController.UIIndex.Confirm:
                    Tap(ui.MoveButton[(int)UICreateController.MoveButtonIndex.ConfirmNext].gameObject);
                    Done = true;
                    break;
                default:
                    Tap(ui.MoveButton[0].gameObject);
                    break;
            }
        }

        private void PickSlot(UICreateController ui)
        {
            WBAvatarData[] roles = ui.Container.AvatarDatas;
            int slot = Array.FindIndex(roles, role => role != null && role.Name == _name);
            if (slot < 0)
            {
                slot = Array.FindIndex(roles, role => role == null || string.IsNullOrEmpty(role.Name));
                if (slot < 0)
                {
                    Debug.LogError("[RoleTaps] no free slot for " + _name);
                    Done = true;
                    return;
                }
            }
            else if (ui.Container.CurrentAvatar == slot)
            {
                Tap(ui.AllUIComponent[(int)UICreateController.UIIndex.Role].transform.FindChild("StartButton").gameObject);
                Done = true;
                return;
            }
            SlowTap(ui.CharacterGrid.transform.FindChild(slot.ToString()).gameObject);
        }

        private void SlowTap(GameObject button)
        {
            TimeSpan wait = _lastSlowTap + SlowTapGap - DateTime.Now;
            if (wait > TimeSpan.Zero)
            {
                Thread.Sleep(wait);
            }
            _lastSlowTap = DateTime.Now;
            Tap(button);
        }

        private static void Tap(GameObject button)
        {
            button.SendMessage("OnClick");
        }
    }
}
