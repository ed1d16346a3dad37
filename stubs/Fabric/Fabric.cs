// Stand-in for the Fabric audio middleware (namespace Fabric): audio components form a tree whose
// volume is kept; the event manager knows its event names and the components listening to each.
// No sound is played; posting an event answers whether anything listens to it.
using System.Collections.Generic;
using UnityEngine;

namespace Fabric
{
    public enum EventAction
    {
        PlaySound,
        StopSound,
        PostEvent,
    }

    public enum EventTriggerType
    {
        GenericEvent,
    }

    public class Component : MonoBehaviour
    {
        public float Volume = 1f;

        private readonly List<Component> mChildren = new List<Component>();
        private Component mParent;

        public void Initialise(Component parent)
        {
            mParent = parent;
        }

        public void AddComponent(Component child)
        {
            if (child != null && !mChildren.Contains(child))
            {
                mChildren.Add(child);
                child.mParent = this;
            }
        }

        public void RemoveComponent(Component child)
        {
            if (mChildren.Remove(child))
            {
                child.mParent = null;
            }
        }
    }

    public class AudioComponent : Component
    {
        public AudioClip AudioClip;
    }

    public class EventListener : MonoBehaviour
    {
        public string _eventName = "";
    }

    public class EventTrigger : MonoBehaviour
    {
        public string _eventName = "";
        public EventTriggerType _eventTriggerType;
        public EventAction _eventAction;
        public float _delay;
        public float _probability = 100f;
        public bool _ignoreGameObject;
        public bool _addToQueue;
    }

    public class EventManager : MonoBehaviour
    {
        private static EventManager s_instance;

        public List<string> _eventList = new List<string>();

        private readonly Dictionary<string, List<Component>> mListeners = new Dictionary<string, List<Component>>();

        public static EventManager Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = FindObjectOfType<EventManager>();
                }
                return s_instance;
            }
        }

        public bool RegisterListener(Component component, string eventName)
        {
            List<Component> list;
            if (!mListeners.TryGetValue(eventName, out list))
            {
                list = new List<Component>();
                mListeners[eventName] = list;
            }
            if (!list.Contains(component))
            {
                list.Add(component);
            }
            return true;
        }

        public bool UnregisterListener(Component component, string eventName)
        {
            List<Component> list;
            return mListeners.TryGetValue(eventName, out list) && list.Remove(component);
        }

        public bool PostEvent(string eventName)
        {
            return PostEvent(eventName, EventAction.PlaySound, null, null);
        }

        public bool PostEvent(string eventName, GameObject parentGameObject)
        {
            return PostEvent(eventName, EventAction.PlaySound, null, parentGameObject);
        }

        public bool PostEvent(string eventName, EventAction eventAction)
        {
            return PostEvent(eventName, eventAction, null, null);
        }

        /// <summary>
        /// eventAction, parameter and parentGameObject are ignored in this stub, unlike Fabric,
        /// where the action decides whether the event plays or stops its sounds and the object is
        /// where they sound.
        /// </summary>
        public bool PostEvent(string eventName, EventAction eventAction, object parameter, GameObject parentGameObject)
        {
            List<Component> list;
            return eventName != null && mListeners.TryGetValue(eventName, out list) && list.Count > 0;
        }
    }

    public class FabricManager : MonoBehaviour
    {
        private static FabricManager s_instance;

        public static FabricManager Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = FindObjectOfType<FabricManager>();
                }
                return s_instance;
            }
        }

        public void Stop(float fadeTime) { }
    }
}

namespace Fabric.Core
{
    // Nothing of this namespace is called; this type lets "using Fabric.Core;" resolve.
    public static class NamespaceDoc { }
}
