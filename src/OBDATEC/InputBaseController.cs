/*
 * Shows a modal input dialog built from two prefabs. Init turns on the blocking panel and loads
 * the frame prefab. The frame's load callback then loads a center prefab chosen by ControllerType,
 * parents it under CenterSetParent and turns on both the center's InputAbstractController and the
 * frame. The blocking panel is released after that, or as soon as either load returns null.
 * Confirm and cancel each fire their callback at most once, turn the center off and close the
 * frame. The frame destroys itself when its reverse tween ends.
 */
using UnityEngine;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using System.Collections.Generic;
using System;

namespace OBDATEC
{
    /// <summary>
    /// Contract for a center prefab: TurnOn receives the dialog info, GetInputValue is read on
    /// confirm, and TurnOff runs on either button.
    /// </summary>
    public abstract class InputAbstractController : MonoBehaviour
    {
        public abstract void TurnOn(InputInfo info);

        public abstract void TurnOff();

        public abstract string GetInputValue();
    }

    public class InputInfo
    {
        public string Title;

        /// <summary>
        /// An empty string keeps the label text already in the button prefab; see TurnOn.
        /// </summary>
        public string YesButtonWord = string.Empty;

        public string NoButtonWord = string.Empty;
    }

    public class InputKakinInfo : InputInfo
    {
        public string MachineName;

        public int BuyItemCount;

        public int OwnValue;

        public int CostValue;

        public ClientPlugin.MallTableList KakinData;

        public int CurrencyID;

        public bool IsNeedDetailIText;

        public string Context;
    }

    public class InputBaseController : MonoBehaviour
    {
        private const string _curPrefabPath = "ResourcesAB/CommonUINew/";

        private const string _curPrefabName = "InputValueInfo";

        public enum ControllerType
        {
            InputValue,
            InputString,
            KakinCheck
        }
                
	    public UIPlayTween PlayTween;
	    
	    public UILabel Title;
	      
        public UIButton NextButton;
        
        public UIButton PrevButton;

        public Transform CenterSetParent;

	    private System.Action<string> _callbackNext;

        private System.Action _callbackPrev;

        private InputAbstractController _abstractInstance;

        public static void Init(MonoBehaviour mono,
                                InputInfo inputInfo,
                                System.Action<string> nextCallback,
                                System.Action prevCallback = null,
                                ControllerType type = ControllerType.InputValue)
        {
            var callback = new ResourceManager.GameObjectCallback(delegate(GameObject frame, List<object> frameListParam)
			{
				if (frame == null)
				{
					CommonLogger.Error("[InputBaseController.Init] frame is null");

					// Released here as well, so a failed load doesn't leave input blocked.
					Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.InputBaseController);

					return;
				}

                // Declared before callbackF so the closure can capture it. It is assigned from the
                // frame before the center load starts, so it is already set when callbackF runs.
                InputBaseController instance = null;

                var callbackF = new ResourceManager.GameObjectCallback(delegate(GameObject center, List<object> centerListParam)
                {
                    if (center == null)
				    {
					    CommonLogger.Error("[InputBaseController.Init] center is null");

					    Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.InputBaseController);

					    return;
				    }

                    instance._abstractInstance = center.GetComponent<InputAbstractController>();

                    instance._abstractInstance.transform.SetParent(instance.CenterSetParent);

                    instance._abstractInstance.TurnOn(inputInfo);

                    instance.TurnOn(inputInfo, nextCallback, prevCallback);

					Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.InputBaseController);
                });

                instance = frame.GetComponent<InputBaseController>();

                // Started on the frame's own component, so this coroutine belongs to the frame
                // object rather than to the caller.
                instance.StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(instance.gameObject, callbackF, _curPrefabPath + GetCenterPrefabNameByControllerType(type), "UI Root", true));
			});

            Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.InputBaseController, 50);

            mono.StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(mono.gameObject, callback, _curPrefabPath + _curPrefabName, "UI Root", true));
        }

        public void OnConfirmClicked()
        {
            if (_callbackNext != null)
            {
                // The value is read before TurnOff, and the callback is cleared so a second click
                // can't fire it again.
                _callbackNext(this._abstractInstance.GetInputValue());

                _callbackNext = null;
            }

            this._abstractInstance.TurnOff();

            this.TurnOff();
        }

        public void OnCancelClicked()
        {
            if (_callbackPrev != null)
            {
                _callbackPrev();

                _callbackPrev = null;
            }

            this._abstractInstance.TurnOff();

            this.TurnOff();
        }

        public void TurnOn(InputInfo inputInfo,
                           System.Action<string> nextCallback,
                           System.Action prevCallback)
        {
            this._callbackNext = nextCallback;
            this._callbackPrev = prevCallback;

            Title.text = inputInfo.Title;

            // Clearing first keeps exactly one handler per button if TurnOn runs again on the same
            // object.
            NextButton.onClick.Clear();
            NextButton.onClick.Add(new EventDelegate(OnConfirmClicked));

            PrevButton.onClick.Clear();
            PrevButton.onClick.Add(new EventDelegate(OnCancelClicked));

            if (inputInfo.YesButtonWord != string.Empty)
            {
                NextButton.gameObject.GetComponentInChildren<UILabel>().text = inputInfo.YesButtonWord;
            }

            if (inputInfo.NoButtonWord != string.Empty)
            {
                PrevButton.gameObject.GetComponentInChildren<UILabel>().text = inputInfo.NoButtonWord;
            }

            // Registered under the GameObject name with TurnOff so the recorder can close the
            // dialog; TurnOff removes that same name.
            UIStateRecorder.Instance.Add(new UIStateRecord(this.gameObject.name, this.TurnOff));

            // Plays the open tween forward; TurnOff later plays it in reverse.
            PlayTween.Play(true);
        }

        public void TurnOff()
        {
            UIStateRecorder.Instance.Remove(this.gameObject.name);

            EventDelegate.Callback callback = delegate ()
            {
                this._callbackNext = null;
                this._callbackPrev = null;

                this.gameObject.SetActive(false);

                Destroy(this.gameObject);
            };

            // onFinished is cleared so only this teardown runs. The object is destroyed once the
            // reverse tween ends, not right away.
            this.PlayTween.onFinished.Clear();
            this.PlayTween.onFinished.Add(new EventDelegate(callback));
            this.PlayTween.Play(false);
        }

        private static string GetCenterPrefabNameByControllerType(ControllerType type)
        {
            switch (type)
            {
                case ControllerType.InputValue:
                    return "InputValueSet";
                case ControllerType.InputString:
                    return "InputValueStringSet";
                case ControllerType.KakinCheck:
                    return "KakinCheckInfo";
            }

            // An unknown type gives an empty name, so the load path is just the folder.
            return string.Empty;
        }
    }
}
