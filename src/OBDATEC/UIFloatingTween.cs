/*
 * Shows one floating combat label (a damage number, a critical tag, a critical damage number, or a
 * buff or debuff tag) over a target, then returns it to the "CommonUI" pool. GetThisObject spawns
 * a label under a shared parent. PlayAction then fills in the text, colour and screen offset for
 * the text type and starts the matching tween group. The label is despawned either by OnEndAction
 * or by LateUpdate after five seconds. The spawn hook resets the tweens and clears the label text
 * before each reuse, which matters because text is appended one character at a time.
 */
namespace OBDATEC
{
    using Zenlebex.Framework;
    using System;
    using UnityEngine;
    using Zenlebex.Framework.Logging;
    public class UIFloatingTweenVersion : MonoBehaviour
    {
        #region Const

        /// <summary>
        /// Longest damage string shown. Digit text longer than its six characters, or CritDigit
        /// text longer than seven, is replaced by it as a whole rather than cut.
        /// </summary>
        private const string _maxDamage = "999999";

        #endregion

        #region Field

        /// <summary>
        /// One label per character: character i of the text goes to element i, and characters
        /// beyond the array's length are dropped.
        /// </summary>
        public UILabel[] DigitLabel;
        public UILabel[] CriticalLabel;
        public UILabel[] CriticalDigitLabel;
        public UIWidget Buff;
        public UILabel BuffLabel;
        public UISprite BuffIcon;
        public UISprite BuffBG;

        /// <summary>
        /// Each tween listed here is snapped back to its from value on every spawn, so a reused
        /// label replays its animation from the start.
        /// </summary>
        [SerializeField]
        private TweenAlpha[] _allTweenAlpha;
        [SerializeField]
        private TweenPosition[] _allTweenPos;
        [SerializeField]
        private TweenScale[] _allTweenScale;

        /// <summary>
        /// Horizontal shift for Digit and CritDigit labels: it is subtracted when the data is
        /// marked IsOther and added otherwise. The random ranges below then scatter successive
        /// labels around that point.
        /// </summary>
        public float LabelOffsetX;
        public float CriticalOffsetY;
        public float BuffOffsetX;
        public float NumberRandomPosX;
        public float NumberRandomPosY;
        public UIPlayTween TweenController;
        public UIFollowTarget FollowWidget;

        private Camera _worldCamera;
        /// <summary>
        /// Shared by every instance. It is created once, under the first UIRoot found, on the first
        /// GetThisObject call that finds a UIRoot.
        /// </summary>
        private static Transform _labelParent;
        private FloatingTextManager.FTData _ftdata;

        /// <summary>
        /// LateUpdate counts time only while both flags are set. PlayAction sets the target flag,
        /// OnStartAction opens the timer, and ResetAllSetting clears both.
        /// </summary>
        private bool _isTimerOpened;
        private bool _isTargetNotNull;
        private float _timerCount;

        #endregion

        #region Method
        /// <summary>
        /// Returns the spawned label, or null when the pool gives none. While no UIRoot exists the
        /// shared parent stays null, so the label is parented to nothing and creating the parent is
        /// tried again on the next call.
        /// </summary>
        public static GameObject GetThisObject()
        {
            if (_labelParent == null)
            {
                UIRoot root = GameObject.FindObjectOfType<UIRoot>();
                if (root != null)
                {
                    GameObject newCollection = new GameObject("Collection - DamageLabel");
                    _labelParent = newCollection.transform;
                    _labelParent.SetParent(root.transform);
                    _labelParent.localScale = Vector3.one;
                    _labelParent.localPosition = Vector3.zero;
                }
            }
            GameObject fTObj = PoolHelper.Spawn("CommonUI", "ResourcesAB/CommonUI/Damage Label");
            if (fTObj != null)
            {
                fTObj.transform.SetParent(_labelParent);
            }
            return fTObj;
        }

        /// <summary>
        /// Order matters. _ftdata must be stored before SetLabelText and SetOffset, which read its
        /// icon, IsOther flag and target. OnStartAction comes last so the tween plays with the text
        /// and offsets already in place. Data without a target is ignored and no timer is started.
        /// </summary>
        public void PlayAction(FloatingTextManager.FTData data)
        {
            if (data.FTTarget == null)
                return;
            _ftdata = data;
            _worldCamera = NGUITools.FindCameraForLayer(data.FTTarget.gameObject.layer);
            FollowWidget.GameTarget = data.FTTarget.transform;
            _isTargetNotNull = true;
            SetLabelText(data.FTType, data.FTText);
            SetLabelColor(data.FTType, data.FTColor);
            SetOffset(data.FTType);
            OnStartAction(data.FTType);
        }

        /// <summary>
        /// Despawns at once and closes the timer so LateUpdate does not despawn the same object
        /// again. The elapsed count is reset on the next spawn.
        /// </summary>
        public void OnEndAction()
        {
            PoolHelper.Despawn("CommonUI", this.gameObject);
            _isTimerOpened = false;
        }

        /// <summary>
        /// Backstop despawn: once more than five seconds have passed since OnStartAction, the label
        /// returns to the pool even if OnEndAction was never called.
        /// </summary>
        private void LateUpdate()
        {
            if (_isTargetNotNull && _isTimerOpened)
            {
                _timerCount += Time.deltaTime;
                if (_timerCount > 5)
                {
                    PoolHelper.Despawn("CommonUI", this.gameObject);
                    _timerCount = 0;
                    _isTimerOpened = false;
                }
            }
        }

        /// <summary>
        /// Runs on each spawn. It prefers Camera.main for projecting the target, then clears the
        /// previous use's state and re-enables the component so LateUpdate runs again.
        /// </summary>
        private void OnSpawned()
        {
            if (Camera.main != null)
            {
                _worldCamera = Camera.main;
            }
            FollowWidget.GameCamera = _worldCamera;
            // The UI camera too: the pool outlives the map whose camera the label first found.
            FollowWidget.UiCamera = NGUITools.FindCameraForLayer(gameObject.layer);

            ResetAllSetting();
            this.enabled = true;
        }

        private void OnDespawned()
        {
            _ftdata = null;
            this.enabled = false;
        }

        private void SetLabelColor(FloatingTextManager.TextType type, Color labelTextColor)
        {
            switch (type)
            {
                case FloatingTextManager.TextType.Digit:
                    for (int i = 0; i < DigitLabel.Length; i++)
                        DigitLabel[i].color = labelTextColor;
                    break;
                case FloatingTextManager.TextType.CriticalTag:
                    for (int i = 0; i < CriticalLabel.Length; i++)
                        CriticalLabel[i].color = labelTextColor;
                    break;
                case FloatingTextManager.TextType.CritDigit:
                    for (int i = 0; i < CriticalDigitLabel.Length; i++)
                        CriticalDigitLabel[i].color = labelTextColor;
                    break;
                case FloatingTextManager.TextType.DebuffTag:
                case FloatingTextManager.TextType.BuffTag:
                    BuffLabel.color = labelTextColor;
                    break;
            }
        }

        /// <summary>
        /// Digit and critical labels are appended to rather than replaced, so they rely on
        /// ResetAllSetting having emptied them. Example: Digit text "1234567" is longer than six
        /// characters, becomes "999999", and puts '9' into six DigitLabel elements; "42" fills two
        /// elements and leaves the rest empty. Buff and debuff tags put the whole text into one
        /// label and take the sprite from _ftdata.FTIcon.
        /// </summary>
        private void SetLabelText(FloatingTextManager.TextType type, string text)
        {
            switch (type)
            {
                case FloatingTextManager.TextType.Digit:
                    string digitText = text;
                    if (text.Length > _maxDamage.Length)
                    {
                        digitText = _maxDamage;
                    }
                    var digitList = digitText.ToCharArray();
                    for (int i = 0; i < digitList.Length; i++)
                        if (i < DigitLabel.Length)
                            DigitLabel[i].text += digitList[i];
                    break;
                case FloatingTextManager.TextType.CriticalTag:
                    var criticalWordList = text.ToCharArray();
                    for (int i = 0; i < criticalWordList.Length; i++)
                        if (i < CriticalLabel.Length)
                            CriticalLabel[i].text += criticalWordList[i];
                    break;
                case FloatingTextManager.TextType.CritDigit:
                    string critDigitText = text;
                    if (text.Length > (_maxDamage.Length + 1))                //1為爆擊碼的長度
                    {
                        // Example: the eight-character CritDigit text "12345678" is shown as
                        // "999999", while a seven-character text is kept as is.
                        critDigitText = _maxDamage;
                    }
                    var criticalDigitList = critDigitText.ToCharArray();
                    for (int i = 0; i < criticalDigitList.Length; i++)
                        if (i < CriticalDigitLabel.Length)
                            CriticalDigitLabel[i].text += criticalDigitList[i];
                    break;
                case FloatingTextManager.TextType.DebuffTag:
                case FloatingTextManager.TextType.BuffTag:
                    BuffLabel.text = text;
                    BuffLabel.enabled = true;
                    BuffIcon.spriteName = _ftdata.FTIcon;
                    break;
            }
        }

        private void SetOffset(FloatingTextManager.TextType type)
        {
            switch (type)
            {
                case FloatingTextManager.TextType.Digit:
                case FloatingTextManager.TextType.CritDigit:
                    Vector3 followOffset = new Vector3(0.0f, 1f, 0.0f);
                    Vector3 followOffset2D;
                    // Example: with NumberRandomPosX 10, LabelOffsetX 30 and a random draw of 4,
                    // the 2D x offset is 34, or -26 when IsOther is set.
                    float twoDPos = UnityEngine.Random.Range(-NumberRandomPosX, NumberRandomPosX);
                    float twoDPosY = UnityEngine.Random.Range(-NumberRandomPosY, NumberRandomPosY);
                    if (_ftdata.IsOther)
                        followOffset2D = new Vector3(twoDPos - LabelOffsetX, twoDPosY, 0.0f);
                    else
                        followOffset2D = new Vector3(twoDPos + LabelOffsetX, twoDPosY, 0.0f);
                    FollowWidget.FollowOffset = followOffset;
                    FollowWidget.FollowOffset2D = followOffset2D;
                    break;
                case FloatingTextManager.TextType.CriticalTag:
                    UnityEngine.Vector3 offset;
                    // Places the critical tag at the local position of the target's Root/A_Icon
                    // child, so the target must have that hierarchy.
                    offset = _ftdata.FTTarget.transform.FindChild("Root").FindChild("A_Icon").gameObject.transform.localPosition;
                    UnityEngine.Vector3 offset2d = new Vector3(0.0f, CriticalOffsetY, 0.0f);
                    FollowWidget.FollowOffset = offset;
                    FollowWidget.FollowOffset2D = offset2d;
                    break;
                case FloatingTextManager.TextType.DebuffTag:
                case FloatingTextManager.TextType.BuffTag:
                    Vector3 followOffsetBuff = new Vector3(0.0f, 1f, 0.0f);
                    float twoDPosXBuff = UnityEngine.Random.Range(-NumberRandomPosX, NumberRandomPosX);
                    float twoDPosYBuff = UnityEngine.Random.Range(-NumberRandomPosY, NumberRandomPosY);
                    Vector3 followOffsetBuff2D;
                    // Debuffs shift by +BuffOffsetX and buffs by -BuffOffsetX, so the two kinds
                    // appear on opposite sides of the target.
                    if (type == FloatingTextManager.TextType.DebuffTag)
                        followOffsetBuff2D = new Vector3(twoDPosXBuff + BuffOffsetX, twoDPosYBuff, 0.0f);
                    else
                        followOffsetBuff2D = new Vector3(twoDPosXBuff - BuffOffsetX, twoDPosYBuff, 0.0f);
                    FollowWidget.FollowOffset = followOffsetBuff;
                    FollowWidget.FollowOffset2D = followOffsetBuff2D;
                    break;
            }
        }

        /// <summary>
        /// Clears every per-use field and label so PlayAction starts from a known state. Emptying
        /// the texts is what stops characters appended during a previous use from showing.
        /// </summary>
        private void ResetAllSetting()
        {
            _isTargetNotNull = false;
            _timerCount = 0;
            _isTimerOpened = false;
            _ftdata = null;
            for (int i = 0; i < _allTweenAlpha.Length; i++)
                _allTweenAlpha[i].value = _allTweenAlpha[i].from;
            for (int i = 0; i < _allTweenPos.Length; i++)
                _allTweenPos[i].value = _allTweenPos[i].from;
            for (int i = 0; i < _allTweenScale.Length; i++)
                _allTweenScale[i].value = _allTweenScale[i].from;
            for (int i = 0; i < DigitLabel.Length; i++)
                DigitLabel[i].text = string.Empty;
            for (int i = 0; i < CriticalLabel.Length; i++)
                CriticalLabel[i].text = string.Empty;
            for (int i = 0; i < CriticalDigitLabel.Length; i++)
                CriticalDigitLabel[i].text = string.Empty;
            BuffLabel.text = string.Empty;
            BuffIcon.spriteName = string.Empty;
            BuffBG.enabled = true;
        }

        /// <summary>
        /// Opens the despawn timer, picks the UIPlayTween group for the type, and plays it forward;
        /// any other type falls through to group 0.
        /// </summary>
        private void OnStartAction(FloatingTextManager.TextType type)
        {
            _isTimerOpened = true;
            switch (type)
            {
                case FloatingTextManager.TextType.Digit:
                    TweenController.tweenGroup = 1;
                    break;
                case FloatingTextManager.TextType.CriticalTag:
                    TweenController.tweenGroup = 2;
                    break;
                case FloatingTextManager.TextType.CritDigit:
                    TweenController.tweenGroup = 4;
                    break;
                case FloatingTextManager.TextType.BuffTag:
                case FloatingTextManager.TextType.DebuffTag:
                    TweenController.tweenGroup = 3;
                    break;
                default:
                    TweenController.tweenGroup = 0;
                    break;
            }
            TweenController.Play(true);
        }
        #endregion
    }

    /// <summary>
    /// Holds an object at the local position it had at Start, writing it back every frame so tweens
    /// or other scripts that move it have no lasting effect.
    /// </summary>
    public class UIFloatingTweenVersionTextFixed : MonoBehaviour
    {
        #region Field

        private Vector3 _localPos;

        #endregion
        #region Unity API
        private void Start()
        {
            _localPos = gameObject.transform.localPosition;
        }

        private void Update()
        {
            gameObject.transform.localPosition = _localPos;
        }  
        #endregion
    }
}
