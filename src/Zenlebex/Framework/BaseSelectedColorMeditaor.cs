/*
 * Forwards skin and hair colour selections to registered handlers. Each trigger passes its Color
 * on unchanged and does nothing when no handler is registered. Nothing is stored, so a subscriber
 * added after a selection never learns the earlier colour.
 */
using UnityEngine;
using System;

namespace Zenlebex.Framework
{
    public class BaseSelectedColorMeditaor : ISelectedColorMeditaor
    {
        private Action<Color> _selectedSkinColorEvent;
        private Action<Color> _selectedHairColorEvent;
        #region ISelectedColorMeditaor implementation

        public void AddSelectedSkinColorEvent(Action<Color> action)
        {
            _selectedSkinColorEvent += action;
        }

        public void AddSelectedHairColorEvent(Action<Color> action)
        {
            _selectedHairColorEvent += action;
        }

        public void RemoveSelectedSkinColorEvent(Action<Color> action)
        {
            _selectedSkinColorEvent -= action;
        }

        public void RemoveSelectedHairColorEvent(Action<Color> action)
        {
            _selectedHairColorEvent -= action;
        }

        /// <summary>
        /// Handlers run in the order they were added.
        /// </summary>
        public void SelectedSkinColor(Color skin)
        {
            if (_selectedSkinColorEvent != null)
            {
                _selectedSkinColorEvent(skin);
            }
        }

        public void SelectedHairColor(Color hair)
        {
            if (_selectedHairColorEvent != null)
            {
                _selectedHairColorEvent(hair);
            }
        }
        #endregion
    }
}
