/*
 * Plays or stops a music track by name. The name "SCENE", in any letter case, stands for the
 * current scene's track: the scene data's BGM entry, or the scene name when that entry is "0".
 */
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;
using Zenlebex.Framework;

namespace OBDATEC
{
    /// <summary>
    /// すぐ次に移る
    /// 
    /// (音楽名) | BGM|SE
    ///         | 0 == 止める >(音楽名)を無視して止める
    ///         | 1 == 再生 >(音楽名)を再生
    /// </summary>
    public class MusicAction : BaseDramaAction
    {
        public MusicAction(BaseDramaActor actor)
            :
            base(actor)
        {

        }

        public override void Play(string[] actionParams)
        {
            int active = int.Parse(actionParams[0]);

            string bgmname = null;
            // The scene name is the fallback track name, and the scene data's BGM replaces it
            // unless that entry is "0".
            string scenebgm = SceneManager.Instance.CurrentSceneName;
            var sceneData = BaseData<int, SceneElement>.Data[AvatarHelper.Instance.SceneElementID];
            if (sceneData.BGM.CompareTo("0") != 0)
				scenebgm = sceneData.BGM;
            // ToUpper makes "scene" and "Scene" match too; any other name is passed through
            // unchanged.
            bgmname = actionParams[1].ToUpper() == "SCENE" ? scenebgm : actionParams[1];

            // Zero stops the named track and any other number plays it as music.
            if (active == 0)
            {
                AudioPrefabController.Instance.StopAudio(bgmname);
            }
            else
            {
                AudioPrefabController.Instance.PlayAudio(bgmname, AudioPrefabController.AudioType.Music);
            }
            
        }

        public override void Skip()
        {
            base.Skip();
        }

        protected override void OnActionFinished()
        {
            base.OnActionFinished();
        }
    }
}
