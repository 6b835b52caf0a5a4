using System.Collections.Generic;

/// <summary>
/// Cells in the order they were added; the untyped list reads it as IPooledScrollViewCellInfoCollection.
/// </summary>
public class PooledScrollViewCellInfoCollection<T> : PooledScrollViewCellInfoCollectionBase<T>, IPooledScrollViewCellInfoCollection
    where T : class, IScrollViewCellInfo
{
    IEnumerable<IScrollViewCellInfo> IPooledScrollViewCellInfoCollection.values { get { return values; } }

    IScrollViewCellInfo IPooledScrollViewCellInfoCollection.first { get { return first; } }

    IScrollViewCellInfo IPooledScrollViewCellInfoCollection.last { get { return last; } }

    protected override IEnumerable<T> GetValues()
    {
        return mInfoList;
    }
}
