/*
 * After every level load, hides any "MainPlayerInfo" object and makes sure a "UI Root" exists.
 * Missing roots are taken from the school prefab for the classroom, from the battle prefab for
 * battle maps, and not made for other scenes. It then instantiates each NPC prefab whose name
 * matches the loaded level's name.
 */
using UnityEngine;
using Zenlebex.Framework;

public class PreloaderHelper : MonoBehaviour {
	public GameObject UIRootSchool;
	public GameObject UIRootBattle;
	
	public GameObject[] NPCPrefabe;
	
	private void OnLevelWasLoaded(int level)
    {
        GameObject mainPlayerInfo = GameObject.Find("MainPlayerInfo");

        if (mainPlayerInfo != null)
        {
            mainPlayerInfo.SetActive(false);
        }

        GameObject UIRoot = GameObject.Find("UI Root");

        if (UIRoot == null)
        {
            if (Singleton<SceneManager>.Instance.CurrentSceneType == SceneType.Classroom)
            {
                UIRoot = (GameObject)Instantiate(UIRootSchool);
            }
            else if (Singleton<SceneManager>.Instance.IsBattleMap())
            {
                UIRoot = (GameObject)Instantiate(UIRootBattle);
            }

            if (UIRoot != null)
            {
                // Instantiate appends "(Clone)" to the name, so renaming lets the next load's
                // Find("UI Root") detect this root.
                UIRoot.name = "UI Root";
            }
        }

        for (int i = 0; i < NPCPrefabe.Length; i++)
        {
            // Only an exact name match with the loaded level triggers an instance. Several
            // matching prefabs each produce one.
            if (Application.loadedLevelName.CompareTo(NPCPrefabe[i].name) == 0)
            {
                UIRoot = (GameObject)Instantiate(NPCPrefabe[i]);
            }
        }
    }
}
