/*
 * Fills one level-up animation panel in a single Init call: a localized title with " LV" appended,
 * the previous and new level texts, two value texts and two sprite names.
 */
using UnityEngine;

namespace OBDATEC
{
    public class UIExmemoryAniInfo : MonoBehaviour
    {
        public UILabel ExmemoryTitle;
        public UILabel OriginalLevel;
        public UILabel CurentLevel;
        public UILabel Value1;
        public UILabel Value2;
        public UISprite Sprite1;
        public UISprite Sprite2;

        public void Init(string spriteName1, string spriteName2, string value1, string value2, string originalLevel, string currentLevel)
        {
            ExmemoryTitle.text = Localization.Get("236") + " LV";
            CurentLevel.text = currentLevel;
            OriginalLevel.text = originalLevel;
            Value1.text = value1;
            Value2.text = value2;
            Sprite1.spriteName = spriteName1;
            Sprite2.spriteName = spriteName2;
        }
    }
}
