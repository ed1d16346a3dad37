/*
 * Runs an NGUI menu page from opening to closing. Open reads its child objects by name: it
 * localizes labels, binds buttons, sets the panel depth and hooks tweens. It then plays every
 * tweener named "Tween" forward and registers a close action with UIStateRecorder. Closing plays
 * the same tweeners in reverse and counts each one in _animationCnt. OnActionFinishEvt counts them
 * down, and once nothing is running CloseNow acts on _state. In the NextPage state, which ChangeTo
 * leads to after its prefab loads, CloseNow opens the child page at this page's Depth and gives it
 * OnReturnEvt as its return callback; otherwise it destroys this page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Framework;

namespace OBDATEC
{
    public class MenuPage : MonoBehaviour
    {
        #region Config

        /// <summary>
        /// Callback to whoever opened this page. A Closing turn-off calls it with true and then
        /// clears it, so CloseNow does not report twice; a PrePage turn-off leaves it set, so
        /// CloseNow later calls it with false.
        /// </summary>
        public OnReturn Evt;
        /// <summary>
        /// Copied to the UIPanel in AutoDepth and passed unchanged to any child page opened through
        /// ChangeTo.
        /// </summary>
        public int Depth = 5;
        public UIStateController StateController;

        #endregion

        #region Method

        /// <summary>
        /// True while any counted tween is still running or a ChangeTo prefab load is pending; the
        /// click handlers use it to ignore input during transitions.
        /// </summary>
        public bool IsAnimationing
        {
            get
            {
                if (_animationCnt > 0 || _loading)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// AutoTweens must run before TurnOn, because it resets the counter and attaches the finish
        /// callbacks that TurnOn's forward tweens rely on. The recorded action closes this page in
        /// the Closing state.
        /// </summary>
        public virtual void Open(int depth, OnReturn evt)
        {
            gameObject.SetActive(true);
            Evt = evt;
            Depth = depth;
            AutoLabels();
            AutoButtons();
            AutoDepth();
            AutoTweens();
            TurnOn();
            UIStateRecorder.Instance.Add(new UIStateRecord(this.gameObject.name,
                () => { TurnOff(MenuState.Closing); }));
        }

        public virtual void ChangeTo(string pagename, string scriptname, object[] param = null)
        {
            // Requests are dropped while a load is in flight or once a hand-off to a next page has
            // started, so at most one child page is pending at a time.
            if (_loading || _state == MenuState.NextPage) return;
            _loading = true;
            StartCoroutine(OpenChangeMenuAsync(pagename,scriptname,param));
        }

        /// <summary>
        /// When a child page is open, the close is forwarded to it, and that page may forward it
        /// again, so the request reaches the innermost page.
        /// </summary>
        public virtual void Close()
        {
            if (_changeto != null)
            {
                _changeto.Close();
            }
            else
            {
                OnClickClose();
            }
        }

        /// <summary>
        /// Receives only the first extra parameter given to ChangeTo (paraObj[1]); any further
        /// parameters are not passed on.
        /// </summary>
        public virtual void Init(object param)
        {

        }

        #endregion

        #region cpp

        /// <summary>
        /// Decides what CloseNow does once the reverse tweens finish: open the child page
        /// (NextPage) or destroy this page and report to Evt.
        /// </summary>
        private MenuState _state;
        /// <summary>
        /// The page opened through ChangeTo; OnReturnEvt clears it when that page closes.
        /// </summary>
        private MenuPage _changeto;
        private bool _loading;

        protected virtual void OnClickDecision()
        {
            if (IsAnimationing) return;
        }

        /// <summary>
        /// Removes this page's recorder entry first, then turns off in the Closing state, which
        /// calls Evt(true).
        /// </summary>
        protected virtual void OnClickReturn()
        {
            UIStateRecorder.Instance.Remove(this.gameObject.name);
            TurnOff(MenuState.Closing);
        }

        protected virtual void OnClickClose()
        {
            if (IsAnimationing) return;
            UIStateRecorder.Instance.TurnOffAllOpenedUI();
        }

        /// <summary>
        /// PrePage keeps Evt, so the opener later gets false, and its OnReturnEvt shows it again
        /// through TurnOn.
        /// </summary>
        protected virtual void OnClickPrePage()
        {
            if (IsAnimationing) return;
            UIStateRecorder.Instance.Remove(this.gameObject.name);
            TurnOff(MenuState.PrePage);
        }

        /// <summary>
        /// The counter is reset and then raised once per forward tween. A page with no "Tween"
        /// objects ends at 0 and is not animating.
        /// </summary>
        protected void TurnOn()
        {
            _animationCnt = 0;
            gameObject.SetActive(true);
            _state = MenuState.Opening;
            if (_tweeners != null)
            {
                for (int i = 0; i < _tweeners.Length; i++)
                {
                    if (_tweeners[i].name == "Tween")
                    {
                        _tweeners[i].PlayForward();
                        _animationCnt++;
                    }
                }
            }
        }

        /// <summary>
        /// The counter is not reset here, so each reversed tween adds one. With no matching
        /// tweeners it stays at 0 and the page closes at once.
        /// </summary>
        protected void TurnOff(MenuState state)
        {
            _state = state;
            if (state == MenuState.Closing && Evt != null)
            {
                Evt(true);
                Evt = null;
            }
            if (_tweeners != null)
            {
                for (int i = 0; i < _tweeners.Length; i++)
                {
                    if (_tweeners[i].name == "Tween")
                    {
                        _tweeners[i].PlayReverse();
                        _animationCnt++;
                    }
                }
                if (_animationCnt == 0)
                {
                    CloseNow();
                }
            }
            else
            {
                CloseNow();
            }
        }

        /// <summary>
        /// Return callback that this page hands to its child. True means the child closed for good,
        /// so this page closes as well and the chain unwinds; false shows this page again.
        /// </summary>
        protected virtual void OnReturnEvt(bool isClose)
        {
            _changeto = null;
            if (isClose)
            {
                _state = MenuState.Closing;
                CloseNow();
            }
            else
            {
                TurnOn();
            }
        }

        /// <summary>
        /// Only a closing state (Closing, PrePage or NextPage) finishes the page; a forward tween
        /// that ends in the Opening state just lowers the count.
        /// </summary>
        protected virtual void OnActionFinishEvt()
        {
            _animationCnt--;
            if (!IsAnimationing && _state != MenuState.None && _state != MenuState.Opening)
            {
                CloseNow();
            }
        }

        /// <summary>
        /// A label named "TitleLabel" gets Localization.Get("Title"). A label named exactly "Label"
        /// is skipped, and names without "Label" are left alone. Inactive children are included.
        /// </summary>
        protected void AutoLabels()
        {
            UILabel[] labels = GetComponentsInChildren<UILabel>(true);
            for (int i = 0; i < labels.Length; i++)
            {
                if (labels[i].name == "Label")
                {
                    continue;
                }

                if (labels[i].name.Contains("Label"))
                {
                    labels[i].text = Localization.Get(labels[i].name.Replace("Label", string.Empty));
                }
            }
        }

        /// <summary>
        /// Buttons are bound by exact object name to one of four handlers; buttons with any other
        /// name are ignored.
        /// </summary>
        protected void AutoButtons()
        {
            UIButton[] buttons = GetComponentsInChildren<UIButton>(true);
            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i].name == "CloseButton")
                {
                    EventDelegate.Add(buttons[i].onClick, OnClickClose);
                }
                else if (buttons[i].name == "ReturnButton")
                {
                    EventDelegate.Add(buttons[i].onClick, OnClickReturn);
                }
                else if (buttons[i].name == "PrePageButton")
                {
                    EventDelegate.Add(buttons[i].onClick, OnClickPrePage);
                }
                else if (buttons[i].name == "DecisionButton")
                {
                    EventDelegate.Add(buttons[i].onClick, OnClickDecision);
                }
            }
        }

        protected void AutoDepth()
        {
            UIPanel panel = GetComponent<UIPanel>();
            if (panel != null)
            {
                panel.depth = Depth;
            }
        }

        /// <summary>
        /// onFinished is cleared before the handler is added, so opening the page again does not
        /// pile up finish callbacks. Each tween object is reactivated so it can play.
        /// </summary>
        protected void AutoTweens()
        {
            _tweeners = GetComponentsInChildren<UITweener>(true);
            if (_tweeners != null)
            {
                for (int i = 0; i < _tweeners.Length; i++)
                {
                    if (_tweeners[i].name == "Tween")
                    {
                        _tweeners[i].gameObject.SetActive(true);
                        _tweeners[i].onFinished.Clear();
                        _tweeners[i].AddOnFinished(new EventDelegate(OnActionFinishEvt));
                    }
                }
            }

            _animationCnt = 0;
        }

        private int _animationCnt;
        private UITweener[] _tweeners;

        /// <summary>
        /// Caches the first UITexture under this page so OnDestroy can release its texture.
        /// </summary>
        protected void Awake()
        {
            _backGround = this.gameObject.GetComponentInChildren<UITexture>();
        }

        private UITexture _backGround;
        protected void OnDestroy()
        {
            if (_backGround)
            {
                _backGround.mainTexture = null;
            }
        }


        #endregion
        /// <summary>
        /// paraObj is laid out as [scriptname, param...], and OpenChangeMenuCallBack reads it in
        /// that order. The prefab path is "ResourcesAB/CommonUINew/" + pagename.
        /// </summary>
        private IEnumerator OpenChangeMenuAsync(string pagename, string scriptname, object[] param = null)
        {
            List<object> paraObj = new List<object>();
            paraObj.Add(scriptname);
            if (param != null)
            {
                paraObj.AddRange(param);
            }
            yield return StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(
                this.gameObject,
                OpenChangeMenuCallBack,
                paraObj, 
                "ResourcesAB/CommonUINew/" + pagename,
                "UI Root"));
        }

        /// <summary>
        /// If the prefab has no MenuPage, the component is added by the script name in paraObj[0].
        /// The new page is hidden, and _loading is cleared only after it is set up. Turning off in
        /// NextPage means that CloseNow opens the new page once this page's reverse tweens end.
        /// </summary>
        private void OpenChangeMenuCallBack(GameObject obj,List<object> paraObj)
        {
            _changeto = obj.GetComponent<MenuPage>();
            if (!_changeto)
            {
                string scriptname = (string) (paraObj[0]);
                _changeto = obj.AddComponent(scriptname) as MenuPage;
            }
            if (paraObj.Count > 1)
            {
                _changeto.Init(paraObj[1]);
            }
            
            _changeto.StateController = this.StateController;
            obj.SetActive(false);
            _loading = false;
            TurnOff(MenuState.NextPage);
        }

        /// <summary>
        /// In NextPage this page is only deactivated, not destroyed, so the child's OnReturnEvt can
        /// show it again. In every other state it is destroyed and Evt receives whether the state
        /// was Closing.
        /// </summary>
        private void CloseNow()
        {
            if (_state == MenuState.NextPage)
            {
                _changeto.Open(Depth, OnReturnEvt);
                gameObject.SetActive(false);
            }
            else
            {
               Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(gameObject);

                if (Evt != null)
                {
                    Evt(_state == MenuState.Closing);
                }
            }
        }
    }
}
