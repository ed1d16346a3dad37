// Stand-in for NGUI's UIGrid, UITable and UITextList. Layout is not computed: Reposition only reports
// through onReposition that it ran (at Start, when repositionNow is set, or when called). The text
// list keeps its lines and shows them in its textLabel.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
    public delegate void OnReposition();

    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool sorted;
    public bool repositionNow;
    public OnReposition onReposition;

    protected virtual void Start()
    {
        Reposition();
    }

    protected virtual void Update()
    {
        if (repositionNow)
        {
            Reposition();
        }
    }

    public virtual void Reposition()
    {
        repositionNow = false;
        if (onReposition != null)
        {
            onReposition();
        }
    }
}

public class UITable : UIWidgetContainer
{
    public delegate void OnReposition();

    public int columns;
    public Vector2 padding = Vector2.zero;
    public bool repositionNow;
    public OnReposition onReposition;

    protected virtual void Start()
    {
        Init();
        Reposition();
    }

    protected virtual void Init() { }

    protected virtual void LateUpdate()
    {
        if (repositionNow)
        {
            Reposition();
        }
    }

    public virtual void Reposition()
    {
        repositionNow = false;
        if (onReposition != null)
        {
            onReposition();
        }
    }
}

public class UITextList : MonoBehaviour
{
    public int paragraphHistory = 100;
    /// <summary>The label that shows the paragraphs, one a line, oldest first.</summary>
    public UILabel textLabel;

    private readonly List<string> mParagraphs = new List<string>();

    public void Add(string text)
    {
        mParagraphs.Add(text);
        if (mParagraphs.Count > paragraphHistory)
        {
            mParagraphs.RemoveAt(0);
        }
        UpdateVisibleText();
    }

    public void Clear()
    {
        mParagraphs.Clear();
        UpdateVisibleText();
    }

    private void UpdateVisibleText()
    {
        if (textLabel != null)
        {
            textLabel.text = string.Join("\n", mParagraphs);
        }
    }
}
