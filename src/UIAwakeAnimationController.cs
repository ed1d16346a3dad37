/// <summary>
/// Replaces all click handlers on the assigned EventTrigger with the single given callback.
/// </summary>
public class UIAwakeAnimationController : UnityEngine.MonoBehaviour
{
    public UIEventTrigger EventTrigger;

    public void SetEvent(EventDelegate.Callback callback)
    {
        this.EventTrigger.onClick.Clear();
        this.EventTrigger.onClick.Add(new EventDelegate(callback));
    }
}
