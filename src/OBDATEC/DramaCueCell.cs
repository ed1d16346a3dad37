/*
 * One cue cell: sets the dialogue text and the two sprite names, loads the drama sprite's atlas by
 * name, and gives every tweener in Tweener the same duration.
 */
using UnityEngine;

namespace OBDATEC
{
    public class DramaCueCell : MonoBehaviour
    {
        public UISprite DiglogStyle;
        public UISprite DiglogDrama;
        public UILabel Diglog;
        
        public UITweener[] Tweener;

        public void Initialize(string dialogStyle, string drama, string dramaAtlas, string text, float duration)
        {
            this.Diglog.text = text;
            DiglogStyle.spriteName = dialogStyle;
            DiglogDrama.spriteName = drama;
            UIAtlasLoader.LoadAtlas(dramaAtlas, DiglogDrama, this);

            for (int i = 0; i < this.Tweener.Length; i++)
            {
                // All tweeners share one duration so the cell's animations stay in step.
                this.Tweener[i].duration = duration;
            }
        }
    }
}
