using UnityEngine;

/// <summary>
/// Shows the localized text of a key (Localization) on the UILabel of its object; setting Key
/// changes the text. KeyForEditor is the key set in the inspector.
/// </summary>
public class UILabelLocalize : MonoBehaviour
{
    public string KeyForEditor = string.Empty;

    private string _key = string.Empty;

    public string Key
    {
        get { return _key; }
        set
        {
            _key = value;
            UILabel label = GetComponent<UILabel>();
            if (label != null && !string.IsNullOrEmpty(_key))
            {
                label.text = Localization.Get(_key);
            }
        }
    }

    private void Start()
    {
        if (string.IsNullOrEmpty(_key))
        {
            Key = KeyForEditor;
        }
    }
}
