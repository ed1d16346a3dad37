using UnityEngine;

/// <summary>
/// Puts the localized text of its key on the UILabel beside it, at Start and whenever the key
/// changes; while disabled it leaves the label alone.
/// </summary>
public class UILabelLocalize : MonoBehaviour
{
    public string KeyForEditor;

    public string Key
    {
        get { return KeyForEditor; }
        set
        {
            KeyForEditor = value;
            Apply();
        }
    }

    private void Start()
    {
        Apply();
    }

    private void Apply()
    {
        if (!enabled || string.IsNullOrEmpty(KeyForEditor))
            return;
        UILabel label = GetComponent<UILabel>();
        if (label != null)
            label.text = Localization.Get(KeyForEditor);
    }
}
