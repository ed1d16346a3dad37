/*
 * Keeps a static registry of UI bars keyed by string and routes display info and mark-icon
 * switches to the registered bar. Bars are registered either under a name string or under an
 * entity ID turned into its decimal string. Requests by NPC type first pass through a fixed table
 * that turns a business ID into the name key. A missing key is logged as an error and the call
 * does nothing, so bars must be registered before the setters can reach them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Framework.Logging;

namespace OBDATEC
{
    public static class UINPCIconHelper
    {
        public static void SetDisplayInfo(string targetName, UINPCDisplayInfo info)
        {
            // Appending "" turns a null name into the empty string, so the lookup cannot throw;
            // since DoUpdateDict never stores an empty key, such a call always ends in the error
            // log.
            if (_keyToGameObjectDict.ContainsKey(targetName + ""))
            {
                _keyToGameObjectDict[targetName + ""].SetDisplayInfo(info);
            }
            else
            {
                CommonLogger.Error("[UINPCIconHelper.SetDisplayInfo] _keyToGameObjectDict not contain key [" + targetName + "]");
            }
        }
        public static void SetExclamationIconActive(NpcType npcType, MarkType type, bool value)
        {
            // The enum's integer value is the business ID looked up in _businessToPrefabName.
            SetNPCExclamationIconActive(type, (int)npcType, value);
        }
        public static void SetExclamationIconActive(int entityID, MarkType type, bool value, bool isMarkOpen = true)
        {
            if (_keyToGameObjectDict.ContainsKey(entityID + ""))
            {
                // The "as" cast gives null when the bar under this key is not a UITargetHPBar, and
                // SetExclamationIcon then ignores the call without logging.
                SetExclamationIcon(type, _keyToGameObjectDict[entityID + ""] as UITargetHPBar, value, isMarkOpen);
            }
            else
            {
                CommonLogger.Error("[UINPCIconHelper.SetExclamationIconActive] _keyToGameObjectDict not contain key [" + entityID + "]");
            }
        }
        public static void SetExclamationIconActiveForPVP(string playerName, MarkType type, bool value)
        {
            if (_keyToGameObjectDict.ContainsKey(playerName))
            {
                SetExclamationIcon(type, _keyToGameObjectDict[playerName] as UITargetPlayerBar, value);
            }
            else
            {
                CommonLogger.Error("[UINPCIconHelper.SetExclamationIconActiveForPVP] _keyToGameObjectDict not contain key [" + playerName + "]");
            }
        }
        public static void UpdateInstanceDict(string npcPrefabName, UITargetPlayerBar target)
        {
            DoUpdateDict(npcPrefabName, target);
        }
        public static void UpdateInstanceDict(int entityID, UITargetHPBar target)
        {
            DoUpdateDict(entityID + "", target);
        }
        /// <summary>
        /// Unknown business IDs yield string.Empty rather than null.
        /// </summary>
        public static string GetNpcPerfabName(int businessID)
        {
            if (_businessToPrefabName.ContainsKey(businessID))
            {
                return _businessToPrefabName[businessID];
            }
            return string.Empty;
        }
        static void SetNPCExclamationIconActive(MarkType type, int npcID, bool value)
        {
            if (_businessToPrefabName.ContainsKey(npcID))
            {
                if (_keyToGameObjectDict.ContainsKey(_businessToPrefabName[npcID]))
                {
                    SetExclamationIcon(type, _keyToGameObjectDict[_businessToPrefabName[npcID]] as UITargetPlayerBar, value);
                }
                else
                {
                    CommonLogger.Error("[UINPCIconHelper.SetExclamationIconActive] _keyToGameObjectDict not contain key [" + _businessToPrefabName[npcID] + "]");
                }
            }
            else
            {
                CommonLogger.Error("[UINPCIconHelper.SetExclamationIconActive] _businessToPrefabName not contain key [" + npcID + "]");
            }
        }
        /// <summary>
        /// Each mark type is tested on its own; a MarkType outside these four, or a null bar from a
        /// failed cast, does nothing. isMarkOpen only affects the tutorial mark.
        /// </summary>
        static void SetExclamationIcon(MarkType type, UIBaseBar instance, bool value, bool isMarkOpen = true)
        {
            if (instance != null)
            {
                if (type == MarkType.ExclamationIcon)
                {
                    instance.SetExclamationIconActive(value);
                }

                if (type == MarkType.TutorialMark)
                {
                    instance.SetTutorialMarkActive(value, isMarkOpen);
                }
                if (type == MarkType.InteractiveIcon)
                {
                    instance.SetInteractiveIconActive(value);
                }
                if (type == MarkType.PhantomTargetIcon)
                {
                    instance.SetPhantomTargetIconActive(value);
                }
            }
        }
        /// <summary>
        /// Null or empty keys are dropped without logging. A key that is already present is
        /// replaced either way, but the old bar's GameObject is destroyed only when the new bar is
        /// a UITargetPlayerBar. For example, registering two player bars under "60100008" destroys
        /// the first one, while two HP bars under the same entity ID just overwrite the entry.
        /// </summary>
        static void DoUpdateDict(string key, UIBaseBar blood)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            var dict = _keyToGameObjectDict;
            if (dict.ContainsKey(key) && blood is UITargetPlayerBar)
            {
                UIBaseBar old = dict[key];
                if (old != null)
                {
                    UnityEngine.Object.Destroy(old.gameObject);
                }
            }
            dict[key] = blood;
        }
        /// <summary>
        /// Shared by every method here, and nothing in this class ever removes an entry.
        /// </summary>
        static Dictionary<string, UIBaseBar> _keyToGameObjectDict = new Dictionary<string, UIBaseBar>();
        /// <summary>
        /// Maps a business ID (the int value of an NpcType) to the name key under which that NPC's
        /// bar is registered.
        /// </summary>
        static Dictionary<int, string> _businessToPrefabName = new Dictionary<int, string>
        {
            {50099983,"60100008"},
            {50099984,"60100009"},
            {50099985,"60100011"},
            {50099986,"60100012"},
            {50099987,"60100013"},
            {50099988,"60100014"},
            {50099989,"60100015"},
            {50099990,"60100016"},
            {50099991,"60100017"},
            {50099992,"60100018"},
            {50099993,"60100019"},
            {50099994,"60100020"},
            {50099995,"60100021"},
            {50099996,"60100022"},
            {50099997,"60100023"},
            {50099998,"60100006"},
            {50099999,"60100007"},
        };
    }
}
