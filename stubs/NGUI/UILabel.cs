// Stand-in for NGUI's UILabel (not in the repo): a widget that shows a text; it holds the text and the text
// settings (nothing is drawn).
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline, Outline8 }
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }
    public enum Crispness { Never, OnDesktop, Always }

    [SerializeField] private string mText = "";
    /// The font size in pixels.
    public int fontSize = 16;
    public Font trueTypeFont;
    public Overflow overflowMethod = Overflow.ShrinkContent;
    public Effect effectStyle = Effect.None;
    public Color effectColor = Color.black;
    public Vector2 effectDistance = Vector2.one;
    /// 0 means any number of lines.
    public int maxLineCount;
    /// Whether [colour] codes in the text are read.
    public bool supportEncoding = true;
    public int spacingX, spacingY;
    public FontStyle fontStyle = FontStyle.Normal;

    /// The text shown; null is kept as an empty text.
    public string text { get { return mText; } set { mText = value ?? ""; } }
    /// The text as it would be printed (the stand-in does no wrapping).
    public string processedText { get { return mText; } }
    public bool multiLine { get { return maxLineCount != 1; } set { maxLineCount = value ? 0 : 1; } }
    public void ProcessText() { }
}
