/*
 * Stores rows as an ordered list plus a dictionary keyed by each info's cellData. It exposes a
 * per-frame snapshot of whatever the subclass's GetValues yields. Add, Remove and Clear raise
 * pending modified or reset flags. The first read of values, dataWasModified or dataWasReset in a
 * frame with a pending change rebuilds the snapshot and stamps that frame, so the flags read true
 * for the rest of that frame only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TheInfiniteBlack.Library;
using TheInfiniteBlack.Unity;
using UnityEngine;

public abstract class PooledScrollViewCellInfoCollectionBase<T> : IPooledScrollViewCellInfoCollection<T> where T : class, IScrollViewCellInfo
{
    private bool _dataWasReset;
    private int _dataResetFrame;
    private bool _dataWasModified;
    private int _dataModifiedFrame;
    private List<T> _evaluatedValues;
    private int _lastFrameEvaluated;

    protected readonly IList<T> mInfoList;
    protected readonly Dictionary<object, T> mInfoLookup;

    protected abstract IEnumerable<T> GetValues();

    protected PooledScrollViewCellInfoCollectionBase()
    {
        mInfoList = new List<T>();
        mInfoLookup = new Dictionary<object, T>();
        // MinValue never equals a real frame count, so the first evaluation is always treated as a
        // new frame.
        _lastFrameEvaluated = Int32.MinValue;
    }

    public int Count
    {
        get { return mInfoList.Count; }
    }

    /// <summary>
    /// Setting a reset also marks the data modified, since only a pending modification makes
    /// EvaluateValuesExpression run and stamp the reset frame.
    /// </summary>
    public virtual bool dataWasReset
    {
        get
        {
            EvaluateValuesExpression();
            return _dataResetFrame == _lastFrameEvaluated;
        }

        protected set
        {
            _dataWasReset = value;

            if (_dataWasReset)
            {
                _dataWasModified = true;
            }
        }
    }

    public virtual bool dataWasModified
    {
        get
        {
            EvaluateValuesExpression();
            return _dataModifiedFrame == _lastFrameEvaluated;
        }

        set { _dataWasModified = value; }
    }

    public virtual T first { get { return values == null ? null : values.FirstOrDefault(); } }
    public virtual T last { get { return values == null ? null : values.LastOrDefault(); } }

    /// <summary>
    /// Rebuilds at most once per frame, only when the frame differs from the last one seen and a
    /// change is pending; the pending flags then become frame stamps. A change made after this
    /// frame was already evaluated waits for the next frame. Until the first change the snapshot
    /// stays null.
    /// </summary>
    private void EvaluateValuesExpression()
    {
        if ((_lastFrameEvaluated != Time.frameCount) && _dataWasModified)
        {
            // Only evaluate if data was modified
            _evaluatedValues = GetValues().ToList();

            if (_dataWasModified)
            {
                _dataModifiedFrame = Time.frameCount;
            }

            if (_dataWasReset)
            {
                _dataResetFrame = Time.frameCount;
            }

            _dataWasModified = false;
            _dataWasReset = false;
        }

        _lastFrameEvaluated = Time.frameCount;
    }

    public IEnumerable<T> values
    {
        get { EvaluateValuesExpression(); return _evaluatedValues; }
    }

    public class InconsistentDataException : Exception
    {
        public InconsistentDataException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Keyed by cellData: an info whose cellData is already present is ignored, and a null cellData
    /// makes the dictionary throw.
    /// </summary>
    public virtual void Add(T cellInfo)
    {
        if (mInfoLookup.ContainsKey(cellInfo.cellData))
        {
            return;
        }

        mInfoList.Add(cellInfo);
        mInfoLookup.Add(cellInfo.cellData, cellInfo);
        dataWasModified = true;
    }

    public virtual void Remove(T cellInfo)
    {
        if (!mInfoLookup.ContainsKey(cellInfo.cellData))
        {
            return;
        }

        // In debug mode the list and lookup are checked to agree before removal; the lookup is
        // known to hold the key here, so only a list miss throws.
        if(TibProxy.Instance.isInDebugMode)
        {
            CheckConsistency(cellInfo);
        }

        mInfoLookup.Remove(cellInfo.cellData);
        // List removal searches linearly and relies on the info's equality.
        mInfoList.Remove(cellInfo);
        dataWasModified = true;
    }

    /// <summary>
    /// Marks a reset, which the scroll view answers with a full reset pass.
    /// </summary>
    public virtual void Clear()
    {
        mInfoLookup.Clear();
        mInfoList.Clear();
        dataWasReset = true;
    }

    private void CheckConsistency(T cellInfo)
    {
        var listContains = mInfoList.Contains(cellInfo);
        var lookupContains = mInfoLookup.ContainsKey(cellInfo.cellData);

        if (listContains && !lookupContains)
        {
            var ex = new InconsistentDataException("cellInfo exists in _infoList but not in _infoLookup");
            Log.E(this, "Add(IScrollListCellInfo)", ex);
            throw ex;
        }
        else if (lookupContains && !listContains)
        {
            var ex = new InconsistentDataException("cellInfo exists in _infoLookup but not in _infoList");
            Log.E(this, "Add(IScrollListCellInfo)", ex);
            throw ex;
        }
    }
}
