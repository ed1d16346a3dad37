/*
 * Finds quests whose prompt should appear and shows them through DramaCueManager the next time the
 * UI reports a visibility change of type 0. UpdateLastCompleteID and
 * CheckAvailNotifyOnQuestComplete fill the shared NoticeQueue and register OnUIVisible with the UI
 * events. TryDisplayAvailQuests then shows each queued quest, empties the queue and unregisters
 * the handler.
 */
namespace OBDATEC
{
    using Zenlebex.Framework;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using OBDATEC;
    using OBDATEC.ClientPlugin;
    using OBDATEC.Common;

    /*
     * <summary>
     * The QuestAvailNotify class will check if any quest significances to current quest will avail.
     * When found that's avail, the display can be activated on certain event occurs.
     * </summary>
     */
    public class QuestAvailNotify
    {
        #region Enum
        public const UIType Type = UIType.Battle;
        #endregion

        #region Static Field
        private static Action tv;
        /// <summary>
        /// Both filters clear this list first, so a later filter replaces prompts that have not
        /// been shown yet.
        /// </summary>
        public static List<int> NoticeQueue = new List<int>();
        /// <summary>
        /// Repeating the same id returns false without filtering again; since it starts at 0, a
        /// first call with 0 also returns false.
        /// </summary>
        private static int _lastMainStoryID = 0;
        #endregion

        public static bool IsComplete(SceneMain questData)
        {
            // Needs MainPlayerInfoComponent.Current to be set and to hold a PlayerInfo.
            PlayerInfo player = (PlayerInfo)MainPlayerInfoComponent.Current.Info;
            return player.IsQuestFinished(questData);
        }

        public static bool UpdateLastCompleteID(int questID)
        {
            if (_lastMainStoryID == questID)
            {
                return false;
            }
            _lastMainStoryID = questID;
            if (FilterQuestsByMainStory(_lastMainStoryID) > 0)
            {
                Singleton<UserInputManager>.Instance.UIEvent.AddUIVisiableEvent(new Action<int, bool, string>(QuestAvailNotify.OnUIVisible));
            }
            return true;
        }

        public static void CheckAvailNotifyOnQuestComplete(int questID)
        {
            if (BaseData<int, SceneMain>.Data.ContainsKey(questID))
            {
                SceneMain main = BaseData<int, SceneMain>.Data[questID];
                if ((main.QuestBehavior == 6) && (FilterQuestByGuidQuest(questID) > 0))
                {
                    Singleton<UserInputManager>.Instance.UIEvent.AddUIVisiableEvent(new Action<int, bool, string>(QuestAvailNotify.OnUIVisible));
                }
            }
        }

        public static void TryDisplayAvailQuests()
        {
            if (NoticeQueue.Count != 0)
            {
                for (int i = 0; i < NoticeQueue.Count; i++)
                {
                    Display(NoticeQueue[i]);
                }
                NoticeQueue.Clear();
                // The singleton is checked before unregistering. A new delegate for the same
                // static method compares equal to the one that was added, so removal works.
                if (Singleton<UserInputManager>.Instance)
                {
                    Singleton<UserInputManager>.Instance.UIEvent.RemoveUIVisiableEvent(new Action<int, bool, string>(QuestAvailNotify.OnUIVisible));
                }
            }
        }

        private static int FilterQuestsByMainStory(int questID)
        {
            int queued = 0;
            NoticeQueue.Clear();
            foreach (KeyValuePair<int, PromptTriggerData> pair in BaseData<int, PromptTriggerData>.Data)
            {
                // Every PromptTriggerData key must also be a SceneMain key, or this lookup throws.
                SceneMain data = BaseData<int, SceneMain>.Data[pair.Key];
                // Queues prompts of trigger type 1 whose first condition value equals questID and
                // whose quest the player has not finished yet.
                if (((pair.Value.TriggerType == 1) && (data.Conditions[0].Value == questID)) && !IsComplete(data))
                {
                    NoticeQueue.Add(data.ID);
                    queued++;
                }
            }
            return queued;
        }

        private static int FilterQuestByGuidQuest(int questID)
        {
            PromptTriggerData data;
            int queued = 0;
            NoticeQueue.Clear();
            // Queues the quest itself when it has a type 2 prompt and the player has already
            // finished it.
            if ((BaseData<int, PromptTriggerData>.Data.TryGetValue(questID, out data) && IsComplete(BaseData<int, SceneMain>.Data[questID])) && (data.TriggerType == 2))
            {
                NoticeQueue.Add(questID);
                queued++;
            }
            return queued;
        }

        private static void Display(int questID)
        {
            // Shows the prompt's MiniStandingPaintID with an empty callback and empty text arrays.
            DramaCueManager.Instance.TurnOn(BaseData<int, PromptTriggerData>.Data[questID].MiniStandingPaintID, delegate {
            }, new string[0], new string[0]);
        }

        private static void OnUIVisible(int type, bool isVisible, string callerName)
        {
            if (type == 0)
            {
                TryDisplayAvailQuests();
            }
        }
    }
}
