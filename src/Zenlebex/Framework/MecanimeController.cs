/*
 * Drives the Animator found under an actor's model from game calls. Speed, HP, emotion and skill
 * group go in as float or integer parameters, one-shot actions such as dodge, hit and item use
 * fire triggers, and weapon switches change layer weights. When no Animator is found, each call
 * leaves it alone, but speed and the combo count are still kept.
 */
using UnityEngine;
using OBDATEC.Common;

namespace Zenlebex.Framework
{
    /// <summary>
    /// Turns an actor's game events (speed, HP, weapon, skills, hits, emotions) into parameters of
    /// the Animator on its model.
    /// </summary>
    public class MecanimeController : MonoBehaviour
    {
        public enum MoveStyle
        {
            None,
        }

        public MoveStyle CurrentStyle;

        /// <summary>
        /// Place in the current skill chain, 0 to 3: it grows while the same skill group is
        /// launched again and starts over with another group.
        /// </summary>
        public int Combo;

        public EffectController SkillEffect;

        public bool IsMoveable = true;

        /// <summary>
        /// Worked through OnLaunching: launching group 5 four times in a row gives Combo 0, 1, 2,
        /// 3, and a fifth launch stays at 3; launching group 7 next resets it to 0.
        /// </summary>
        private const int MaxCombo = 3;

        private Animator _animator;
        private float _speed;
        private int _weaponLayer;
        /// <summary>
        /// Starts at -1 so the first launch counts as a new group and sets Combo to 0.
        /// </summary>
        private int _lastSkillGroup = -1;

        private Animator Anim
        {
            // Looked up on first use, and again on every call while none is found, so an Animator
            // that appears later under this object is still picked up.
            get
            {
                if (_animator == null)
                    _animator = GetComponentInChildren<Animator>();
                return _animator;
            }
        }

        public void SetSpeed(float speed)
        {
            // Stored even without an Animator, so GetSpeed returns the last speed asked for.
            _speed = speed;
            if (Anim != null)
                Anim.SetFloat("Speed", speed);
        }

        public float GetSpeed()
        {
            return _speed;
        }

        public void SetHP(int hp)
        {
            if (Anim != null)
                Anim.SetInteger("HP", hp);
        }

        /// <summary>
        /// Only the given weapon layer plays; the one before it is turned off.
        /// </summary>
        public void OnSwitchWeapon(int layer)
        {
            if (Anim == null)
                return;
            // Layer 0 is never weighted down: switching from 2 to 3 sets layer 2 to 0 and layer 3
            // to 1, while switching to 0 only clears the previous layer.
            if (_weaponLayer != 0)
                Anim.SetLayerWeight(_weaponLayer, 0f);
            _weaponLayer = layer;
            if (layer != 0)
                Anim.SetLayerWeight(layer, 1f);
        }

        public void ItemUse()
        {
            SetParameter("ItemUse", 0);
        }

        public void Dodge()
        {
            SetParameter("Dodge", 0);
        }

        public void Emotion(int id)
        {
            if (Anim == null)
                return;
            Anim.SetInteger("Emotion", id);
            Anim.SetTrigger("EmotionStart");
        }

        public void Casting(int skillGroupID)
        {
            if (Anim == null)
                return;
            Anim.SetInteger("SkillGroup", skillGroupID);
            Anim.SetBool("Casting", true);
        }

        public void OnLaunching(SkillMainData skill)
        {
            // Counted before the Animator check, so the chain stays right even while the model has
            // no Animator.
            Combo = skill.GroupID == _lastSkillGroup ? Mathf.Min(Combo + 1, MaxCombo) : 0;
            _lastSkillGroup = skill.GroupID;
            if (Anim == null)
                return;
            Anim.SetBool("Casting", false);
            Anim.SetInteger("SkillGroup", skill.GroupID);
            Anim.SetInteger("Combo", Combo);
            Anim.SetTrigger("Launch");
        }

        public void StopCasting(int skillID)
        {
            if (Anim != null)
                Anim.SetBool("Casting", false);
        }

        public void OnHit()
        {
            SetParameter("Hit", 0);
        }

        public void OnBack()
        {
            SetParameter("Back", 0);
        }

        public void InterAct()
        {
            SetParameter("InterAct", 0);
        }

        public void SetParameter(string name, bool value, int layer)
        {
            if (Anim != null)
                Anim.SetBool(name, value);
        }

        /// <summary>
        /// A trigger parameter.
        /// </summary>
        public void SetParameter(string name, int layer)
        {
            if (Anim != null)
                Anim.SetTrigger(name);
        }

        public bool GetBool(string name)
        {
            // False when no Animator is found, the same as a parameter that is off.
            return Anim != null && Anim.GetBool(name);
        }
    }
}
