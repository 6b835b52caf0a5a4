// Small replacement for the NGUI UI toolkit: clipping panels and the scroll view that moves content
// under them.
using System;
using UnityEngine;

public class UIDrawCall
{
    public enum Clipping
    {
        None,
        SoftClip
    }
}

/// <summary>
/// The clip window stays where it is while the panel moves: moving the panel's object by d moves
/// finalClipRegion, in the panel's own space, by -d, and onClipMove is called.
/// </summary>
public class UIPanel : UIRect
{
    public delegate void OnClippingMoved(UIPanel panel);

    public OnClippingMoved onClipMove;
    public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
    /// <summary>Centre (x, y) and size (z, w) of the clip window at the panel's first position.</summary>
    public Vector4 baseClipRegion;
    private int mDepth;
    private Vector3 mOrigin;
    private Vector3 mLastPosition;

    public int depth { get { return mDepth; } set { mDepth = value; } }

    public Vector4 finalClipRegion
    {
        get
        {
            var d = transform.localPosition - mOrigin;
            return new Vector4(baseClipRegion.x - d.x, baseClipRegion.y - d.y, baseClipRegion.z, baseClipRegion.w);
        }
    }

    public Vector2 GetViewSize()
    {
        return clipping == UIDrawCall.Clipping.None ? new Vector2(Screen.width, Screen.height) : new Vector2(baseClipRegion.z, baseClipRegion.w);
    }

    /// <summary>How far content spanning min to max must move to lie inside the clip window.</summary>
    public virtual Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
    {
        var c = finalClipRegion;
        return new Vector3(Constrain(min.x, max.x, c.x - c.z / 2f, c.x + c.z / 2f), Constrain(min.y, max.y, c.y - c.w / 2f, c.y + c.w / 2f));
    }

    private static float Constrain(float min, float max, float areaMin, float areaMax)
    {
        // Content larger than the window must keep covering it; smaller content must stay inside.
        var larger = max - min > areaMax - areaMin;
        if (larger ? min > areaMin : min < areaMin) return areaMin - min;
        if (larger ? max < areaMax : max > areaMax) return areaMax - max;
        return 0f;
    }

    private void Awake()
    {
        mOrigin = transform.localPosition;
        mLastPosition = mOrigin;
    }

    internal void NotifyMoved()
    {
        if (transform.localPosition == mLastPosition) return;
        mLastPosition = transform.localPosition;
        if (onClipMove != null) onClipMove(this);
    }

    protected override void Update()
    {
        base.Update();
        NotifyMoved();
    }
}

/// <summary>Moves its object, the content, under the clip window of the panel on the same object.</summary>
[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
    public Pivot contentPivot = Pivot.TopLeft;
    protected Transform mTrans;
    protected UIPanel mPanel;
    protected Bounds mBounds;
    protected bool mCalculatedBounds;
    private bool mDragging;
    /// <summary>How fast content that is not moved at once springs back inside the window.</summary>
    private const float ReturnStrength = 8f;

    public UIPanel panel { get { return mPanel ? mPanel : mPanel = GetComponent<UIPanel>(); } }
    public bool isDragging { get { return mDragging; } }

    public virtual Bounds bounds
    {
        get
        {
            if (!mCalculatedBounds)
            {
                mCalculatedBounds = true;
                mBounds = NGUIMath.CalculateRelativeWidgetBounds(transform, transform);
            }
            return mBounds;
        }
    }

    public virtual bool shouldMoveVertically { get { return bounds.size.y > panel.finalClipRegion.w + 0.001f; } }

    public bool RestrictWithinBounds(bool instant)
    {
        var b = bounds;
        var offset = panel.CalculateConstrainOffset(b.min, b.max);
        if (offset == Vector3.zero) return false;
        if (instant) Move(offset);
        else SpringPosition.Begin(gameObject, transform.localPosition + offset, ReturnStrength);
        return true;
    }

    public void InvalidateBounds() { mCalculatedBounds = false; }

    /// <summary>0 puts the content's left or top edge at the window's, 1 its right or bottom edge.</summary>
    public virtual void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        var b = bounds;
        var c = panel.finalClipRegion;
        var cx = NGUIMath.Lerp(b.min.x + c.z / 2f, b.max.x - c.z / 2f, x);
        var cy = NGUIMath.Lerp(b.max.y - c.w / 2f, b.min.y + c.w / 2f, y);
        Move(new Vector3(c.x - cx, c.y - cy));
    }

    /// <summary>Shows the content from the edge its pivot names.</summary>
    public virtual void ResetPosition()
    {
        InvalidateBounds();
        var o = UIRect.PivotOffset(contentPivot);
        SetDragAmount(o.x, 1f - o.y, false);
    }

    public void UpdatePosition() { RestrictWithinBounds(true); }

    private void Move(Vector3 delta)
    {
        transform.localPosition += delta;
        panel.NotifyMoved();
    }

    private void Awake()
    {
        mTrans = transform;
        mPanel = GetComponent<UIPanel>();
    }

    protected virtual void OnEnable() { }

    protected virtual void Start() { }

    private void OnPress(bool isDown)
    {
        if (!isDown) mDragging = false;
    }

    private void OnDrag(Vector2 delta)
    {
        mDragging = true;
        Move(new Vector3(0f, delta.y));
    }
}
