/*
 * Confirms learning a skill. Refresh arms the button for one skill id. A press records that id as
 * the selected skill, sends the learn request through SkillMediator, closes the pages in
 * LearnPages and starts loading a level-up animation prefab. When the prefab arrives, its text is
 * filled and input is blocked; after LevelUpLiveSecond seconds, destroysUpAnime removes it and
 * lifts the block.
 */
using UnityEngine;
using System.Collections;
using Zenlebex.Framework;

namespace OBDATEC
{
    using Common;

    public class CheckOKBtnController : MonoBehaviour 
    {
        public UISprite EnableSprite;
        public UIButton Button;
        public UILabel Label;
        public UIObjSkillLearnList SkillLearnList;
        public BaseSkillPage[] LearnPages;
        public SkillCellSelectController SkillCellSelectController;
        /// <summary>
        /// Seconds the animation stays on screen before destroysUpAnime runs.
        /// </summary>
        public float LevelUpLiveSecond = 2.5f;
        
        private int _skillID;
        /// <summary>
        /// Loaded animation instance, kept so destroysUpAnime can remove it; it is null when no
        /// animation is showing.
        /// </summary>
        private GameObject upanime;
        
        public void Refresh(int skillID)
        {
            _skillID = skillID;
            
            EnableSprite.gameObject.SetActive(true);
            Button.tweenTarget = EnableSprite.gameObject;
            
            Label.text = Localization.Get("407");
            
            EventDelegate.Add(Button.onClick, OnBtnPressed);		
        }
        
        public void OnBtnPressed() 
        {
            
            if (SkillLearnList != null)
            {
                SkillLearnList.SelectedSkillID = _skillID;
            }
            
            BasePlayerInfoMediator<SkillMediator>.Instance.SendLearnSkill (_skillID);
            
            for (int i = 0; i < LearnPages.Length; i++)
            {
                if (LearnPages[i] != null)
                {
                    LearnPages[i].TurnOff();
                }
            }
            
            StartCoroutine(skillUpAnime());
        }
        
        private IEnumerator skillUpAnime()
        {
            yield return StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(this.gameObject, _skillUpAnimeCallback, "ResourcesAB/AnimationUI/AnimationUI_LearnSkill", "UI Root", true));

        }
        
        private void _skillUpAnimeCallback(GameObject downloadedGameObject, System.Collections.Generic.List<object> paraObj)
        {
            // A failed load shows nothing and never blocks input, so there is nothing to undo
            // later.
            if (downloadedGameObject!=null)
            {
                upanime = downloadedGameObject;
                
                //播放动画的文字
                upanime.GetComponent<AbilityDisplayer>().Show(string.Format(Localization.Get("792"),Localization.Get("N"+_skillID),SkillMainData.Data[_skillID].Level));
                
                // Only destroysUpAnime releases this block, and Invoke finds that method by its
                // name, so renaming the method leaves the block on.
                Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.LVUPAnime,50);
                
                Invoke("destroysUpAnime", LevelUpLiveSecond);
            }
        }
        
        void destroysUpAnime()
        {
            if (upanime != null) 
            {
                Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(upanime, false);
                upanime = null;
            }
            // Runs even when upanime is already null, so the blocking panel is released in every
            // case.
            Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.LVUPAnime);
        }
    }
}
