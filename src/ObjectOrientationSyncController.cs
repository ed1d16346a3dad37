using UnityEngine;

/// <summary>
/// Copies the referenced objects' world rotation and position every frame; a null reference leaves
/// that part alone.
/// </summary>
public class ObjectOrientationSyncController : MonoBehaviour 
{
	public GameObject PositionRef;
	public GameObject RotationRef;

	// Update is called once per frame
	void Update () 
	{
		if (null != RotationRef)
		{
			transform.rotation = RotationRef.transform.rotation;
		}

		if (null != PositionRef)
		{
			transform.position = PositionRef.transform.position;
		}
	}
}
