// Small replacement for the NGUI UI toolkit: layout containers, toggle, scroll bar, text list, input
// camera, real time and the helpers the scripts call.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>Stacks its active children downward at its next Update after repositionNow is set.</summary>
public class UITable : MonoBehaviour
{
    public bool repositionNow;

    private void Update()
    {
        if (!repositionNow) return;
        repositionNow = false;
        var top = 0f;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeInHierarchy) continue;
            var b = NGUIMath.CalculateRelativeWidgetBounds(transform, child);
            child.localPosition += new Vector3(0f, top - b.max.y);
            top -= b.size.y;
        }
    }
}

/// <summary>Lines its active children up, cellWidth apart.</summary>
public class UIGrid : MonoBehaviour
{
    public float cellWidth;

    public virtual void Reposition()
    {
        var i = 0;
        foreach (Transform child in transform)
        {
            if (child.gameObject.activeInHierarchy) child.localPosition = new Vector3(cellWidth * i++, 0f, child.localPosition.z);
        }
    }
}

public class UIToggle : MonoBehaviour
{
    /// <summary>The toggle whose onChange is running.</summary>
    public static UIToggle current;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    private bool mValue;

    public bool value
    {
        get { return mValue; }
        set
        {
            if (mValue == value) return;
            mValue = value;
            var previous = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = previous;
        }
    }

    private void OnClick() { value = !value; }
}

public class UIProgressBar : MonoBehaviour
{
    public float value;
}

public class UIScrollBar : UIProgressBar
{
    private float mBarSize = 1f;

    /// <summary>The part of the content that is in view, from 0 to 1.</summary>
    public float barSize { get { return mBarSize; } internal set { mBarSize = value; } }
}

/// <summary>Paragraphs shown in textLabel; the scroll bar's size is the part of them that fits.</summary>
public class UITextList : MonoBehaviour
{
    public UILabel textLabel;
    public UIProgressBar scrollBar;
    private readonly List<string> mParagraphs = new List<string>();

    public float scrollValue { set { if (scrollBar != null) scrollBar.value = Math.Min(1f, Math.Max(0f, value)); } }

    public void Clear()
    {
        mParagraphs.Clear();
        UpdateText();
    }

    public void Add(string text)
    {
        mParagraphs.Add(text);
        UpdateText();
    }

    private void UpdateText()
    {
        textLabel.text = string.Join("\n", mParagraphs);
        var bar = scrollBar as UIScrollBar;
        if (bar != null) bar.barSize = textLabel.printedSize.y <= textLabel.height ? 1f : textLabel.height / textLabel.printedSize.y;
    }
}

/// <summary>The camera that input goes through: mainCamera is the Camera on the first enabled one.</summary>
public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
    }

    private static readonly List<UICamera> Enabled = new List<UICamera>();
    public static MouseOrTouch currentTouch;

    public static Camera mainCamera
    {
        get
        {
            var cam = Enabled.FirstOrDefault(c => c);
            return cam != null ? cam.GetComponent<Camera>() : null;
        }
    }

    private void OnEnable() { Enabled.Add(this); }
    private void OnDisable() { Enabled.Remove(this); }
}

public static class RealTime
{
    public static float time { get { return Time.unscaledTime; } }
    public static float deltaTime { get { return Engine.step; } }
}

public static class NGUITools
{
    public static void SetActiveSelf(GameObject go, bool state) { go.SetActive(state); }

    public static void SetActiveChildren(GameObject go, bool state)
    {
        foreach (Transform child in go.transform) child.gameObject.SetActive(state);
    }

    public static T FindInParents<T>(Transform trans) where T : Component
    {
        for (var t = trans; t != null; t = t.parent)
        {
            var c = t.GetComponent<T>();
            if (c != null) return c;
        }
        return null;
    }
}

public static class NGUIMath
{
    /// <summary>The box around the enabled widgets under content, in relativeTo's space.</summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
    {
        var corners = content.GetComponentsInChildren<UIWidget>(false).Where(w => w.enabled)
            .SelectMany(w => w.worldCorners).Select(relativeTo.InverseTransformPoint).ToList();
        var b = new Bounds(corners.Count == 0 ? relativeTo.InverseTransformPoint(content.position) : corners[0], Vector3.zero);
        if (corners.Count > 0)
        {
            b.SetMinMax(new Vector3(corners.Min(c => c.x), corners.Min(c => c.y), corners.Min(c => c.z)),
                new Vector3(corners.Max(c => c.x), corners.Max(c => c.y), corners.Max(c => c.z)));
        }
        return b;
    }

    internal static float Lerp(float from, float to, float t) { return from + (to - from) * t; }
}
