/*
 * Opens the rule popup from static calls. TurnOn stores the title and content localization IDs,
 * raises a blocking panel and loads the RuleUI prefab asynchronously on the main player's object.
 * RuleUICallback then hands the stored IDs to the loaded RuleViewer and lifts the panel. TurnOff,
 * called from RuleViewer.Release, clears the shared state.
 */
using System.Collections.Generic;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using UnityEngine;

namespace OBDATEC
{
    public class RuleController : MonoBehaviour
    {
        #region Const

        private const string _resPath = "ResourcesAB/CommonUINew/";
        private const string _resName = "RuleUI";

        #endregion

        #region Field

        /// <summary>
        /// Static state shared between TurnOn and the load callback, so only one popup's IDs are
        /// held; a second TurnOn before the callback runs overwrites them.
        /// </summary>
        private static RuleViewer _ruleViewer;
        private static string _titleLocalizeID;
        private static string _contentLocalizeID;

        #endregion

        #region Public Methods

        public static void TurnOn(string titleID, string contentID)
        {
            // The coroutine below runs on the main player's object, so TurnOn logs and returns
            // when that component or its Info is missing.
            if (MainPlayerInfoComponent.Current == null || MainPlayerInfoComponent.Current.Info == null)
            {
                CommonLogger.Error("[RuleController.TurnOn] MainPlayerInfoComponent is null");
                return;
            }

            _titleLocalizeID = titleID;
            _contentLocalizeID = contentID;
            // Input stays blocked while the prefab loads; RuleUICallback lifts the panel on both
            // its failure and success paths.
            Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.RuleController, 50);
            MainPlayerInfoComponent.Current.StartCoroutine(
                Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(
                    MainPlayerInfoComponent.Current.gameObject,
                    RuleUICallback,
                    _resPath + _resName,
                    "UI Root",
                    true));
        }

        public static void TurnOff()
        {
            _titleLocalizeID = null;
            _contentLocalizeID = null;
            _ruleViewer = null;
        }

        #endregion

        #region Private Methods

        private static void RuleUICallback(GameObject downloadedGameObject, List<object> paraObj)
        {
            if (downloadedGameObject == null)
            {
                CommonLogger.Error("[RuleController.RuleUICallback] downloadedGameObject is null");
                Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.RuleController);
                return;
            }

            _ruleViewer = downloadedGameObject.GetComponent<RuleViewer>();
            _ruleViewer.TurnOn(_titleLocalizeID, _contentLocalizeID);
            Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.RuleController);
        }

        #endregion
    }
}
