/*
 * Keeps pooled cell objects only for the rows near the visible area. The layout of every row lives
 * in lightweight cell-info objects held by the data collection. A coroutine started in OnEnable
 * wakes at the end of each frame. It runs a full reset pass when the collection was swapped or
 * reset, and a lighter update pass when the panel moved or the rows changed. Both passes lay the
 * infos out in a column, recompute the content bounds, then spawn cells for infos entering the
 * buffered clip area and despawn those leaving it. The set of bound infos is carried between
 * passes, so rows dropped from the data can still have their cells returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;
using TheInfiniteBlack.Library;
using UnityEngine;

public abstract class PooledScrollViewBase : UIScrollView
{
    public SpawnPool cellPool;
    public Vector2 cellPadding;
    public int topBuffer;
    public int bottomBuffer;
    public int leftBuffer;
    public int rightBuffer;

    /// <summary>
    /// Frame number of the last clip move; isMoving compares it with the current frame, so it reads
    /// true only during that same frame.
    /// </summary>
    private int _lastMoveFrame;
    private IPooledScrollViewCellInfoCollection _data;
    private bool _isInitialized;

    /// <summary>
    /// Count of bound infos at the start of the last visibility pass, before that pass spawned or
    /// despawned anything.
    /// </summary>
    public int lastFrameVisible;

    public bool isMoving
    {
        get { return _lastMoveFrame == Time.frameCount; }
    }

    public bool reposition { get; set; }

    /// <summary>
    /// Set when data receives a different collection and cleared by the coroutine after the reset
    /// pass; while it is set, OnMove ignores panel moves.
    /// </summary>
    protected bool mBackingDataChanged { get; private set; }

    public IPooledScrollViewCellInfoCollection data
    {
        get { return _data; }
        set
        {
            // Reference comparison, so assigning the same collection again does not trigger a
            // reset pass; changes inside it travel through dataWasModified and dataWasReset
            // instead.
            if (value == _data)
            {
                return;
            }

            _data = value;
            mBackingDataChanged = true;
        }
    }

    /// <summary>
    /// Content bounds are computed lazily and cached; the InvalidateBounds calls in both passes
    /// clear the cache so the next read recalculates from the first and last infos.
    /// </summary>
    public override Bounds bounds
    {
        get
        {
            if (!mCalculatedBounds)
            {
                mCalculatedBounds = true;
                mTrans = transform;
                mBounds = CalculateBounds();
            }

            return mBounds;
        }
    }

    /// <summary>
    /// The clip region widened by the four buffer fields, so cells spawn shortly before they scroll
    /// into view. Example: clip centre (0,0), size 400x300, topBuffer 50 gives max.y = 0 + 150 + 50
    /// = 200. Without clipping, the panel's view size is used and the buffers are ignored.
    /// </summary>
    public Bounds bufferBounds
    {
        get
        {
            Vector2 size = panel.GetViewSize();

            bool applyClipping = panel.clipping != UIDrawCall.Clipping.None;
            Vector4 clipRegion = panel.finalClipRegion;

            Vector3 center = new Vector3(clipRegion.x, clipRegion.y);
            if (applyClipping)
            {
                var offset = clipRegion.w / 2f;
                var offsetHorz = clipRegion.z / 2f;
                var max = new Vector3(clipRegion.x + offsetHorz + rightBuffer, clipRegion.y + offset + topBuffer);
                var min = new Vector3(clipRegion.x - offsetHorz - leftBuffer, clipRegion.y - offset - bottomBuffer);
                var b = new Bounds();
                b.SetMinMax(min, max);
                return b;
            }

            return new Bounds(center, new Vector3(size.x, size.y));
        }
    }

    /// <summary>
    /// Stacks the infos in data order from the content origin. With Top pivot each centre sits half
    /// the cell's height below the running offset, which then drops by the full height plus
    /// cellPadding.y. Example: heights 40 and 60 with padding 4 put centres at y = -20 and -74.
    /// Bottom pivot mirrors this upward, and other pivots leave positions untouched; cellPadding.x
    /// shifts every cell right.
    /// </summary>
    protected virtual void UpdateCellPositions()
    {
        if (data == null || (data.values == null))
        {
            return;
        }

        Vector3 currentOffset = Vector3.zero;
        foreach (var cell in data.values)
        {
            switch (contentPivot)
            {
                case Pivot.Top:
                    cell.localPosition = currentOffset - new Vector3(-cellPadding.x, cell.extents.y);
                    currentOffset -= new Vector3(0, (cell.extents.y * 2) + cellPadding.y);
                    break;
                case Pivot.Bottom:
                    cell.localPosition = currentOffset + new Vector3(cellPadding.x, cell.extents.y);
                    currentOffset += new Vector3(0, (cell.extents.y * 2) + cellPadding.y);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Runs OnInit at most once, whichever of Start or OnEnable reaches it first.
    /// </summary>
    private void Init()
    {
        if (_isInitialized)
        {
            return;
        }

        OnInit();
        _isInitialized = true;
    }

    protected virtual void OnInit()
    {
    }

    /// <summary>
    /// Reconciles pooled cells with the buffered view. An info inside bufferBounds without a cell
    /// gets one spawned and bound, and a bound info outside it is unbound and its cell despawned.
    /// This runs only in play mode.
    /// </summary>
    protected void UpdateVisibleCellData()
    {
        if (!Application.isPlaying || data == null || (data.values == null))
        {
            return;
        }

        Bounds bufBounds = bufferBounds;

        IEnumerable<IScrollViewCellInfo> cellValues = data.values;

        // Starts as every info bound in the previous pass; each info still present in the data is
        // struck off below, so what remains are removed infos whose cells still need returning.
        HashSet<IScrollViewCellInfo> beingDestroyed = new HashSet<IScrollViewCellInfo>(_visibleLastFrame);

        lastFrameVisible = _visibleLastFrame.Count;

        // Seeded inverted, with min from the content top and max from its bottom, so in-view cells
        // pull them toward the vertical span actually shown.
        float miny = bounds.max.y;
        float maxy = bounds.min.y;

        foreach (var cellInfo in cellValues)
        {
            bool isInView = cellInfo.IsContainedIn(bufBounds);

            if (beingDestroyed.Contains(cellInfo))
            {
                beingDestroyed.Remove(cellInfo);
            }

            if (!isInView && (cellInfo.isBound))
            {
                if (_visibleLastFrame.Contains(cellInfo))
                {
                    _visibleLastFrame.Remove(cellInfo);
                }

                // Despawn comes before Unbind because cellTransform is read from the still-bound
                // info.
                cellPool.Despawn(cellInfo.cellTransform, cellPool.transform);
                cellInfo.Unbind();
            }
            else if (isInView && !cellInfo.isBound)
            {
                // New cells are parented to the scroll view's own transform so they move with the
                // content.
                var cell = cellPool.Spawn(cellInfo.cellPrefab, transform);

                cellInfo.BindCell(cell);
                _visibleLastFrame.Add(cellInfo);
            }

            if(isInView)
            {
                miny = Mathf.Min(miny, cellInfo.localPosition.y - cellInfo.extents.y);
                maxy = Mathf.Max(maxy, cellInfo.localPosition.y + cellInfo.extents.y);  
            }
        }

        foreach (var cellInfo in beingDestroyed)
        {
            if (_visibleLastFrame.Contains(cellInfo))
            {
                if (cellInfo.isBound)
                {
                    cellPool.Despawn(cellInfo.cellTransform);
                    cellInfo.Unbind();
                }

                _visibleLastFrame.Remove(cellInfo);
            }
        }

        // With nothing bound, the content is pulled back within the panel's bounds instead of
        // snapping the drag amount.
        if (_visibleLastFrame.Count == 0)
        {
            RestrictWithinBounds(false);
        }
        else
        {
            // The drag amount is snapped only while at rest, meaning there was no clip move this
            // frame and no drag. It goes to vertical 0 when the highest in-view edge lies below
            // the clip's top, and to 1 under the second test.
            if (!isMoving && !isDragging)
            {
                var finalClipRegion = panel.finalClipRegion;

                var clipMin = finalClipRegion.y - (finalClipRegion.w * 0.5f);
                var clipMax = finalClipRegion.y + (finalClipRegion.w * 0.5f);

                if (maxy < Mathf.Floor(clipMax))
                {
                    SetDragAmount(0.5f, 0f, false);
                }
    
                if (miny > Mathf.Ceil(clipMax) || (miny > Mathf.Ceil(clipMin) && maxy > Mathf.Ceil(clipMax)))
                {
                    SetDragAmount(0.5f, 1f, false);
                }
            }
        }
    }

    /// <summary>
    /// Registered as the panel's clip-move callback in Start. It marks the view for an update pass
    /// at the next frame end and stamps the frame for isMoving. It is skipped while a collection
    /// swap is pending, because the reset pass repositions anyway.
    /// </summary>
    protected virtual void OnMove(UIPanel p)
    {
        if (mBackingDataChanged)
        {
            return;
        }

        reposition = true;
        _lastMoveFrame = Time.frameCount;
    }

    protected override void Start()
    {
        base.Start();
        Init();
        // This assignment replaces any handler already set on the panel's onClipMove.
        panel.onClipMove = OnMove;
        ResetPosition();
    }


    protected override void OnEnable()
    {
        base.OnEnable();

        if(!Application.isPlaying)
        {
            return;
        }

        Init();

        // Setting reposition guarantees the first frame end after enabling runs at least an update
        // pass.
        StartCoroutine(RepositionCoroutine());
        reposition = true;
    }

    /// <summary>
    /// Outside play mode or with an empty collection, returns a placeholder centred at the origin,
    /// as wide as the clip region and 20 units tall. Otherwise it spans outer edge to outer edge:
    /// for top pivots the first info gives max and the last gives min, and bottom pivots reverse
    /// this. Other pivots yield a zero-size Bounds.
    /// </summary>
    private Bounds CalculateBounds()
    {
        Vector4 clipRegion = panel.finalClipRegion;

        if (!Application.isPlaying || data == null || (data.Count < 1))
        {
            return new Bounds(Vector3.zero, new Vector3(clipRegion.z, 20));
        }

        IScrollViewCellInfo f = data.first, l = data.last;

        var b = new Bounds();

        switch (contentPivot)
        {
            case Pivot.TopLeft:
            case Pivot.Top:
            case Pivot.TopRight:
                var max = f.localPosition + f.extents;
                var min = l.localPosition - l.extents;
                b.SetMinMax(min, max);
                break;

            case Pivot.BottomLeft:
            case Pivot.Bottom:
            case Pivot.BottomRight:
                max = l.localPosition + l.extents;
                min = f.localPosition - f.extents;
                b.SetMinMax(min, max);
                break;

            default:
                break;
        }

        return b;
    }

    /// <summary>
    /// Infos currently bound to a pooled cell, carried from one visibility pass to the next.
    /// </summary>
    private readonly HashSet<IScrollViewCellInfo> _visibleLastFrame = new HashSet<IScrollViewCellInfo>();

    /// <summary>
    /// Returns each tracked cell to the pool and unbinds its info; an info whose cellTransform is
    /// null is only unbound. Afterwards nothing is tracked as bound.
    /// </summary>
    protected void ResetVisibleInfos()
    {
        foreach (var cellInfo in _visibleLastFrame)
        {
            if (cellInfo.cellTransform != null)
            {
                cellPool.Despawn(cellInfo.cellTransform);
            }
            cellInfo.Unbind();
        }
        _visibleLastFrame.Clear();
    }

    /// <summary>
    /// Light pass: layout, fresh bounds, then visibility, and finally UpdatePosition when the
    /// content should move vertically, or ResetPosition when it should not.
    /// </summary>
    protected virtual void OnUpdateCellPositions()
    {
        UpdateCellPositions();
        InvalidateBounds();
        UpdateVisibleCellData();

        if (shouldMoveVertically)
        {
            UpdatePosition();
        }
        else
        {
            ResetPosition();
        }
    }

    /// <summary>
    /// Full pass after the data was swapped or cleared. All rows are dropped first. The cells are
    /// laid out before ResetPosition so visibility is measured from the start, and it runs again
    /// after the bounds change.
    /// </summary>
    protected virtual void OnResetCellPositions()
    {
        ResetVisibleInfos();
        UpdateCellPositions();
        InvalidateBounds();
        ResetPosition();
        UpdateVisibleCellData();
        ResetPosition();

        // Finally the content is pulled back inside the panel's bounds.
        RestrictWithinBounds(true);
    }

    /// <summary>
    /// Loops for as long as the coroutine lives, once per frame end. A swapped or reset collection
    /// wins and gets the full pass, and only then are both flags cleared, so a move reported
    /// meanwhile is absorbed. Otherwise a move or a modification triggers the light pass. Reading
    /// dataWasReset also refreshes the collection's snapshot for the frame.
    /// </summary>
    private IEnumerator RepositionCoroutine()
    {
        for (;;)
        {
            yield return new WaitForEndOfFrame();

            if (_data == null)
            {
                continue;
            }

            if (mBackingDataChanged || _data.dataWasReset)
            {
                OnResetCellPositions();
                mBackingDataChanged = false;
                reposition = false;
            }
            else if (reposition || _data.dataWasModified)
            {
                OnUpdateCellPositions();
                reposition = false;
            }
        }
    }
}
