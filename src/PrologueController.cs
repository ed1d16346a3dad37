/*
 * Runs a two-step prologue skip through an Animator. The first skip click fires the first out
 * trigger. The second fires the second trigger and calls OnFinished after DelayTime seconds. Later
 * clicks do nothing. The two flags remember which steps have fired.
 */
using UnityEngine;
using System.Collections;
public class PrologueController : MonoBehaviour {

	public Animator AnimatorController;
	
	private bool _animationUI_Prologue_out;
	/// <summary>
	/// The setter acts only when the value changes, so setting true twice fires the trigger once.
	/// True sets the Animator trigger of the same name and false resets it.
	/// </summary>
	public bool AnimationUI_Prologue_out 
	{
		get{
			return _animationUI_Prologue_out;
		}
		
		set
		{
			if (value != _animationUI_Prologue_out)
			{
				_animationUI_Prologue_out = value;
				if (_animationUI_Prologue_out)
				{
					AnimatorController.SetTrigger("AnimationUI_Prologue_out");
				}
				else
				{
					AnimatorController.ResetTrigger("AnimationUI_Prologue_out");
				}
			}
		}
	}

	private bool _animationUI_Prologue_02_out;
	public bool AnimationUI_Prologue_02_out 
	{
		get{
			return _animationUI_Prologue_02_out;
		}
		
		set
		{
			if (value != _animationUI_Prologue_02_out)
			{
				_animationUI_Prologue_02_out = value;
				if (_animationUI_Prologue_02_out)
				{
					AnimatorController.SetTrigger("AnimationUI_Prologue_02_out");
				}
				else
				{
					AnimatorController.ResetTrigger("AnimationUI_Prologue_02_out");
				}
			}
		}
	}
	
	public void OnSkipClick()
	{
		// Each click moves one step at a time. The first click sets only the first flag, and a
		// second click is needed to start DelayEnd.
		if (!AnimationUI_Prologue_out)
		{
			AnimationUI_Prologue_out = true;
		}
		else if (!AnimationUI_Prologue_02_out)
		{
			AnimationUI_Prologue_02_out = true;
			StartCoroutine(DelayEnd());
		}
		else
		{
			// do notting
		}
	}
	
	/// <summary>
	/// An empty delegate by default, so DelayEnd can call OnFinished without a null check.
	/// </summary>
	public System.Action OnFinished = delegate
	{

	};
	
	public float DelayTime = 5f;
	
	// Use this for initialization
	void Start () 
	{
		if (AnimatorController == null)
		{
			AnimatorController = gameObject.GetComponent<Animator>();
			if (AnimatorController == null)
			{
				// With no Animator on the object, the component disables itself.
				enabled = false;
			}
		}
	}

	private IEnumerator DelayEnd()
	{
		yield return new WaitForSeconds(DelayTime);
		
		OnFinished();
	}
}
