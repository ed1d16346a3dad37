using UnityEngine;

[AddComponentMenu("NGUI/Examples/Spin")]
public class Spin : MonoBehaviour
{
	/// <summary>
	/// Full turns per second per axis. The default 0.1 on Y is 36 degrees per second, one turn
	/// every 10 s.
	/// </summary>
	public Vector3 RotationsPerSecond = new Vector3(0f, 0.1f, 0f);

	Rigidbody mrb;
	Transform mtrans;

	/// <summary>
	/// Apply the rotation delta.
	/// </summary>

	public void ApplyDelta (float delta)
	{
		// Degrees per second
		delta *= 360f;
	
		// Calculate the quaternion delta for this frame
		Quaternion rot = Quaternion.Euler(RotationsPerSecond * delta);

		// For example, 0.1 turns × 360 × 0.02 s gives 0.72 degrees per step.
		if (mrb == null)
		{
			// Multiplying on the right rotates about the object's local axes.
			mtrans.rotation = mtrans.rotation * rot;
		}
		else
		{
			// Rotate the rigidbody
			mrb.MoveRotation(mrb.rotation * rot);
		}
	}

	// Cache the transform for speed
	void Start ()
	{
		mtrans = transform;
		// The choice between Update and FixedUpdate is made here once, so a Rigidbody added later
		// is not picked up.
		mrb = rigidbody;
	}

	// If there is no rigidbody attached then just apply the delta in an Update function
	void Update ()
	{
		if (mrb == null)
		{
			ApplyDelta(Time.deltaTime);
		}
	}

	// If there is a rigidbody attached then always rotate using FixedUpdate
	void FixedUpdate ()
	{
		if (mrb != null)
		{
			// Inside FixedUpdate, Time.deltaTime returns the fixed step.
			ApplyDelta(Time.deltaTime);
		}
	}
}
