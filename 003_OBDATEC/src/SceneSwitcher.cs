using System.Collections;
using OBDATEC.Common;
using UnityEngine;
using Zenlebex.Framework;

/// <summary>
/// Takes the game from one scene to the next. Its inspector values name the scene the login leads
/// to (NextSceneController, NextSceneName, LoadingScene). A switch asked for while another is still
/// loading waits for it, because SceneBundleManager drops a load that starts during another.
/// </summary>
public class SceneSwitcher : Singleton<SceneSwitcher>
{
    public string NextSceneController = string.Empty;
    public string NextSceneName = string.Empty;
    public string LoadingScene = string.Empty;

    public string BattleSceneController = "BattleSceneController";
    public string TownSceneController = "ClassroomController";

    /// <summary>
    /// The SceneMain ID the player picked last (set by the quest lists), -1 for none.
    /// </summary>
    public int NextMapID = -1;

    public static void CheckPreloadedAndChangeScene(string controller, string sceneName, string loadingScene)
    {
        Instance.StartCoroutine(Instance.ChangeSceneWhenIdle(controller ?? string.Empty, sceneName, loadingScene ?? string.Empty));
    }

    /// <summary>
    /// Goes to the map of the quest picked last.
    /// </summary>
    public void SwitchBtnPressed()
    {
        SwitchBySceneMainID(NextMapID);
    }

    /// <summary>
    /// A SceneMain ID names its scene. Quest maps (rows of SceneMain) run under the battle
    /// controller, any other scene under the town controller.
    /// </summary>
    public void SwitchBySceneMainID(int sceneMainID)
    {
        if (BaseData<int, SceneMain>.Data != null && BaseData<int, SceneMain>.Data.ContainsKey(sceneMainID))
        {
            SwitchToBattle(sceneMainID);
            return;
        }
        CheckPreloadedAndChangeScene(TownSceneController, sceneMainID.ToString(), LoadingScene);
    }

    public void SwitchToBattle(int sceneMainID)
    {
        CheckPreloadedAndChangeScene(BattleSceneController, sceneMainID.ToString(), LoadingScene);
    }

    private IEnumerator ChangeSceneWhenIdle(string controller, string sceneName, string loadingScene)
    {
        while (IsSwitching())
        {
            yield return null;
        }
        SceneManager.ChangeScene(controller, sceneName, loadingScene);
    }

    private static bool IsSwitching()
    {
        if (!SceneManager.IsExistInstance)
        {
            return false;
        }
        SceneControllerState state = SceneManager.State;
        return state == SceneControllerState.Loading
            || state == SceneControllerState.Switching
            || state == SceneControllerState.Initializing
            || state == SceneControllerState.Releasing;
    }
}
