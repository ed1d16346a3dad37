using UnityEngine;

/// <summary>
/// Has no fields or behaviour.
/// </summary>
public class SceneDataUtility : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
