/*
 * Runs the main UI group as a lazily created singleton and wraps the base open and close with a
 * background alpha tween and input routing. Open activates the background and fades it in, stops
 * the main camera from receiving event rays and hides the Normal UI type. Close fades the
 * background out and deactivates it once the fade ends. OnCloseFinished then restores camera
 * events and, while IsNeedShowBattleUI is set, shows the Normal UI type again. In a Classroom
 * scene the instance is spawned from the pooled mainUI prefab; in other scenes a bare placeholder
 * GameObject with this component is created.
 */
using Zenlebex.Framework;
using Zenlebex.Framework.Tools;
using Zenlebex.WB;
using UnityEngine;
using OBDATEC.Protocol;
using OBDATEC.Common;

namespace OBDATEC
{
    /// <summary>
    /// 主界面
    /// </summary>
    public class UIMgrMainUI : UIGroupManager
    {
        /// <summary>
        /// When false, OnCloseFinished leaves the Normal UI type hidden after the menu closes.
        /// </summary>
        public bool IsNeedShowBattleUI = true;
        /// <summary>
        /// 背景(Alpha Tween)
        /// </summary>
        public UITweener BackgroundTweener;

        static UIMgrMainUI _instance = null;
        /// <summary>
        /// 返回实例; 如果没有需求创建
        /// </summary>
        public static UIMgrMainUI Instance
        {
            get
            {
                // The instance is created only on the first access while _instance is null. Later
                // reads return the same object.
                if (_instance == null)
                {
                    if (SceneManager.Instance.CurrentSceneType == SceneType.Classroom)
                    {
                        GameObject go = PoolHelper.Spawn("CommonUI", "ResourcesAB/CommonUI/mainUI");
                        _instance = go.GetComponent<UIMgrMainUI>();
                    }
                    else
                    {
                        // The placeholder component has no BackgroundTweener assigned, so Open and
                        // Close skip the tween steps on it.
                        GameObject go = new GameObject("_dummuyUIMgrMainUI");
                        _instance = go.AddComponent<UIMgrMainUI>();
                    }
                }

                return _instance;
            }
        }

        static bool _isMainUIOpening = false;
        /// <summary>
        /// 关闭主界面
        /// </summary>
        public static void CloseMainUI()
        {
            // Does nothing if no instance exists, so closing never creates one the way reading
            // Instance does.
            if (_instance != null)
            {
                _instance.Close();
            }
        }

        /// <summary>
        /// 重写打开事件
        /// </summary>
        public override void Open() 
        {
            //打开背景使底部东西(GUI)看不见
            UIUtility.ObjectSetActive(BackgroundTweener, true);

            //不接收事件射线
            CameraManager.SetCameraCanReceiveEvent(Camera.main, false);
            
            UserInputManager.Instance.UIEvent.UIVisiable(GUIUtilityNew.UIType.Normal, false, "[UIMgrMainUI.Open]");

            if (BackgroundTweener != null)
            {
                BackgroundTweener.onFinished.Clear();
                // The finished callback clears the list itself, so it runs once per play.
                BackgroundTweener.onFinished.Add(new EventDelegate(()=> {
                    UIUtility.ObjectSetActive(BackgroundTweener, true);
                    BackgroundTweener.onFinished.Clear();
                }));

                BackgroundTweener.PlayForward();
            }
            base.Open();
        }
        /// <summary>
        /// 重写关闭界面
        /// </summary>
        public override void Close()
        {
            if (BackgroundTweener != null)
            {
                BackgroundTweener.onFinished.Clear();
                BackgroundTweener.onFinished.Add(new EventDelegate(() =>
                {
                    // The background is deactivated only after the reverse play finishes, so the
                    // fade-out stays visible.
                    UIUtility.ObjectSetActive(BackgroundTweener, false);
                    BackgroundTweener.onFinished.Clear();
                }));

                BackgroundTweener.PlayReverse();
            }

            base.Close();

        }

        protected override void OnCloseFinished(UIGroup lastGroup)
        {
            // Camera event rays are turned back on only after the close has finished, not when
            // Close is called.
            CameraManager.SetCameraCanReceiveEvent(Camera.main, true);

            if (IsNeedShowBattleUI)
            {
                UserInputManager.Instance.UIEvent.UIVisiable(GUIUtilityNew.UIType.Normal, true, "[UIMgrMainUI.OnCloseFinished]");
            }

            base.OnCloseFinished(lastGroup);
        }


        void Awake()
        {
            // The background starts hidden until the first Open.
            UIUtility.ObjectSetActive(BackgroundTweener, false);
        }
    }
}
