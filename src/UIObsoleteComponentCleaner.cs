/*
 * Runs migration and inspection passes over the UISprite, UIAtlasLoader, UIPlaySound, AudioSource
 * and UILocalize components below this object, inactive ones included. Each public method collects
 * its components afresh and logs what it finds or changes. The ping passes attach the component as
 * log context. Order matters: AddUIAtlasLoader reads each sprite's atlas name, while
 * RemoveObsoleteSpriteAtlas clears every atlas. Running the removal first therefore makes
 * AddUIAtlasLoader skip every sprite. PingUIAtlasLoader then treats a loader as migrated only when
 * its IconSprite has no atlas.
 */
using System.Collections.Generic;

public class UIObsoleteComponentCleaner : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Sprites using these atlas names get a UIAtlasLoader in AddUIAtlasLoader; every name here
    /// also appears in PingIconAtlasSet.
    /// </summary>
    private static readonly HashSet<string> IconAtlasSet = new HashSet<string>
                                                                     {
                                                                         "BattleUI",
                                                                         "UItexture_Battle_Talk",
                                                                         "UIicon_01",
                                                                         "UIicon_03",
                                                                         "UIicon_Accessory",
                                                                         "UIicon_Enchant",
                                                                         "UItexture_Kakusei",
                                                                         "UItexture_Avatar_0",
                                                                         "UItexture_Avatar_2",
                                                                         "UItexture_Avatar_3",
                                                                         "UItexture_Avatar_4",
                                                                         "UItexture_Avatar_5",
                                                                         "UItexture_Avatar_6",
                                                                     };

    /// <summary>
    /// A wider list used only by PingUIIconAtlas to report which sprites still reference these
    /// atlases; it changes nothing.
    /// </summary>
    private static readonly HashSet<string> PingIconAtlasSet = new HashSet<string>
                                                                      {
                                                                          "BattleUI",
                                                                          "UIicon_01",
                                                                          "UIicon_02",
                                                                          "UIicon_03",
                                                                          "UIicon_04",
                                                                          "UIicon_Accessory",
                                                                          "UIicon_BossIcon",
                                                                          "UIicon_Enchant",
                                                                          "UIshare_01",
                                                                          "UIspecial_01",
                                                                          "UItexture_01",
                                                                          "UItexture_02",
                                                                          "UItexture_03",
                                                                          "UItexture_04",
                                                                          "UItexture_05",
                                                                          "UItexture_Battle_Talk",
                                                                          "UItexture_Battle_Talk_02",
                                                                          "UItexture_Battle_Talk_03",
                                                                          "UItexture_Create",
                                                                          "UItexture_Gacha",
                                                                          "UItexture_Kakusei",
                                                                          "UItexture_Avatar_0",
                                                                          "UItexture_Avatar_2",
                                                                          "UItexture_Avatar_3",
                                                                          "UItexture_Avatar_4",
                                                                          "UItexture_Avatar_5",
                                                                          "UItexture_Avatar_6",
                                                                      };

    public void AddUIAtlasLoader()
    {
        // Passing true includes inactive children, so hidden panels are migrated too.
        var childSprites = this.gameObject.GetComponentsInChildren<UISprite>(true);
        for (int i = 0; i < childSprites.Length; i++)
        {
            // Skipped entries are only logged, so one bad entry does not stop the pass.
            if (childSprites[i] == null)
            {
                UnityEngine.Debug.Log("[UIObsoleteComponentCleaner.AddUIAtlasLoader] childSprites [" + i + "] is null",
                    childSprites[i]);
                continue;
            }

            // A sprite with no atlas has nothing to carry over and is left alone.
            if (childSprites[i].atlas == null)
            {
                UnityEngine.Debug.Log("[UIObsoleteComponentCleaner.AddUIAtlasLoader] childSprites [" + i
                                      + "] atlas is null, gameObject name is [" + childSprites[i].name + "]", childSprites[i]);
                continue;
            }

            // The GetComponent check stops a second run from adding a duplicate loader. Matching
            // uses the exact, case-sensitive atlas name.
            if (IconAtlasSet.Contains(childSprites[i].atlas.name) && childSprites[i].GetComponent<OBDATEC.UIAtlasLoader>() == null)
            {
                // 目的是将原来控件上的AtlasName、SpriteName属性数据，转移到IconSprite上
                OBDATEC.UIAtlasLoader youngerSprite = childSprites[i].gameObject.AddComponent<OBDATEC.UIAtlasLoader>();
                // Execute is called straight after the component is added, so the loader does its
                // work within this same pass.
                youngerSprite.Execute();
            }
        }
    }

    public void PingUIIconAtlas()
    {
        var childSprites = this.gameObject.GetComponentsInChildren<UISprite>(true);
        for (int i = 0; i < childSprites.Length; i++)
        {
            // A sprite whose atlas has already been cleared is skipped without a log.
            if (childSprites[i].atlas == null)
            {
                continue;
            }

            // This only reports matches. The sprite is passed as log context, so selecting the
            // message highlights the sprite.
            if (PingIconAtlasSet.Contains(childSprites[i].atlas.name))
            {
                UnityEngine.Debug.Log("[UIObsoleteComponentCleaner.PingUIIconAtlas] Ping successfully, gameObject name is ["
                                      + childSprites[i].name + "], atlas name is [" + childSprites[i].atlas.name + "]", childSprites[i]);
            }
        }
        // Logged once after the loop, so it shows that every sprite was checked.
        UnityEngine.Debug.Log("[UIObsoleteComponentCleaner.PingUIIconAtlas] Ping Complete");
    }

    public void PingUIAtlasLoader()
    {
        // Checks the result of a migration by inspecting each loader below this object, inactive
        // ones included.
        OBDATEC.UIAtlasLoader[] atlasLoader = this.gameObject.GetComponentsInChildren<OBDATEC.UIAtlasLoader>(true);
        for (int i = 0; i < atlasLoader.Length; i++)
        {
            // Each loader has three outcomes: no IconSprite is an error, an IconSprite that still
            // holds an atlas is an error, and an IconSprite with a null atlas counts as migrated.
            if (atlasLoader[i].IconSprite == null)
            {
                UnityEngine.Debug.LogError("[UIObsoleteComponentCleaner.PingUIAtlasLoader] Icon sprite is null", atlasLoader[i]);
            }
            else if (atlasLoader[i].IconSprite.atlas != null)
            {
                UnityEngine.Debug.LogError("[UIObsoleteComponentCleaner.PingUIAtlasLoader] Atlas isn't null", atlasLoader[i]);
            }
            else
            {
                UnityEngine.Debug.Log("[UIObsoleteComponentCleaner.PingUIAtlasLoader] Ping successfully", atlasLoader[i]);
            }
        }
        UnityEngine.Debug.Log("[UIObsoleteComponentCleaner.PingUIAtlasLoader] Ping Complete");
    }

    public void RemoveObsoleteSpriteAtlas()
    {
        var childSprites = this.gameObject.GetComponentsInChildren<UISprite>(true);
        for (int i = 0; i < childSprites.Length; i++)
        {
            UnityEngine.Debug.Log("[UIObsoleteComponentCleaner.RemoveObsoleteSpriteAtlas] Remove successfully, gameObject name is ["
                                  + childSprites[i].name + "]");
            // Clears the atlas on every descendant sprite, not only those in the sets above. Once
            // cleared, AddUIAtlasLoader and PingUIIconAtlas skip these sprites.
            childSprites[i].atlas = null;
        }
        UnityEngine.Debug.Log("[UIObsoleteComponentCleaner.RemoveObsoleteSpriteAtlas] Remove successfully");
    }

    public void RemoveObsoleteUIAtlasLoader()
    {
        var atlasLoader = this.gameObject.GetComponentsInChildren<OBDATEC.UIAtlasLoader>(true);
        for (int i = 0; i < atlasLoader.Length; i++)
        {
            UnityEngine.Debug.Log("[UIObsoleteComponentCleaner.RemoveObsoleteUIAtlasLoader] Remove successfully, gameObject name is ["
                                  + atlasLoader[i].name + "]");
            // DestroyImmediate removes the component at once, which works outside play mode. The
            // array fetched above is unaffected, so the loop still visits each entry.
            UnityEngine.Object.DestroyImmediate(atlasLoader[i]);
        }
        UnityEngine.Debug.Log("[UIObsoleteComponentCleaner.RemoveObsoleteUIAtlasLoader] Remove successfully");
    }

    public void RemoveObsoletePlaySound()
    {
        // 处理带不上音效的情况
        var UISounds = this.gameObject.GetComponentsInChildren<UIPlaySound>(true);
        // Every UIPlaySound is removed. One with a clip is first replaced by a UIAudioPlayer
        // carrying the clip's name.
        foreach (var UISound in UISounds)
        {
            // Without a clip there is no sound to keep, so the component is dropped with no
            // replacement.
            if (UISound.audioClip == null)
            {
                UnityEngine.Debug.Log("[UIObsoleteComponentCleaner.RemoveObsoletePlaySound] Remove empty [PlaySound], gameObject name is ["
                                      + UISound.name + "]");
                UnityEngine.Object.DestroyImmediate(UISound);
            }
            else
            {
                // An existing UIAudioPlayer is kept as it is, with its SoundName untouched.
                if (UISound.GetComponent<UIAudioPlayer>() == null)
                {
                    // The new player's SoundName comes from the clip's asset name, which is the
                    // only thing carried over from the UIPlaySound.
                    UIAudioPlayer audioPlayer = UISound.gameObject.AddComponent<UIAudioPlayer>();
                    if (UISound.audioClip)
                    {
                        audioPlayer.SoundName = UISound.audioClip.name;
                    }
                }
                UnityEngine.Debug.Log("[UIObsoleteComponentCleaner.RemoveObsoletePlaySound] Remove successfully [UIPlaySound], gameObject name is ["
                                      + UISound.name + "]");
                UnityEngine.Object.DestroyImmediate(UISound);
            }
        }

        // AudioSources are handled the same way after the UIPlaySound pass. On an object holding
        // both, the player made from the UIPlaySound wins: clips named Click and Beep leave
        // SoundName as Click.
        var sources = this.gameObject.GetComponentsInChildren<UnityEngine.AudioSource>(true);
        foreach (var source in sources)
        {
            if (source.clip == null)
            {
                UnityEngine.Debug.Log("[UIObsoleteComponentCleaner.RemoveObsoletePlaySound] Remove empty [AudioSource], gameObject name is ["
                                      + source.name + "]");
                UnityEngine.Object.DestroyImmediate(source);
            }
            else
            {
                // Same rule as for UIPlaySound: a player already on the object, including one
                // added in the pass above, is left unchanged.
                if (source.GetComponent<UIAudioPlayer>() == null)
                {
                    UIAudioPlayer audioPlayer = source.gameObject.AddComponent<UIAudioPlayer>();
                    if (source.clip)
                    {
                        audioPlayer.SoundName = source.clip.name;
                    }
                }
                UnityEngine.Debug.Log("[UIObsoleteComponentCleaner.RemoveObsoletePlaySound] Remove successfully [AudioSource], gameObject name is ["
                                      + source.name + "]");
                // The AudioSource is destroyed whether or not a player was added.
                UnityEngine.Object.DestroyImmediate(source);
            }
        }
        UnityEngine.Debug.Log("[UIObsoleteComponentCleaner.RemoveObsoletePlaySound] Remove successfully");
    }

    public void RemoveObsoleteNGUILocalize()
    {
        // Replaces UILocalize with UILabelLocalize on every descendant, inactive ones included.
        var localizeList = this.gameObject.GetComponentsInChildren<UILocalize>(true);
        for (int i = 0; i < localizeList.Length; i++)
        {
            // A new UILabelLocalize takes over the old key. An existing one keeps its own key, and
            // the UILocalize key is discarded.
            if (localizeList[i].GetComponent<UILabelLocalize>() == null)
            {
                UILabelLocalize labelLocalize = localizeList[i].gameObject.AddComponent<UILabelLocalize>();
                labelLocalize.KeyForEditor = localizeList[i].key;
            }

            UnityEngine.Debug.Log("[UIObsoleteComponentCleaner.RemoveObsoleteNGUILocalize] Remove successfully, gameObject name is ["
                                  + localizeList[i].name + "]");
            // The UILocalize is removed in every case, so a second run finds nothing to convert.
            UnityEngine.Object.DestroyImmediate(localizeList[i]);
        }
        UnityEngine.Debug.Log("[UIObsoleteComponentCleaner.RemoveObsoleteNGUILocalize] Remove successfully");
    }
}
