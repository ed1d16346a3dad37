using UnityEngine;

namespace Zenlebex.Framework
{
    public enum SceneType
    {
        None,
        Classroom,
        Battle,
        PVP,
        Login,
        /// <summary>
        /// No scene controller reports it: the gacha plays inside the town.
        /// </summary>
        GachaScene,
        /// <summary>
        /// No scene controller reports it: the party's wait before a battle (EmoCellBehavior).
        /// </summary>
        BattlePrepare,
        /// <summary>
        /// No scene controller reports it: the game's first scene, where UISkills keeps skills and items disabled.
        /// </summary>
        First
    }

    public enum SceneControllerType
    {
        BattleSceneController,
        ClassroomController,
        PVPSceneController,
        LoginController
    }

    public enum SceneControllerState
    {
        /// <summary>
        /// NULL is the default value (zero).
        /// </summary>
        NULL,
        Idle,
        Loading,
        Switching,
        Initializing,
        InGame,
        Releasing,
    }
}

/// <summary>
/// Ordinal values follow declaration order.
/// </summary>
public enum BuildPlatform
{
    WebPlayer,
    Standalones,
    IOS,
    Android,
    WP8,
    PS4
}
