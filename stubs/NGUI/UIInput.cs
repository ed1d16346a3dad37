// Stand-in for NGUI's UIInput and UIPopupList: text entry and drop-down choice that keep their value,
// show it on their label and raise onChange / onSubmit. A tap on the input selects it (as NGUI's
// UICamera selects the pressed input); while selected, Enter (Return or the keypad's) submits it.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    // Unity gives an instantiated copy its own lists; the copy must not share the original's.
    internal override Component CloneFor(GameObject owner)
    {
        UIInput c = (UIInput)base.CloneFor(owner);
        c.onSubmit = new List<EventDelegate>(onSubmit);
        c.onChange = new List<EventDelegate>(onChange);
        return c;
    }

    public enum Validation
    {
        None,
        Integer,
        Float,
        Alphanumeric,
        Username,
        Name,
    }

    public static UIInput current;

    public UILabel label;
    public int characterLimit;
    public Validation validation = Validation.None;
    public bool isSelected;
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField]
    private string mValue = "";
    [SerializeField]
    private string mDefaultText = "";

    public string defaultText
    {
        get { return mDefaultText; }
        set
        {
            mDefaultText = value;
            UpdateLabel();
        }
    }

    public string value
    {
        get { return mValue; }
        set
        {
            string v = value ?? "";
            if (characterLimit > 0 && v.Length > characterLimit)
            {
                v = v.Substring(0, characterLimit);
            }
            if (mValue == v)
            {
                return;
            }
            mValue = v;
            UpdateLabel();
            Raise(onChange);
        }
    }

    // What pressing Enter does: raises onSubmit.
    public void Submit()
    {
        Raise(onSubmit);
    }

    private void OnClick()
    {
        isSelected = true;
    }

    private void Update()
    {
        if (isSelected && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)))
        {
            Submit();
        }
    }

    private void UpdateLabel()
    {
        if (label != null)
        {
            label.text = string.IsNullOrEmpty(mValue) ? mDefaultText : mValue;
        }
    }

    private void Raise(List<EventDelegate> list)
    {
        UIInput previous = current;
        current = this;
        EventDelegate.Execute(list);
        current = previous;
    }
}

public class UIPopupList : UIWidgetContainer
{
    // Unity gives an instantiated copy its own lists; the copy must not share the original's.
    internal override Component CloneFor(GameObject owner)
    {
        UIPopupList c = (UIPopupList)base.CloneFor(owner);
        c.onChange = new List<EventDelegate>(onChange);
        c.items = new List<string>(items);
        return c;
    }

    public static UIPopupList current;

    public List<string> items = new List<string>();
    public bool isLocalized;
    // The label that shows the chosen item (its text when the list is localized).
    public UILabel textLabel;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField]
    private string mSelectedItem;

    // A tap opens the list of items, drawn nowhere here; the pick of one of them sets value.
    private void OnClick()
    {
    }

    public string value
    {
        get { return mSelectedItem; }
        set
        {
            if (mSelectedItem == value)
            {
                return;
            }
            mSelectedItem = value;
            if (textLabel != null)
            {
                textLabel.text = isLocalized ? Localization.Get(value) : value;
            }
            UIPopupList previous = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = previous;
        }
    }
}
