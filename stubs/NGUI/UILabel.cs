// Stand-in for NGUI's UILabel: a text widget that keeps its text and style. Nothing is rendered; the
// printed size is reckoned as one font size per character and per line.
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Overflow
    {
        ShrinkContent,
        ClampContent,
        ResizeFreely,
        ResizeHeight,
    }

    public int fontSize = 16;
    public UIFont bitmapFont;
    public bool applyGradient;
    public Color gradientTop = Color.white;
    public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);
    public Color effectColor = Color.black;
    public Vector2 effectDistance = Vector2.one;

    [SerializeField]
    private string mText = "";
    [SerializeField]
    private Overflow mOverflow = Overflow.ShrinkContent;

    public string text
    {
        get { return mText; }
        set
        {
            mText = value ?? "";
            FitText();
        }
    }

    public Overflow overflowMethod
    {
        get { return mOverflow; }
        set
        {
            mOverflow = value;
            FitText();
        }
    }

    public Vector2 printedSize
    {
        get
        {
            string[] lines = mText.Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                longest = Mathf.Max(longest, line.Length);
            }
            return new Vector2(longest * fontSize, lines.Length * fontSize);
        }
    }

    private void FitText()
    {
        Vector2 size = printedSize;
        // ShrinkContent and ClampContent change nothing here. In NGUI, ShrinkContent scales the
        // text down until it fits the widget.
        if (mOverflow == Overflow.ResizeFreely)
        {
            SetDimensions(Mathf.Max(2, (int)size.x), Mathf.Max(2, (int)size.y));
        }
        else if (mOverflow == Overflow.ResizeHeight && width > 0)
        {
            int perLine = Mathf.Max(1, width / Mathf.Max(1, fontSize));
            int lines = 0;
            foreach (string line in mText.Split('\n'))
            {
                lines += Mathf.Max(1, (line.Length + perLine - 1) / perLine);
            }
            SetDimensions(width, Mathf.Max(2, lines * fontSize));
        }
    }
}
