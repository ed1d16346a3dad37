/*
 * Enumerations for drama data: action kinds, and the ordered parameter fields of drama, actor and
 * action entries.
 */
using UnityEngine;

namespace OBDATEC
{
  public enum DramaActionType
  {
    Appear = 1,
    Disappear,
    Move,
    Shake,
    FadeToBlack,
    Scale,
    Guide,
    /// <summary>
    /// Speak restarts numbering at 10, so Appear through Guide take 1 to 7 and no member takes 8 or
    /// 9.
    /// </summary>
    Speak = 10,
    Emotion = 20,
    PlayEffect = 30,
    PlayAudio = 40,
    PlayMusic = 50,
    PlayVoice = 60
  }

  public enum DramaDataParams
  {
    GroupID,
    DramaID,
    Actor,
    Action,
    Param1,
    Param2,
    During,
  }

  public enum DramaActorDataParams
  {
    ActorID,
    NPCID,
    PrefabName,
    TextureName,
    Count
  }

  public enum DramaActionParams
  {
    ActionParam,
    SpecialParam
  }
}
