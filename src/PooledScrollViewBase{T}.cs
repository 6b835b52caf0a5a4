/*
 * A typed pooled scroll view in which the collection and the tracked set hold a concrete cell-info
 * type T. Rows exist as info objects. At every frame end, a coroutine started on enable runs a
 * full reset pass after the collection is swapped or reset, or an update pass after a panel move
 * or a row change. Each pass lays out the rows, refreshes the bounds and spawns or despawns pooled
 * cells for infos entering or leaving the buffered clip area. AddCell forwards new rows into the
 * collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;
using TheInfiniteBlack.Library;
using UnityEngine;

public abstract class PooledScrollViewBase<T> : UIScrollView where T : class, IScrollViewCellInfo
{
    public SpawnPool cellPool;
    public Vector2 cellPadding;
    public int topBuffer;
    public int bottomBuffer;
    public int leftBuffer;
    public int rightBuffer;

    /// <summary>
    /// Frame of the last clip move; isMoving is true only while Time.frameCount still equals it.
    /// </summary>
    private int _lastMoveFrame;
    private IPooledScrollViewCellInfoCollection<T> _data;
    private bool _isInitialized;

    /// <summary>
    /// Number of bound infos when the latest visibility pass began.
    /// </summary>
    public int lastFrameVisible;

    public bool isMoving
    {
        get { return _lastMoveFrame == Time.frameCount; }
    }

    public bool reposition { get; set; }

    /// <summary>
    /// Flag to tell if _data got reassigned. Because _data might be a reference
    /// to an IList this property _may_ not get set for all instances.
    /// </summary>
    protected bool mBackingDataChanged { get; private set; }

    public IPooledScrollViewCellInfoCollection<T> data
    {
        get { return _data; }
        set
        {
            // Reference comparison, so re-assigning the same collection does not set
            // mBackingDataChanged.
            if (value == _data)
            {
                return;
            }

            _data = value;
            mBackingDataChanged = true;
        }
    }

    /// <summary>
    /// Computed lazily and cached until InvalidateBounds clears the cache during a pass.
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
    /// Clip region grown by the buffers on each side. Example: clip x 0, width 300, leftBuffer 20
    /// gives min.x = 0 - 150 - 20 = -170. Without clipping, the panel's view size is used with no
    /// buffers.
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
    /// Runs Init first so OnInit executes before data is read, even when this is called before
    /// Start or OnEnable; with no collection the row is dropped.
    /// </summary>
    public void AddCell(T cellInfo)
    {
        Init();
        if (data == null)
        {
            return;
        }

        data.Add(cellInfo);
    }

    /// <summary>
    /// Stacks infos in data order. Example with Bottom pivot, heights 40 and 60 and padding 4:
    /// centres land at y = 20 and 74. Top pivot goes downward, and other pivots change nothing.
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
    /// Guarantees OnInit runs at most once.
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
    /// Spawns and binds a cell for each unbound info inside bufferBounds, and despawns and unbinds
    /// each bound info outside it; this runs in play mode only.
    /// </summary>
    protected void UpdateVisibleCellData()
    {
        if (!Application.isPlaying || data == null || (data.values == null))
        {
            return;
        }

        var bufBounds = bufferBounds;

        var cellValues = data.values;

        // Copy of last pass's bound infos; entries still found in values are removed, leaving
        // infos no longer in the collection.
        var beingDestroyed = new HashSet<T>(_visibleLastFrame);

        lastFrameVisible = _visibleLastFrame.Count;

        foreach (var cellInfo in cellValues)
        {
            var isInView = cellInfo.IsContainedIn(bufBounds);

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

                // Despawn precedes Unbind because cellTransform comes from the bound info.
                cellPool.Despawn(cellInfo.cellTransform, cellPool.transform);
                cellInfo.Unbind();
            }
            else if (isInView && !cellInfo.isBound)
            {
                var cell = cellPool.Spawn(cellInfo.cellPrefab, transform);

                cellInfo.BindCell(cell);
                _visibleLastFrame.Add(cellInfo);
            }
        }

        // Infos left here were bound but have left the data; their cells are returned and they
        // leave the tracked set.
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
    }

    /// <summary>
    /// Panel clip-move callback; requests an update pass and stamps the frame, unless a collection
    /// swap is waiting for its reset pass.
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
        // Overwrites any existing onClipMove handler on the panel.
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

        // reposition makes the first frame end after enabling run an update pass.
        StartCoroutine(RepositionCoroutine());
        reposition = true;
    }

    /// <summary>
    /// Placeholder bounds, as wide as the clip and 20 tall, outside play mode or when empty.
    /// Otherwise the span runs from the first info to the last, with the roles swapped between top
    /// and bottom pivots; other pivots give a zero-size Bounds.
    /// </summary>
    private Bounds CalculateBounds()
    {
        Vector4 clipRegion = panel.finalClipRegion;

        if (!Application.isPlaying || data == null || (data.Count < 1))
        {
            return new Bounds(Vector3.zero, new Vector3(clipRegion.z, 20));
        }

        T f = data.first, l = data.last;

        Vector3 max = Vector3.zero;
        Vector3 min = Vector3.zero;

        var b = new Bounds();

        switch (contentPivot)
        {
            case Pivot.TopLeft:
            case Pivot.Top:
            case Pivot.TopRight:
                max = f.localPosition + f.extents;
                min = l.localPosition - l.extents;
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
    /// Infos that currently hold a pooled cell.
    /// </summary>
    private readonly HashSet<T> _visibleLastFrame = new HashSet<T>();

    /// <summary>
    /// Unbinds each tracked info, then DespawnAll returns the pool's spawned cells in one call
    /// before the tracked set is emptied.
    /// </summary>
    protected void ResetVisibleInfos()
    {
        foreach (var cellInfo in _visibleLastFrame)
        {
            cellInfo.Unbind();
        }

        cellPool.DespawnAll();
        _visibleLastFrame.Clear();
    }

    /// <summary>
    /// Layout, bounds, visibility, then UpdatePosition if the content should move vertically, else
    /// ResetPosition.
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
    /// Full pass after a swap or clear. Rows are dropped before relayout, and the position is reset
    /// after the cells are laid out and again after the bounds change.
    /// </summary>
    protected virtual void OnResetCellPositions()
    {
        ResetVisibleInfos();
        UpdateCellPositions();
        InvalidateBounds();
        ResetPosition();
        UpdateVisibleCellData();
        ResetPosition();
    }

    /// <summary>
    /// Once per frame end: a swap or reset gets the full pass and clears both flags, and otherwise
    /// a move or modification gets the light pass.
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
