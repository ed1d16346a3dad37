/*
 * Lays buttons out along an arc, lets drag input scroll them around it and then snaps to the
 * nearest step. Theta is the angle of the first button in radians; Refresh places each Btn at
 * radius Len around CenterShift, spaced CellTheta apart. AddTheta moves Theta within [StartTheta,
 * EndTheta] and toggles the end arrows, and Update eases Theta onto the chosen step after a
 * half-second pause.
 */
using UnityEngine;

public class CirclePath : MonoBehaviour
{
	public float Len = 330f;

	public float StartTheta;

	public float EndTheta = 1.9f;

	public float CellTheta = 0.46f;

	/// <summary>
	/// Divides drag input in AddTheta; values below 10 are raised to 10.
	/// </summary>
	public int MoveSpeed = 70;

	public GameObject SubArrow;

	public GameObject AddArrow;

	public Vector2 CenterShift;

	public int NowSelect;

	public int BtnCount = 11;

	public float Theta;

	public int CellCount;

	public int TotalShow = 4;

	public Transform[] Btn = new Transform[11];

	private bool _isNeedFix;

	private float _fixDelayTime;

	/// <summary>
	/// Angle of one scroll step, CellTheta times CellCount.
	/// </summary>
	private float rorTheta;

	public void AddTheta(float theta)
	{
		if (MoveSpeed < 10)
		{
			MoveSpeed = 10;
		}
		Theta -= theta / MoveSpeed;
		if (Theta <= StartTheta)
		{
			Theta = StartTheta;
			SubArrow.SetActive(false);
		}
		else
		{
			SubArrow.SetActive(true);
		}
		if (Theta >= EndTheta)
		{
			AddArrow.SetActive(false);
			Theta = EndTheta;
		}
		else
		{
			AddArrow.SetActive(true);
		}
		_isNeedFix = true;
		// Rounds to the nearest step: with CellTheta 0.46 and CellCount 2 the step is 0.92 and
		// StartTheta is 0.06, so Theta 1.0 gives 0.94/0.92 + 0.5 = 1.52, selecting step 1.
		NowSelect = (int)((Theta - StartTheta) / rorTheta + 0.5f);
		_fixDelayTime = 0.5f;
		Refresh();
	}

	private void Start()
	{
		rorTheta = CellTheta * CellCount;
		// The range spans exactly two steps ending at EndTheta, and scrolling starts at EndTheta,
		// so NowSelect starts at 2.
		StartTheta = EndTheta - rorTheta * 2f;
		Theta = EndTheta;
		NowSelect = (int)((Theta - StartTheta) / rorTheta + 0.5f);
		_isNeedFix = false;
		SubArrow.SetActive(true);
		AddArrow.SetActive(false);
		Refresh();
	}

	private void Update()
	{
		if (!_isNeedFix)
		{
			return;
		}
		_fixDelayTime -= Time.deltaTime;
		if (_fixDelayTime < 0f)
		{
			// After the pause, Theta moves 0.08 rad per frame toward the snapped angle and stops
			// there on overshoot.
			float targetTheta = StartTheta + NowSelect * rorTheta;
			if (Theta < targetTheta)
			{
				Theta += 0.08f;
				if (Theta > targetTheta)
				{
					Theta = targetTheta;
					_isNeedFix = false;
				}
			}
			else if (Theta > targetTheta)
			{
				Theta -= 0.08f;
				if (Theta < targetTheta)
				{
					Theta = targetTheta;
					_isNeedFix = false;
				}
			}
			else
			{
				_isNeedFix = false;
			}
			if (Theta <= StartTheta)
			{
				SubArrow.SetActive(false);
			}
			else
			{
				SubArrow.SetActive(true);
			}
			if (Theta >= EndTheta)
			{
				AddArrow.SetActive(false);
			}
			else
			{
				AddArrow.SetActive(true);
			}
			Refresh();
		}
	}

	private void Refresh()
	{
		float btnTheta = Theta;
		for (int i = 0; i < BtnCount; i++)
		{
			if (Btn[i] != null)
			{
				Btn[i].localPosition = Vector3.right * (Len * Mathf.Cos(btnTheta) + CenterShift.x);
				Btn[i].localPosition += Vector3.up * (Len * Mathf.Sin(btnTheta) + CenterShift.y);
			}
			// Each following button sits CellTheta further round, so Btn[0] is at Theta itself.
			btnTheta += CellTheta;
		}
	}
}
