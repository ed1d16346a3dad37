/*
 * Shows a story-chapter card for a scene. Download instantiates the chapter UI prefab and passes
 * it the scene id, and TurnOn looks the scene up and starts two coroutines on the caller's
 * MonoBehaviour. The first loads the background texture, fills in the title and content, plays the
 * opening tween and animator state, waits _animationDuration, then plays the tween backwards and
 * destroys the card when it finishes. The second waits _startDownloadDrama seconds and then runs
 * the caller's callback, independently of the card animation.
 */
namespace OBDATEC
{
    using Zenlebex.Framework;
    using Zenlebex.Framework.Logging;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using OBDATEC.Common;

    public class DramaStoryChapterUtility : MonoBehaviour
    {
        public Animator ChapterAnimator;
        public UITexture Background;
        public UILabel Title;
        public UILabel Content;
        public UIPlayTween Tweener;
        [SerializeField]
        private int _testID;
        [SerializeField]
        private string _downloadTexture;
        [SerializeField]
        private string _animationState;
        [SerializeField]
        private float _animationDuration;
        [SerializeField]
        private float _startDownloadDrama;

        /// <summary>
        /// Deactivating first hides the card this frame, because Destroy only takes effect at the
        /// end of the frame.
        /// </summary>
        private void DoDestroySelf()
        {
            base.gameObject.SetActive(false);
            UnityEngine.Object.Destroy(base.gameObject); 
        }

        private IEnumerator DownloadDrama(Action callback)
        {
            yield return new WaitForSeconds(_startDownloadDrama);
            callback();
            callback = null;
        }

        [ContextMenu("Test")]
        public void Test()
        {
            this.TurnOn(_testID, this, null);
        }

        public static void Download(int sceneID, MonoBehaviour mono, Action callback)
        {
            // The caller's callback is wrapped to run at most once. When the prefab fails to load
            // or lacks this component, the callback runs at once so the caller is not left
            // waiting, and the stray instance is destroyed.
            ResourceManager.GameObjectCallback callback2 = delegate (GameObject instance, List<object> listParam) {
                Action action = delegate {
                    if (callback != null)
                    {
                        callback();
                        callback = null;
                    }
                };
                if (instance == null)
                {
                    CommonLogger.Error("[DramaStoryChapterUtility.DownloadStoryChapter] downloadedGameObject is null");
                    action();
                }
                else
                {
                    DramaStoryChapterUtility component = instance.GetComponent<DramaStoryChapterUtility>();
                    if (component == null)
                    {
                        CommonLogger.Error("[DramaStoryChapterUtility.DownloadStoryChapter] instance [" + instance.name + "] not contain component [DramaStoryChapterUtility]");
                        action();
                        instance.SetActive(false);
                        UnityEngine.Object.Destroy(instance);
                    }
                    else
                    {
                        // The instance is inactive at this point, so TurnOn starts its coroutines
                        // on mono; an inactive object cannot run coroutines of its own.
                        component.gameObject.SetActive(false);
                        component.TurnOn(sceneID, mono, action);
                    }
                }
            };
            mono.StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(mono.gameObject, callback2, "ResourcesAB/AnimationUI/AnimationUI_StoryChapter", "UI Root", true));
        }

        private IEnumerator DownloadBackground(int sceneID, MonoBehaviour mono, Action callback)
        {
            // The background is only set when the loaded asset is a Texture; anything else is
            // logged and the card keeps its current texture.
            UIPrefabManager.UnityObjectCallback downloadCallback = delegate (UnityEngine.Object instance, List<object> listParam) {
                if (instance == null)
                {
                    CommonLogger.Error("[DramaStoryChapterUtility.DownloadBackground] download asset is null");
                }
                else if (instance is Texture)
                {
                    this.Background.mainTexture = instance as Texture;
                }
                else
                {
                    CommonLogger.Error("[DramaStoryChapterUtility.DownloadBackground] Invalid type");
                }
            };
            SceneMain data = BaseData<int, SceneMain>.Data[sceneID];
            yield return mono.StartCoroutine(Singleton<UIPrefabManager>.Instance.GetAssetObjectAsync(base.gameObject, downloadCallback, "ResourcesAB/UI/" + data.StoryChapterBackground, true));
            // The title key is "CH" followed by the scene's MissionType; for example MissionType 3
            // looks up "CH3".
            this.Title.text = Localization.Get("CH" + data.MissionType);
            this.Content.text = Localization.Get(data.Name);
            this.Tweener.Play(true);
            this.ChapterAnimator.Play(this._animationState);
            yield return new WaitForSeconds(this._animationDuration);
            // Clearing first leaves DoDestroySelf as the only handler when the reverse play
            // finishes.
            this.Tweener.onFinished.Clear();
            this.Tweener.onFinished.Add(new EventDelegate(new EventDelegate.Callback(this.DoDestroySelf)));
            this.Tweener.Play(false);
        }

        public void TurnOn(int sceneID, MonoBehaviour mono, Action callback)
        {
            // For an unknown scene id the callback still runs before the card destroys itself, so
            // the caller goes on.
            if (!BaseData<int, SceneMain>.Data.ContainsKey(sceneID))
            {
                CommonLogger.Error("[DramaStoryChapterUtility.TurnOn] SceneMain not contain key [" + sceneID + "]");
                if (callback != null)
                {
                    callback();
                }
                this.DoDestroySelf();
            }
            else
            {
                // The background coroutine gets a null callback; only the delayed coroutine runs
                // the caller's callback.
                mono.StartCoroutine(this.DownloadBackground(sceneID, mono, null));
                mono.StartCoroutine(this.DownloadDrama(callback));
            }
        }
    }
}
