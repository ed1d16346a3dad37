using UnityEngine;

public class AzimuthModel : MonoBehaviour
{
    private float _anglePerSec = 0; 
    public float AngularVelocity = 1.5f; // laps per second
	// Use this for initialization
	void Start () 
    {
        // Converts laps to degrees: 1.5 laps per second gives 540 degrees per second. This is
        // computed once, so later changes to AngularVelocity are ignored.
        _anglePerSec = 360 * AngularVelocity;
	}
	
	// Update is called once per frame
	void Update () 
    {
        // Unscaled time, so the model keeps turning while the game is paused.
        transform.Rotate(Vector3.up, _anglePerSec * RealTime.deltaTime);
	}
}
