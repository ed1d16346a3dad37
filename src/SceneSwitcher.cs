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
    /// A scene ID names its map (the scene loaded, kept as AvatarHelper.SceneElementID): a quest
    /// (row of SceneMain) its first map, any other ID is a map itself. The maps of a quest played
    /// outside the town (SceneType not 1) run under the battle controller, any other under the town
    /// controller.
    /// </summary>
    public void SwitchBySceneMainID(int sceneID)
    {
        int mapID = MapOf(sceneID);
        SceneElement map;
        SceneMain quest;
        if (BaseData<int, SceneElement>.Data.TryGetValue(mapID, out map)
            && BaseData<int, SceneMain>.Data.TryGetValue(map.SceneMainID, out quest) && quest.SceneType != 1)
        {
            SwitchToBattle(mapID);
            return;
        }
        AvatarHelper.Instance.SceneElementID = mapID;
        CheckPreloadedAndChangeScene(TownSceneController, mapID.ToString(), LoadingScene);
    }

    public void SwitchToBattle(int sceneID)
    {
        int mapID = MapOf(sceneID);
        AvatarHelper.Instance.SceneElementID = mapID;
        CheckPreloadedAndChangeScene(BattleSceneController, mapID.ToString(), LoadingScene);
    }

    /// <summary>
    /// The first map of a quest: the first sample of its first level group (SceneOrderSet,
    /// SceneGroup); an ID that is no quest with a map is taken as a map.
    /// </summary>
    public static int MapOf(int sceneID)
    {
        SceneOrderSet order;
        SceneGroup group;
        if (BaseData<int, SceneOrderSet>.Data.TryGetValue(sceneID, out order) && order.LevelGroups.Count > 0
            && BaseData<int, SceneGroup>.Data.TryGetValue(order.LevelGroups[0], out group) && group.RandomDataSamples.Count > 0)
        {
            return group.RandomDataSamples[0].SceneElementID;
        }
        return sceneID;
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
