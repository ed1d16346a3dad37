/*
 * Opens the reward window asynchronously through static state. TurnOn checks the main player,
 * saves the reward type and state controller, shows a blocking panel and starts a coroutine on the
 * main player component that instances the RewardUI prefab under UI Root. RewardUICallback then
 * hands a new RewardModel to the prefab's RewardViewer and lifts the panel.
 */
using System.Collections.Generic;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using UnityEngine;

namespace OBDATEC
{
    public class RewardController : MonoBehaviour
    {
        #region 常數宣告
        private const string _resPath = "ResourcesAB/CommonUINew/";
        private const string _resName = "RewardUI";
        #endregion

        #region 私有變數
        private static RewardModel.RewardUIType _curRewardUIType;
        private static UIStateController _stateController;
        private static RewardViewer _rewardViewer;
        #endregion

        #region 公開方法
        public static void TurnOn(RewardModel.RewardUIType type, UIStateController stateController)
        {
            if (MainPlayerInfoComponent.Current == null || MainPlayerInfoComponent.Current.Info == null)
            {
                CommonLogger.Error("[RewardController.TurnOn] MainPlayerInfoComponent is null");
                return;
            }

            // The callback reads these statics, so a second TurnOn before the load finishes
            // overwrites the values it will use.
            _curRewardUIType = type;
            _stateController = stateController;

            Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.RewardController, 50);

            MainPlayerInfoComponent.Current.StartCoroutine(
                        Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(MainPlayerInfoComponent.Current.gameObject,
                        new ResourceManager.GameObjectCallback(RewardUICallback), _resPath + _resName, "UI Root", true));
        }

        public static void TurnOff()
        {
            _stateController = null;
            _rewardViewer = null;
        }
        #endregion

        #region 回呼方法
        private static void RewardUICallback(GameObject downloadedGameObject, List<object> paraObj)
        {
            // A failed load only lifts the blocking panel; the stored type and state controller
            // stay set.
            if (downloadedGameObject == null)
            {
                CommonLogger.Error("[RewardController.RewardUICallback] downloadedGameObject is null");
                Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.RewardController);
                return;
            }

            // Plays the stored controller with false before the viewer opens; the blocking panel
            // is lifted on both the failure and success paths.
            _stateController.Play(false);
            _rewardViewer = downloadedGameObject.GetComponent<RewardViewer>();
            _rewardViewer.TurnOn(RewardModel.CreateRewardModel(_curRewardUIType), _stateController);

            Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.RewardController);
        }
        #endregion
    }
}
