using UnityEngine;
using System;

namespace Zenlebex.Framework
{
    /// <summary>
    /// Skin and hair colour picks, as UserInputManager hands them out.
    /// </summary>
    public interface ISelectedColorMeditaor
    {
        void AddSelectedHairColorEvent(Action<Color> action);
        void RemoveSelectedHairColorEvent(Action<Color> action);
        void SelectedHairColor(Color hair);
    }
}
