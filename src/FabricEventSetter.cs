/*
 * Mirrors the event name of a Fabric.EventListener on the same object so it can be edited here and
 * written back to the listener with SetEvent, in edit mode as well as at play time.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FabricEventSetter : MonoBehaviour 
{
	public string EventName;

	private Fabric.EventListener _listener;

    public bool IsValid
    {
        get { return _listener != null; }
    }

	public void SetEvent()
	{
		if (_listener != null)
		{
			_listener._eventName = EventName;
		}
	}
	
	// Use this for initialization
	void Awake () 
	{
		_listener = GetComponent<Fabric.EventListener>();
		EventName = _listener._eventName;
	}
}
