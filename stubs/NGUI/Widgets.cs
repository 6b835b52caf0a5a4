// Small replacement for the NGUI UI toolkit: rectangles, widgets, sprites, labels and the fixed-metric
// text measure they use. Nothing is drawn; sizes, positions, colours and texts are kept and computed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>Where a widget's or a scroll view's origin sits on its rectangle.</summary>
public enum Pivot
{
    TopLeft,
    Top,
    TopRight,
    Left,
    Center,
    Right,
    BottomLeft,
    Bottom,
    BottomRight
}

public abstract class UIRect : MonoBehaviour
{
    /// <summary>
    /// One side's anchor: relative is the place along the target widget's extent (0 to 1), absolute
    /// the pixels added to it. A side without a target is not anchored.
    /// </summary>
    [Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;

        public AnchorPoint(float relative) { this.relative = relative; }
    }

    public AnchorPoint leftAnchor = new AnchorPoint(0f);
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(0f);
    public AnchorPoint topAnchor = new AnchorPoint(1f);

    /// <summary>The nearest rectangle above this one.</summary>
    public UIRect parent
    {
        get
        {
            for (var t = transform.parent; t != null; t = t.parent)
            {
                var r = t.GetComponent<UIRect>();
                if (r != null) return r;
            }
            return null;
        }
    }

    public virtual float alpha { get; set; } = 1f;

    public void UpdateAnchors() { OnAnchor(); }

    protected virtual void OnAnchor() { }

    protected virtual void Update() { UpdateAnchors(); }

    internal static Vector2 PivotOffset(Pivot pivot)
    {
        var i = (int)pivot;
        return new Vector2(i % 3 * 0.5f, 1f - i / 3 * 0.5f);
    }
}

public class UIWidget : UIRect
{
    public Pivot pivot = Pivot.Center;
    private Color mColor = new Color(1f, 1f, 1f, 1f);
    private int mWidth = 100;
    private int mHeight = 100;
    private int mDepth;
    private Vector4 mDrawRegion = new Vector4(0f, 0f, 1f, 1f);

    public Color color { get { return mColor; } set { mColor = value; } }
    public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
    public int width { get { return mWidth; } set { mWidth = value; } }
    public int height { get { return mHeight; } set { mHeight = value; } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public virtual int minWidth { get { return 2; } }
    public virtual int minHeight { get { return 2; } }
    public virtual Vector4 drawRegion { get { return mDrawRegion; } }
    public virtual Texture mainTexture { get; set; }

    /// <summary>Bottom-left, top-left, top-right and bottom-right, around the pivot.</summary>
    public virtual Vector3[] localCorners
    {
        get
        {
            var o = PivotOffset(pivot);
            float x0 = -o.x * mWidth, y0 = -o.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
            return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
        }
    }

    public virtual Vector3[] worldCorners
    {
        get { return localCorners.Select(c => transform.TransformPoint(c)).ToArray(); }
    }

    public virtual void MakePixelPerfect()
    {
        var p = transform.localPosition;
        transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
    }

    protected override void OnAnchor()
    {
        if (leftAnchor.target == null && rightAnchor.target == null && bottomAnchor.target == null && topAnchor.target == null) return;
        var pos = transform.localPosition;
        var corners = localCorners;
        var l = Side(leftAnchor, true, pos.x + corners[0].x);
        var r = Side(rightAnchor, true, pos.x + corners[2].x);
        var b = Side(bottomAnchor, false, pos.y + corners[0].y);
        var t = Side(topAnchor, false, pos.y + corners[2].y);
        mWidth = Mathf.RoundToInt(r - l);
        mHeight = Mathf.RoundToInt(t - b);
        var o = PivotOffset(pivot);
        transform.localPosition = new Vector3(l + o.x * (r - l), b + o.y * (t - b), pos.z);
    }

    private float Side(AnchorPoint anchor, bool horizontal, float current)
    {
        if (anchor.target == null) return current;
        var w = anchor.target.GetComponent<UIWidget>();
        var world = w != null ? w.worldCorners : new[] { anchor.target.position, anchor.target.position, anchor.target.position };
        var parentTrans = transform.parent;
        var min = parentTrans == null ? world[0] : parentTrans.InverseTransformPoint(world[0]);
        var max = parentTrans == null ? world[2] : parentTrans.InverseTransformPoint(world[2]);
        var from = horizontal ? min.x : min.y;
        var to = horizontal ? max.x : max.y;
        return from + (to - from) * anchor.relative + anchor.absolute;
    }
}

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    private string mSpriteName;

    public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }

    /// <summary>Takes the size of its sprite in the atlas.</summary>
    public override void MakePixelPerfect()
    {
        // Only the sprite's raw width and height are taken, while NGUI also adds the sprite's
        // padding and scales by the atlas pixel size. A missing atlas or an unknown name leaves
        // the size as it is, and only the position is rounded.
        var sprite = atlas != null ? atlas.GetSprite(mSpriteName) : null;
        if (sprite != null)
        {
            width = sprite.width;
            height = sprite.height;
        }
        base.MakePixelPerfect();
    }
}

public class UITexture : UIWidget
{
}

public class UILabel : UIWidget
{
    public enum Overflow
    {
        ShrinkContent,
        ClampContent,
        ResizeFreely,
        ResizeHeight
    }

    public enum Crispness
    {
        Always
    }

    public int fontSize = 16;
    public Overflow overflowMethod = Overflow.ShrinkContent;
    public Crispness keepCrispWhenShrunk;
    private string mText = string.Empty;
    private Vector2 mPrintedSize;

    /// <summary>A dynamic font's native size is the label's own.</summary>
    public int defaultFontSize { get { return fontSize; } }

    public Vector2 printedSize { get { return mPrintedSize; } }

    /// <summary>Setting the text processes it at once, resizing a label that resizes with its text.</summary>
    public string text
    {
        get { return mText; }
        set
        {
            mText = value ?? string.Empty;
            ProcessText();
        }
    }

    public void UpdateNGUIText()
    {
        var region = drawRegion;
        NGUIText.fontSize = defaultFontSize;
        NGUIText.fontScale = (float)fontSize / defaultFontSize;
        NGUIText.rectWidth = width;
        NGUIText.rectHeight = height;
        NGUIText.regionWidth = Mathf.RoundToInt(width * (region.z - region.x));
        NGUIText.regionHeight = Mathf.RoundToInt(height * (region.w - region.y));
        NGUIText.Update(false);
    }

    public void ProcessText()
    {
        UpdateNGUIText();
        if (overflowMethod == Overflow.ResizeFreely) NGUIText.regionWidth = 1000000;
        if (overflowMethod == Overflow.ResizeFreely || overflowMethod == Overflow.ResizeHeight) NGUIText.regionHeight = 1000000;
        string wrapped;
        // The fit result of WrapText is dropped and mText keeps all its words. So ShrinkContent
        // and ClampContent neither shrink the font nor cut the text here, as NGUI's label does
        // when the text does not fit.
        NGUIText.WrapText(mText, out wrapped, true);
        mPrintedSize = NGUIText.CalculatePrintedSize(wrapped);
        if (overflowMethod == Overflow.ResizeFreely) width = Math.Max(minWidth, Mathf.RoundToInt(mPrintedSize.x));
        if (overflowMethod == Overflow.ResizeFreely || overflowMethod == Overflow.ResizeHeight) height = Math.Max(minHeight, Mathf.RoundToInt(mPrintedSize.y));
    }
}

/// <summary>
/// Fixed-metric text measure: each character is half the font size wide and each line one font size
/// high; colour codes such as [ff0000] and [-] take no room.
/// </summary>
public static class NGUIText
{
    /// <summary>
    /// Only six-digit colours and [-] are stripped. NGUI with encoding on also parses eight-digit
    /// colours and style tags such as [b], which count as characters here.
    /// </summary>
    private static readonly Regex ColourCodes = new Regex(@"\[(?:[0-9a-fA-F]{6}|-)\]");
    public static int fontSize = 16;
    public static float fontScale = 1f;
    public static int rectWidth;
    public static int rectHeight;
    public static int regionWidth;
    public static int regionHeight;
    private static float mFinalSize = 16f;

    public static void Update(bool request) { mFinalSize = fontSize * fontScale; }

    /// <summary>Wraps at word breaks within regionWidth; false when the lines overflow regionHeight.</summary>
    public static bool WrapText(string text, out string finalText, bool keepCharCount)
    {
        var lines = new List<string>();
        foreach (var paragraph in (text ?? string.Empty).Split('\n'))
        {
            var line = string.Empty;
            foreach (var word in paragraph.Split(' '))
            {
                var candidate = line.Length == 0 ? word : line + " " + word;
                if (line.Length == 0 || Width(candidate) <= regionWidth) line = candidate;
                else
                {
                    lines.Add(line);
                    line = word;
                }
            }
            lines.Add(line);
        }
        finalText = string.Join("\n", lines);
        return lines.Count * mFinalSize <= regionHeight;
    }

    public static Vector2 CalculatePrintedSize(string text)
    {
        if (string.IsNullOrEmpty(text)) return Vector2.zero;
        var lines = text.Split('\n');
        return new Vector2(lines.Max(l => Width(l)), lines.Length * mFinalSize);
    }

    private static float Width(string line) { return ColourCodes.Replace(line, string.Empty).Length * 0.5f * mFinalSize; }
}

[Serializable]
public class UISpriteData
{
    public string name;
    public int x;
    public int y;
    public int width;
    public int height;
}

/// <summary>A sprite sheet: its texture and the names, places and sizes of its sprites.</summary>
public class UIAtlas : MonoBehaviour
{
    public Texture texture;
    public List<UISpriteData> spriteList = new List<UISpriteData>();

    /// <summary>
    /// A name that matches no sprite gives null, as in NGUI. Here a null name can match a sprite
    /// whose name is null, while NGUI returns null for any null or empty name.
    /// </summary>
    public UISpriteData GetSprite(string spriteName) { return spriteList.FirstOrDefault(s => s.name == spriteName); }
}
