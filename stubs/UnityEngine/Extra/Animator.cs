// Stand-in for UnityEngine.Animator and AnimatorStateInfo (the Unity engine is not here): the animator
// keeps its parameters, layer weights and the state last played. No clips exist, so every state lasts
// one second of game time at speed 1.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Animator : Behaviour
    {
        private const float StateLength = 1f;

        public float speed = 1f;

        private readonly Dictionary<string, object> mParameters = new Dictionary<string, object>();
        private readonly Dictionary<int, float> mLayerWeights = new Dictionary<int, float>();
        private string mState = "";
        private float mStateStart;
        private bool mPlayback = true;

        /// <summary>
        /// The trigger stays true until ResetTrigger, while Unity clears it once a transition uses
        /// it.
        /// </summary>
        public void SetTrigger(string name)
        {
            mParameters[name] = true;
        }

        public void ResetTrigger(string name)
        {
            mParameters[name] = false;
        }

        public void SetBool(string name, bool value)
        {
            mParameters[name] = value;
        }

        public bool GetBool(string name)
        {
            object value;
            return mParameters.TryGetValue(name, out value) && value is bool && (bool)value;
        }

        public void SetInteger(string name, int value)
        {
            mParameters[name] = value;
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            mLayerWeights[layerIndex] = weight;
        }

        public void Play(string stateName)
        {
            Play(stateName, -1, 0f);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            mState = stateName;
            mStateStart = Time.time - normalizedTime * StateLength / (speed != 0f ? speed : 1f);
            mPlayback = true;
        }

        /// <summary>
        /// Here this freezes the state's time at 0 until the next Play, while in Unity it only
        /// leaves the recorder's playback mode.
        /// </summary>
        public void StopPlayback()
        {
            mPlayback = false;
        }

        /// <summary>
        /// The layer index is ignored, so every layer reports the one state last played.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float elapsed = mPlayback ? (Time.time - mStateStart) * speed : 0f;
            return new AnimatorStateInfo(mState, StateLength, elapsed / StateLength);
        }
    }

    public partial struct AnimatorStateInfo
    {
        private readonly string mName;
        private readonly float mLength;
        private readonly float mNormalizedTime;

        public AnimatorStateInfo(string name, float length, float normalizedTime)
        {
            mName = name;
            mLength = length;
            mNormalizedTime = normalizedTime;
        }

        public float length
        {
            get { return mLength; }
        }

        public float normalizedTime
        {
            get { return mNormalizedTime; }
        }

        // Matches "State" or "Layer.State".
        public bool IsName(string name)
        {
            if (name == null || string.IsNullOrEmpty(mName))
            {
                return false;
            }
            return name == mName || name.EndsWith("." + mName);
        }
    }
}
