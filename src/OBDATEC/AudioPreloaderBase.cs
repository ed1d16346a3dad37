/*
 * Queues audio events and preloads them one at a time as Voice through AudioPrefabController,
 * recording each one that finishes. Subclasses override StartPreloading and call BackgroundLoading
 * once per event. Only the head of _loadingQueue is in flight: each completion callback moves it
 * into _preloadList and requests the next head, until the queue empties and _isLoading drops.
 * ReleaseResources, which OnDestroy also runs, bumps _loadGeneration so that callbacks from the
 * abandoned chain are ignored. It then hands the in-flight event to a static releaser that waits
 * until the event has loaded, and releases every finished event at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace OBDATEC
{
    public class AudioPreloaderBase : MonoBehaviour
    {
        private bool _isLoading;
        /// <summary>
        /// Each callback lambda captures this value; after ReleaseResources bumps it, a late
        /// callback from the old chain no longer matches and is dropped.
        /// </summary>
        private int _loadGeneration = 0;
        private HashSet<string> _preloadList = new HashSet<string>();
        private Queue<string> _loadingQueue = new Queue<string>();

        /// <summary>
        /// These three statics are shared by every preloader subclass, so only one event can be
        /// waiting to be released at any time.
        /// </summary>
        private static AudioPreloaderBase _instance = null;
        private static bool _isReleasing = false;
        private static string _releasingEvent = string.Empty;

//---------------------------------------------------------------------------
        #region Public Function

        public float Progress
        {
            get
            {
                // The in-flight head still sits in the queue, so it counts as not done. Example: 3
                // loaded and 1 queued gives 3/4 = 0.75. With nothing loaded or queued, the result
                // is 1.
                if ((_loadingQueue.Count + _preloadList.Count) == 0)
                    return 1;
                else
                    return (float)_preloadList.Count / (_loadingQueue.Count + _preloadList.Count);
            }
        }

        private static AudioPreloaderBase Instance
        {
            get
            {
                if (_instance != null)
                    return _instance;

                // Created lazily and kept across scene loads, so the release coroutine keeps
                // running after the preloader that started it is destroyed.
                GameObject staticObject = new GameObject("AudioPreloaderStatic");
                DontDestroyOnLoad(staticObject);

                _instance = staticObject.AddComponent<AudioPreloaderBase>() as AudioPreloaderBase;
                return _instance;
            }
        }

        public virtual int StartPreloading()
        {
            // The base returns 0; subclasses return how many items they queued.
            return 0;
        }

        public void ReleaseResources()
        {
            if (_isLoading)
            {
                // The head may still be loading, so it goes to the static releaser, which polls
                // until it is ready.
                ReleaseInStatic(_loadingQueue.Peek());
                _isLoading = false;
                _loadGeneration++;
            }

            _loadingQueue.Clear();

            foreach (string eventName in _preloadList)
            {
                AudioPrefabController.Instance.ReleaseAudioByEvent(eventName);
            }
            _preloadList.Clear();
        }

//---------------------------------------------------------------------------
        #endregion

        protected virtual void OnDestroy()
        {
            ReleaseResources();
        }

        protected void BackgroundLoading(string eventName)
        {
            _loadingQueue.Enqueue(eventName);

            // A chain is already running, so this event is reached when the chain dequeues down to
            // it.
            if (!_isLoading)
            {
                _isLoading = true;
                int generation = _loadGeneration;

                AudioPrefabController.Instance.PreloadAudioPrefab(
                    gameObject,
                    _loadingQueue.Peek(),
                    AudioPrefabController.AudioType.Voice,
                    loaded => { if (generation == _loadGeneration) BackgroundLoadingCallback(loaded); });
            }
        }

        private void BackgroundLoadingCallback(string eventName)
        {
            // On a mismatch the head stays in the queue, and the request below asks for that same
            // head again.
            if (eventName.CompareTo(_loadingQueue.Peek()) == 0)
                _loadingQueue.Dequeue();
            else
                Debug.LogWarning("Loaded EventName \"" + eventName + "\" not equal to Queue.Peek : " + _loadingQueue.Peek());

            // HashSet.Add would already ignore the duplicate; this branch exists only to warn.
            if (!_preloadList.Contains(eventName))
                _preloadList.Add(eventName);
            else
                Debug.LogWarning("EventName Already loaded : " + eventName);

            if (_loadingQueue.Count != 0)
            {
                int generation = _loadGeneration;
                AudioPrefabController.Instance.PreloadAudioPrefab(
                gameObject,
                _loadingQueue.Peek(),
                AudioPrefabController.AudioType.Voice,
                loaded => { if (generation == _loadGeneration) BackgroundLoadingCallback(loaded); });
            }
            else
                _isLoading = false;
        }

        private bool IsAudioReady(string eventName)
        {
            // A length of -1 is taken to mean the event is not loaded yet.
            return AudioPrefabController.Instance.GetLengthByEventName(eventName) != -1;
        }

        private static void ReleaseInStatic(string loadingEvent)
        {
            // There is only one slot: a new event overwrites the waiting one, which is then never
            // released.
            if(_isReleasing)
                Debug.LogWarning("An EventName still waiting for released will be abandoned : " + _releasingEvent);

            _releasingEvent = loadingEvent;
            // If the coroutine is already running, it picks up the new name on its next poll.
            if (!_isReleasing)
                Instance.StartCoroutine(Instance.BackgrounReleasing());
        }

        private IEnumerator BackgrounReleasing()
        {
            _isReleasing = true;

            // Polls every 0.1 s and releases once the event reports a length, then empties the
            // slot to end the loop.
            while(!string.IsNullOrEmpty(_releasingEvent))
            {
                yield return new WaitForSeconds(0.1f);

                if (IsAudioReady(_releasingEvent))
                {
                    AudioPrefabController.Instance.ReleaseAudioByEvent(_releasingEvent);
                    _releasingEvent = string.Empty;
                }
            }

            _isReleasing = false;
            yield return null;
        }
    }
}
