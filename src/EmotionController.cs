/*
 * Drives an NPC's Animator in response to clicks and idle timing. A click, accepted only when
 * UICamera reports no hovered object, runs one of four modes chosen by PlayType: nothing, emotions
 * in list order, emotions in shuffled order, or a tap trigger. Start finds the Animator and
 * registers with IdleScheduler, which later calls PlayIdle; OnDestroy deregisters. Every trigger
 * goes through _setTrigger, which first clears the Emotions integer, and the emotion modes then
 * write the chosen ID into it.
 */
using System;
using Zenlebex.WB;
using OBDATEC;
using OBDATEC.Common;
using UnityEngine;
using Zenlebex.Framework;

public class EmotionController : MonoBehaviour {
    public Animator AnimatorController;
    public string[] IdleRandParam = {"Idle1", "Idle2"};
    public float IdleDelaySecond;
    public bool IsIdlePlay = true;
    public EmotionType PlayType;
    public int[] EmotionIDs;
    public int CurrentEmotionID;

    string _emotionParam = "IsEmotions";
    string _emotionIDParam = "Emotions";
    string _tapParam = "Tap";
    string _interActParament = "Interact";
    System.Random _random = new System.Random();

    /// <summary>
    /// Current shuffled order of indexes into EmotionIDs, built on the first random play;
    /// CurrentEmotionID is its cursor, the same counter PlayerEmotion advances.
    /// </summary>
    private int[] _randomEmotionIndex;

    public enum EmotionType
    {
        IdelOnly = 0,
        Emotion = 1,
        EmotionRandom = 2,
        TapMotion = 3,
    }

    #region Public Method

    /// <summary>
    /// Walks EmotionIDs in order and wraps after the last entry; with IDs {5,7}, successive calls
    /// send 5, 7, 5.
    /// </summary>
    public void PlayerEmotion()
    {
        // 超出的话，重制
        if (CurrentEmotionID >= EmotionIDs.Length)
        {
            CurrentEmotionID = 0;
        }
         
        _setTrigger(_emotionParam);
        AnimatorController.SetInteger(_emotionIDParam, EmotionIDs[CurrentEmotionID++]);
    }

    public void PlayerEmotionRandom()
    {
        if (AnimatorController != null && EmotionIDs.Length > 0)
        {
            if (_randomEmotionIndex == null)
            {
                _randomEmotionIndex = new int[EmotionIDs.Length];

                for (int i = 0; i < EmotionIDs.Length; ++i)
                    _randomEmotionIndex[i] = i;

                Shuffle<int>(_randomEmotionIndex);
            }
            if (CurrentEmotionID >= _randomEmotionIndex.Length)
            {

                // Rebuilt only once CurrentEmotionID passes the end. Resetting it to 0 below restarts
                // the walk through the new order.
                int[] cur = new int[EmotionIDs.Length];

                for (int i = 0; i < EmotionIDs.Length; ++i)
                    cur[i] = i;

                Shuffle<int>(cur);

                //重新洗牌，如果跟最后一个表情有冲突的话，就交换
                if (cur[0] == _randomEmotionIndex[_randomEmotionIndex.Length - 1])
                {
                    // Example: the previous order [2,0,1] ended on index 1, so a new order [1,2,0]
                    // becomes [0,2,1]; with two or more emotions, the same one does not play twice
                    // across the boundary.
                    cur[0] = cur[_randomEmotionIndex.Length - 1];
                    cur[_randomEmotionIndex.Length - 1] = _randomEmotionIndex[_randomEmotionIndex.Length - 1];
                }



                _randomEmotionIndex = cur;

                CurrentEmotionID = 0;


            }

            _setTrigger(_emotionParam);
            AnimatorController.SetInteger(_emotionIDParam, EmotionIDs[_randomEmotionIndex[CurrentEmotionID++]]);
        }
    }

    public void PlayerTap()
    {
        _setTrigger(_tapParam);
    }

    public void PlayIdle()
    {
        // NextDouble is below 1, so with two names the index is 0 or 1.
        int idleIndex = (int)(_random.NextDouble() * IdleRandParam.Length);
        _setTrigger(IdleRandParam[idleIndex]);
		//这里判定只有BUTTONTOP激活时为conversation
		var isconversation =
			Singleton<UserInputManager>.Instance.UIEvent.UIVisiableFlags[(int)UIType.ButtonTop];
        // The Business voice plays only while the ButtonTop UI flag is set, and only if a
        // VoiceController sits on the same object.
        if (isconversation)
        {
            var voiceController = GetComponent<VoiceController>();
			if (voiceController)
			{
				voiceController.Play(VoiceController.Voice.Business);
			}
        }
    }

    public void OnInterAct()
    {
        _setTrigger(_interActParament);
    }

    #endregion

    #region Unity system

    void Start()
    {
        // Falls back to an Animator on the same object; without one the component disables itself,
        // though it still registers with IdleScheduler below.
        if (AnimatorController == null)
        {
            AnimatorController = this.gameObject.GetComponent<Animator>();

            if (AnimatorController == null)
            {
                this.enabled = false;
            }
        }
        IdleScheduler.Instance.RegisterIdleNpc(this);
    }

    void OnDestroy()
    {
        IdleScheduler.Instance.DeregisterIdleNpc(this);
    }

    void OnMouseUpAsButton()
    {
        // Acts only when UICamera reports no hovered object.
        if (UICamera.hoveredObject == null)
        {
            switch (PlayType)
            {
                case EmotionType.IdelOnly:
                    break;
                case EmotionType.Emotion:
                    PlayerEmotion();
                    break;
                case EmotionType.EmotionRandom:
                    PlayerEmotionRandom();
                    break;
                case EmotionType.TapMotion:
                    PlayerTap();
                    break;
            }

        }
    }


    /// <summary>
    /// Swaps each slot i with a random slot in [i, n), so every order is possible; r stays below n
    /// because NextDouble is below 1.
    /// </summary>
    private void Shuffle<T>(T[] array)
    {
        int n = array.Length;
        for (int i = 0; i < n; i++)
        {
            int r = i + (int)(_random.NextDouble()*(n - i));
            T t = array[r];
            array[r] = array[i];
            array[i] = t;
        }
    }

    #endregion

    #region Private Method

    void _setTrigger(string triggerParam)
    {
        if (AnimatorController == null)
        {
            Debug.LogError("[EmotionController._setTrigger] AnimatorController is null, gameObject.name: " + gameObject.name, this.gameObject);
            return;
        }

        // Emotions is zeroed before each trigger, so idle, tap and interact triggers run with it
        // at 0, and emotion calls overwrite it right after.
        AnimatorController.SetInteger(_emotionIDParam, 0);
        AnimatorController.SetTrigger(triggerParam);
    }

    #endregion
}
