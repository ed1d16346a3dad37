/*
 * Owns the debug console. It creates the console from CMDWindowPrefab once, caches its widgets,
 * colliders and DebugCMDWindow, and starts it hidden. F12 switches between OnEnableDebug, which
 * connects the console with the MainPlayerInfoComponent in both directions and listens for object
 * clicks, and OnDisableDebug, which undoes these links. Each change of IsDebug activates or
 * deactivates the console object and enables or disables all cached widgets, colliders and the
 * console script. After each level load the console is created again if it is gone, and hidden.
 */
using UnityEngine;

using Zenlebex.Framework;
using OBDATEC;

namespace Zenlebex.Framework
{
    public class DebugCMDWindowController : MonoBehaviour
    {
        public GameObject CMDWindowPrefab;
        public MainPlayerInfoComponent Info;
        public GameObject Debug;
        public DebugCMDWindow DebugInfo;
        public UIWidget[] Widgets;
        public Collider[] Colliders;
        /// <summary>
        /// Starts true so that the first SetDebug(false) in Start counts as a change and turns off
        /// the cached widgets and colliders.
        /// </summary>
        public bool IsDebug = true;

        void OnLevelWasLoaded(int level)
        {
            // Start creates a console only when Debug is null, such as after the old one was
            // destroyed along with the scene.
            Start();
            
            SetDebug(false);
        }
        
        void Start()
        {
            if(Debug == null)
            {
                Debug = Instantiate(CMDWindowPrefab) as GameObject;
                
                if(Debug != null)
                {
                    Widgets = Debug.GetComponentsInChildren<UIWidget>();
                    Colliders = Debug.GetComponentsInChildren<Collider>();
                    DebugInfo = Debug.GetComponent<DebugCMDWindow>();
                    
                    SetDebug(false);
                }
            }
        }

        void Update()
        {
            if (Input.GetKeyUp(KeyCode.F12))
            {
                if (!IsDebug)
                {
                    OnEnableDebug();
                }
                else
                {
                    OnDisableDebug();                
                }
            }
        }
        
        void OnEnableDebug()
        {
            //GM 指令發送資訊給MainPlayer
            Info = FindObjectOfType(typeof(MainPlayerInfoComponent)) as MainPlayerInfoComponent;
            if (Info != null)
            {
                // If no MainPlayerInfoComponent is found, IsDebug stays false and the next F12
                // tries again. The click handler is added in either case.
                SetDebug(true);
                Info.AddDisplayMessageEvent(DebugInfo.DisplayMessage);
                DebugInfo.AddSendMessageEvent(Info.SendGMMessage);
            }
            Singleton<UserInputManager>.Instance.ClickObject.AddClickObjectEvent(OnClickObject);
        }

        void OnDisableDebug()
        {
            if (Info != null)
            {
                SetDebug(false);
                Info.RemoveDisplayMessageEvent(DebugInfo.DisplayMessage);
                DebugInfo.RemoveSendMessageEvent(Info.SendGMMessage);
            }
            
            if(Singleton<UserInputManager>.IsExistInstance)
            {
                Singleton<UserInputManager>.Instance.ClickObject.RemoveClickObjectEvent(OnClickObject);
            }
        }
        
        void OnClickObject(GameObject clickObj) 
        {
            if(IsDebug && clickObj != null)
            {
                PlayerInfoComponent pi = clickObj.GetComponent<PlayerInfoComponent>();
                if(pi != null)
                {
                    // Clicking a player object appends its ActorInfoID to the console input.
                    DebugInfo.AddStringToInput(pi.Info.ActorInfoID.ToString());
                }
            }
        }
        
        void SetDebug(bool debug)
        {
            if(Debug != null)
            {    
                Debug.SetActive(debug);
            }
            
            // Widgets, colliders and the console script are changed only when the state really
            // changes; the console object's active state is set on every call.
            if(IsDebug != debug) 
            {
                IsDebug = debug;
                for(int i=0;i<Widgets.Length;i++)
                {
                    Widgets[i].enabled = IsDebug;
                }
                for(int i=0;i<Colliders.Length;i++)
                {
                    Colliders[i].enabled = IsDebug;
                }
                DebugInfo.enabled = IsDebug;
            }
        }
    }
}
