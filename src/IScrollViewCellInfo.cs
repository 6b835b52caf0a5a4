using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One cell of a pooled list: its data, its place and half size in the list, and the row spawned for
/// it while it is in view.
/// </summary>
public interface IScrollViewCellInfo
{
    object cellData { get; }

    Vector3 localPosition { get; set; }

    Vector3 extents { get; }

    bool isBound { get; }

    Transform cellTransform { get; }

    Transform cellPrefab { get; }

    bool IsContainedIn(Bounds bounds);

    void BindCell(Transform cell);

    void Unbind();
}

public interface IPooledScrollViewCellInfoCollection
{
    IEnumerable<IScrollViewCellInfo> values { get; }

    int Count { get; }

    IScrollViewCellInfo first { get; }

    IScrollViewCellInfo last { get; }

    bool dataWasReset { get; }

    bool dataWasModified { get; }
}

public interface IPooledScrollViewCellInfoCollection<T> where T : class, IScrollViewCellInfo
{
    IEnumerable<T> values { get; }

    int Count { get; }

    T first { get; }

    T last { get; }

    bool dataWasReset { get; }

    bool dataWasModified { get; }

    void Add(T cellInfo);
}
