/*
 * Shows one animation prefab per UIAnimationType and hides it a set number of seconds later.
 * Callers use the Instance manager, which loads a missing prefab asynchronously through
 * UIPrefabManager. In the load callback it registers the object's UIAnimationPlayer in the static
 * _animationUIList, and later plays of that type just reactivate it. Finish callbacks and delay
 * overrides live in static dictionaries keyed by the enum's int value, and a delay override only
 * reaches a player when its prefab is first registered. Each play starts a timer coroutine that
 * calls the type's callback and then deactivates the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenlebex.Framework.Logging;
using Zenlebex.Framework;
using UnityEngine;

namespace OBDATEC
{
    public class UIAnimationPlayer : MonoBehaviour
    {
        /// <summary>
        /// Each member's int value is the key used in all three static dictionaries below.
        /// </summary>
        public enum UIAnimationType
        {
            AnimationUI_missiontarget,
            AnimationUI_Loading,
            AnimationUI_PartyReady
        }

        /// <summary>
        /// Optional label on a loaded animation prefab; the info overload of PlayAnimation writes
        /// its text here when the reference is set.
        /// </summary>
        public UILabel Info1;

        /// <summary>
        /// Manager created lazily by Instance; it owns the load and timer coroutines, while each
        /// loaded animation object carries its own UIAnimationPlayer component.
        /// </summary>
        private static UIAnimationPlayer _instance = null;

        /// <summary>
        /// Shared by every UIAnimationPlayer component, with one registered player per type. A
        /// destroyed entry compares equal to null under Unity's overloaded ==, so PlayAnimation
        /// then loads the prefab again.
        /// </summary>
        private static Dictionary<int, UIAnimationPlayer> _animationUIList = new Dictionary<int, UIAnimationPlayer>();
        /// <summary>
        /// Finish callback per type, looked up by the finishing player in AnimeFinished.
        /// </summary>
        private static Dictionary<int, Action> _finishCallBackList = new Dictionary<int, Action>();
        /// <summary>
        /// Delay overrides per type, copied into a player only when _setupUIAnimationPlayer
        /// registers it.
        /// </summary>
        private static Dictionary<int, float> _finishTimeList = new Dictionary<int, float>();

        public static UIAnimationPlayer Instance
        {
            get
            {
                // The created object is neither parented nor kept across scene loads here, so once
                // it is destroyed _instance compares equal to null and the next access builds a
                // new manager.
                if (_instance == null)
                {
                    GameObject go = new GameObject("UIAnimationPlayer_Manager");
                    _instance = go.AddComponent<UIAnimationPlayer>();

                    return _instance;
                }
                else
                {
                    return _instance;
                }
            }
        }

        //take effect when UIAnimationPlayer.prefab lost it`s AnimationUIPlayer script component
        public float DelatFinishTime = 2;

        /// <summary>
        /// Set only on registered players; AnimeFinished uses it to find the callback for this
        /// object's type.
        /// </summary>
        private UIAnimationType _animaType;
        /// <summary>
        /// Prefab names with a load in flight, held on the manager instance; a second request for a
        /// listed name returns without showing anything.
        /// </summary>
        private List<string> loadingAnimationList = new List<string>();

        public void PlayAnimation(string prefabName, UIAnimationType type)
        {
            int animationUIType = (int)type;
            // A missing key and a destroyed registered object are both treated as not loaded.
            if (!_animationUIList.ContainsKey(animationUIType) || _animationUIList[animationUIType] == null)
            {
                if (loadingAnimationList.Contains(prefabName))
                {
                    return;
                }
                loadingAnimationList.Add(prefabName);
                List<object> objlist = new List<object>();
                objlist.Add(prefabName);
                // The callback reads this list by position: 0 is the prefab name, 1 is the type.
                objlist.Add(type);
                StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(gameObject, _playCallback, objlist, "ResourcesAB/AnimationUI/" + prefabName, "UI Root", true));
            }
            else
            {
                _animationUIList[animationUIType].gameObject.SetActive(true);
                // The enumerator belongs to the registered player, so AnimeFinished acts on that
                // object, but the coroutine is owned by this manager and keeps running while that
                // object is inactive. Each replay starts another timer, and each timer fires
                // independently.
                StartCoroutine(_animationUIList[animationUIType]._doDelatFinish(_animationUIList[animationUIType].DelatFinishTime));
            }
        }

        public void PlayAnimation(string prefabName, UIAnimationType type, string info)
        {
            int animationUIType = (int)type;
            if (!_animationUIList.ContainsKey(animationUIType) || _animationUIList[animationUIType] == null)
            {
                if (loadingAnimationList.Contains(prefabName))
                {
                    return;
                }
                loadingAnimationList.Add(prefabName);
                List<object> objlist = new List<object>();
                objlist.Add(prefabName);
                objlist.Add(type);
                // Position 2 holds the label text that _playCallbackInfo1 reads.
                objlist.Add(info);
                StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(gameObject, _playCallbackInfo1, objlist, "ResourcesAB/AnimationUI/" + prefabName, "UI Root", true));
            }
            else
            {
                _animationUIList[animationUIType].gameObject.SetActive(true);
                if (_animationUIList[animationUIType].Info1 != null)
                {
                    _animationUIList[animationUIType].Info1.text = info;
                }
                StartCoroutine(_animationUIList[animationUIType]._doDelatFinish(_animationUIList[animationUIType].DelatFinishTime));
            }
        }

        /// <summary>
        /// Replaces any earlier callback for the type; a null callback is ignored, so it cannot
        /// clear a stored one.
        /// </summary>
        public void SetFinishCallBack(UIAnimationType type, Action callback)
        {
            if (callback != null)
            {
                int animationUIType = (int)type;
                if (!_finishCallBackList.ContainsKey(animationUIType))
                {
                    _finishCallBackList.Add(animationUIType, callback);
                }
                else
                {
                    _finishCallBackList[animationUIType] = callback;
                }
            }
        }

        /// <summary>
        /// An already registered player keeps its current DelatFinishTime; the stored value only
        /// applies when a prefab of this type is registered later.
        /// </summary>
        public void SetDelatFinishTime(UIAnimationType type, float second)
        {
            int animationUIType = (int)type;
            if (!_finishTimeList.ContainsKey(animationUIType))
            {
                _finishTimeList.Add(animationUIType, second);
            }
            else
            {
                _finishTimeList[animationUIType] = second;
            }
        }

        private void _playCallback(GameObject downloadedGameObject, List<object> paraObj)
        {
            string prefabName = (string)paraObj[0];
            UIAnimationType type = (UIAnimationType)paraObj[1];
            // Cleared before the null check so a failed load can be requested again.
            loadingAnimationList.Remove(prefabName);
            if (downloadedGameObject != null)
            {
                int animationUIType = (int)type;
                UIAnimationPlayer animationPlayer = downloadedGameObject.GetComponent<UIAnimationPlayer>();
                if (animationPlayer == null)
                {
                    // A prefab without the component gets one here, with the default
                    // DelatFinishTime of 2 seconds unless an override is stored.
                    animationPlayer = downloadedGameObject.AddComponent<UIAnimationPlayer>();
                }
                _setupUIAnimationPlayer(animationPlayer, type);
                // Reads back the entry that _setupUIAnimationPlayer has just registered.
                StartCoroutine(_animationUIList[animationUIType]._doDelatFinish(_animationUIList[animationUIType].DelatFinishTime));
            }
            else
            {
                CommonLogger.Error("[UIAnimationPlayer._playCallback] UI-" + prefabName + " Can't Find");
            }
        }

        private void _playCallbackInfo1(GameObject downloadedGameObject, List<object> paraObj)
        {
            string prefabName = (string)paraObj[0];
            UIAnimationType type = (UIAnimationType)paraObj[1];
            string info = (string)paraObj[2];
            loadingAnimationList.Remove(prefabName);
            if (downloadedGameObject != null)
            {
                int animationUIType = (int)type;
                UIAnimationPlayer animationPlayer = downloadedGameObject.GetComponent<UIAnimationPlayer>();
                if (animationPlayer == null)
                {
                    animationPlayer = downloadedGameObject.AddComponent<UIAnimationPlayer>();
                }
                _setupUIAnimationPlayer(animationPlayer, type);
                if (_animationUIList[animationUIType].Info1 != null)
                {
                    _animationUIList[animationUIType].Info1.text = info;
                }
                StartCoroutine(_animationUIList[animationUIType]._doDelatFinish(_animationUIList[animationUIType].DelatFinishTime));
            }
            else
            {
                CommonLogger.Error("[UIAnimationPlayer._playCallback] UI-" + prefabName + " Can't Find");
            }
        }

        /// <summary>
        /// Must run before the timer starts, because it sets the type AnimeFinished looks up and
        /// applies the stored delay. Registering replaces any earlier player for the type, such as
        /// a destroyed one.
        /// </summary>
        private void _setupUIAnimationPlayer(UIAnimationPlayer animationPlayer, UIAnimationType type)
        {
            int animationUIType = (int)type;
            animationPlayer._animaType = type;
            if (_finishTimeList.ContainsKey(animationUIType))
            {
                animationPlayer.DelatFinishTime = _finishTimeList[animationUIType];
            }
            if (!_animationUIList.ContainsKey(animationUIType))
            {
                _animationUIList.Add(animationUIType, animationPlayer);
            }
            else
            {
                _animationUIList[animationUIType] = animationPlayer;
            }
        }

        /// <summary>
        /// Waits the given seconds in scaled game time, then finishes this player.
        /// </summary>
        private IEnumerator _doDelatFinish(float delatFinishTime)
        {
            yield return new WaitForSeconds(delatFinishTime);
            AnimeFinished();
        }

        /// <summary>
        /// Runs on the registered player. The callback is invoked before the object is deactivated,
        /// so it still sees the object active.
        /// </summary>
        private void AnimeFinished()
        {
            if (_finishCallBackList.ContainsKey((int)_animaType) && _finishCallBackList[(int)_animaType] != null)
            {
                _finishCallBackList[(int)_animaType]();
            }
            gameObject.SetActive(false);
        }
    }
}
