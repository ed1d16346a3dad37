/*
 * Shows guide prefabs that load asynchronously one at a time, using static state shared by all
 * instances. Play queues a path under the Drama resource folder; if no load is running, it raises
 * the block panel, disables the drama skip collider and starts loading the head of the queue. Each
 * DownloadCallback dequeues that path, validates the instance, records it, fades it in and starts
 * the next load, and it lowers the block panel once requests run out. Finishing fades out the
 * oldest loaded guide, then releases it and runs the base finish.
 */
using System;
using UnityEngine;
using System.Collections;
using Zenlebex.Framework;
using System.Collections.Generic;

namespace OBDATEC
{
    public class GuideAction : BaseDramaAction
    {
        private const int _depthStartIndex = 10;
        private const int _guildPanelStartDepth = 200;


        private const string Dir = "ResourcesAB/Drama/";
        /// <summary>
        /// The static queues and table are shared by every GuideAction, so the instance whose
        /// callback drives the load chain also processes paths queued by other instances; full
        /// paths serve as keys.
        /// </summary>
        private static Queue<string> RequestQueue;
        private static Queue<string> LoadedPathList;
        private static Dictionary<string, GameObject> LoadedInstanceTable;
        /// <summary>
        /// True while a load chain runs, which stops Play from starting a second chain at the same
        /// time.
        /// </summary>
        private static bool _isLoading;

        public GuideAction(BaseDramaActor actor)
            : base(actor)
        {
            if(RequestQueue == null)
            {
                RequestQueue = new Queue<string>();
            }

            if(LoadedPathList == null)
            {
                LoadedPathList = new Queue<string>();
            }

            if(LoadedInstanceTable == null)
            {
                LoadedInstanceTable = new Dictionary<string, GameObject>();
            }
        }

        private void SetDownloadState(bool isLoading)
        {
            _isLoading = isLoading;
        }

        private bool GetDownloadState()
        {
            return _isLoading;
        }

        public override void Play(string[] actionParams)
        {
            BaseDramaActor mSelf = _actor;
            Queue<string> downloadQueue = RequestQueue;
            var instanceName = actionParams[0];
            // Queued before the state check, so a request made during loading is picked up later
            // by CheckDownloadQueue.
            downloadQueue.Enqueue(Dir + instanceName);
            if(GetDownloadState())
                return;
            SetBlockPanel(true, mSelf);
            SetDownloadState(true);
            DramaManager.Instance.SkipCollider.enabled = false;
            // The path stays in the queue until DownloadCallback dequeues it, which is why Peek is
            // used here.
            DramaManager.Instance.StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(DramaManager.Instance, DownloadCallback, downloadQueue.Peek(), true));
        }

        public override void Skip()
        {
            base.Skip();
        }

        protected override void OnActionFinished()
        {
            // If nothing is loaded, for example because every load failed, the action finishes
            // directly; otherwise the oldest guide fades out first.
            if(LoadedPathList.Count == 0)
            {
                base.OnActionFinished();
                return;
            }
            var current = LoadedInstanceTable[LoadedPathList.Peek()];
            PlayTweener(false, current, OnTweenerReverseFinished);
        }

        private void DownloadCallback(GameObject downloadItem, List<object> paraObj)
        {
            Queue<string> downloadQueue = RequestQueue;
            // Assumes completions arrive in request order, which holds because only one load runs
            // at a time.
            string currentPath = downloadQueue.Dequeue();
            BaseDramaActor mSelf = _actor;
            if(!CheckDownloadObj(downloadItem))
            {
                // A failed load still finishes the action and continues the chain, so later
                // requests are still processed.
                OnActionFinished();
                CheckDownloadQueue(mSelf, downloadQueue);
                return;
            }

            downloadItem.transform.SetParent(mSelf.transform.parent);

            downloadItem.transform.localScale = Vector3.one;
            // A path already in the table is logged instead of tracked, and the table keeps its
            // first instance.
            if(!LoadedInstanceTable.ContainsKey(currentPath))
            {
                LoadedPathList.Enqueue(currentPath);
                LoadedInstanceTable.Add(currentPath, downloadItem);
            }
            else
            {
                Debug.LogError("Load twice in GuideAction, Path : " + currentPath);
            }
            GuideActionPrefabController prefabController = downloadItem.GetComponent<GuideActionPrefabController>();
            // The prefab's controller invokes OnActionFinished, which starts the fade-out of the
            // oldest loaded guide.
            prefabController.NextDelegate = OnActionFinished;
            PlayTweener(true, downloadItem, null);
            CheckDownloadQueue(mSelf, downloadQueue);
        }

        private void CheckDownloadQueue(BaseDramaActor actor, Queue<string> downloadQueue)
        {

            // Loads run one after another, and the chain ends and unblocks input only once the
            // request queue is empty.
            if(downloadQueue.Count != 0)
            {
                actor.StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(actor.gameObject, DownloadCallback, downloadQueue.Peek(), true));
                return;
            }

            SetBlockPanel(false, actor);
            SetDownloadState(false);
        }

        private void PlayTweener(bool value, GameObject image, EventDelegate.Callback onFinished)
        {
            TweenAlpha fadeTween = image.GetComponent<TweenAlpha>();
            fadeTween = fadeTween == null ? image.AddComponent<TweenAlpha>() : fadeTween;
            // The tween runs from 0 to 1 for the fade-in; playing with false runs the same tween
            // in reverse to fade out.
            fadeTween.from = 0;
            fadeTween.to = 1f;
            fadeTween.duration = DramaManager.Instance.GuideFadeInOutDuration;

            UIPlayTween ui = image.GetComponent<UIPlayTween>();
            ui = ui == null ? image.AddComponent<UIPlayTween>() : ui;
            ui.trigger = AnimationOrTween.Trigger.OnActivate;
            ui.ifDisabledOnPlay = AnimationOrTween.EnableCondition.EnableThenPlay;

            // Clearing first keeps callbacks from an earlier play from firing again on this one.
            ui.onFinished.Clear();
            ui.onFinished.Add(new EventDelegate(onFinished));
            ui.Play(value);
        }

        private bool CheckDownloadObj(GameObject downloadItem)
        {
            // A prefab is accepted only if it exists and has both a GuideActionPrefabController
            // and a UIPanel; a destroyed object fails this implicit bool check.
            if(!downloadItem)
            {
                Debug.LogError("[GuideAction.Play] downloadItem is null");
                return false;
            }

            var prefabController = downloadItem.GetComponent<GuideActionPrefabController>();
            if(!prefabController)
            {
                Debug.LogError("[GuideAction.AssetBundleCallback] Need to add [GuideActionPrefabController] Component. Object name is [" + downloadItem.name + "]");
                return false;
            }

            UIPanel panel = downloadItem.GetComponent<UIPanel>();
            if(panel == null)
            {
                Debug.LogError("[GuideAction.AssetBundleCallback] Need to add [UIPanel] Component. Object name is [" + downloadItem.name + "]");
                return false;
            }
            return true;
        }
        private void OnTweenerReverseFinished()
        {
            string branchPath = LoadedPathList.Dequeue();
            if(LoadedPathList.Count == 0)
            {
                // The skip collider comes back only when the last loaded guide is gone, so
                // skipping stays disabled while any guide is on screen.
                DramaManager.Instance.SkipCollider.enabled = true;
            }
            DramaManager.Instance.State = DramaManager.DramaState.Playing;

            ReleaseObj(branchPath);
            base.OnActionFinished();
        }
        private void ReleaseObj(string path)
        {
            // Drops the texture reference, destroys the instance, removes its key and releases the
            // path's resource through UIPrefabManager.
            var currentObj = LoadedInstanceTable[path];
            UITexture t = currentObj.GetComponentInChildren<UITexture>();
            if(t && t.mainTexture)
            {
                t.mainTexture = null;
            }
            currentObj.SetActive(false);
            UnityEngine.Object.Destroy(currentObj);
            LoadedInstanceTable.Remove(path);
            Singleton<UIPrefabManager>.Instance.ReleaseResourceSpec(path);
        }
    }
}
