using System.Text;
using TheInfiniteBlack.Library.Client;
using TheInfiniteBlack.Library.Items;
using UnityEngine;

/// <summary>
/// A cell showing an item in a row made from cellPrefab. Its extents and texts are worked out on the
/// prefab's labels when it is made; a bound row is placed at localPosition and given those texts.
/// </summary>
public abstract class ItemCellInfoBase : IScrollViewCellInfo
{
    protected StringBuilder mTitle, mSubTitle, mDescription, mPros, mCons;
    private Vector3 _localPosition;

    protected ItemCellInfoBase(Transform cellPrefab)
    {
        this.cellPrefab = cellPrefab;
    }

    public abstract object cellData { get; }

    /// <summary>
    /// A bound row moves with its cell.
    /// </summary>
    public Vector3 localPosition
    {
        get { return _localPosition; }
        set
        {
            _localPosition = value;
            if (isBound) cellTransform.localPosition = value;
        }
    }

    public Vector3 extents { get; protected set; }

    public bool isBound { get { return cellTransform != null; } }

    public Transform cellTransform { get; private set; }

    public Transform cellPrefab { get; private set; }

    /// <summary>
    /// True while any part of the cell's box lies inside bounds.
    /// </summary>
    public bool IsContainedIn(Bounds bounds)
    {
        var min = localPosition - extents;
        var max = localPosition + extents;
        return min.x < bounds.max.x && max.x > bounds.min.x && min.y < bounds.max.y && max.y > bounds.min.y;
    }

    public virtual void BindCell(Transform cell)
    {
        cellTransform = cell;
        cell.localPosition = localPosition;
        var row = cell.GetComponent<GeneralEquipmentItemCell>();
        row.title.text = mTitle.ToString();
        row.subTitle.text = mSubTitle.ToString();
        row.description.text = mDescription.ToString();
        row.itemPros.text = mPros.ToString();
        row.itemCons.text = mCons.ToString();
    }

    public void Unbind()
    {
        cellTransform = null;
    }
}

public class EquipmentItemCellInfo : ItemCellInfoBase
{
    private readonly EquipmentItem _item;

    public EquipmentItemCellInfo(EquipmentItem item, Transform cellPrefab) : base(cellPrefab)
    {
        _item = item;
        extents = cellPrefab.GetComponent<GeneralEquipmentItemCell>().CalculateExtents(item, out mTitle, out mSubTitle, out mDescription, out mPros, out mCons);
    }

    public override object cellData { get { return _item; } }
}

public class AuctionItemCellInfo : ItemCellInfoBase
{
    private readonly ClientAuction _auction;
    private readonly string _details;

    public AuctionItemCellInfo(ClientAuction auction, string details, Transform cellPrefab) : base(cellPrefab)
    {
        _auction = auction;
        _details = details;
        extents = cellPrefab.GetComponent<AuctionHouseItemCell>().CalculateExtents(auction, out mTitle, out mSubTitle, out mDescription, out mPros, out mCons, details);
    }

    public override object cellData { get { return _auction; } }

    public override void BindCell(Transform cell)
    {
        base.BindCell(cell);
        cell.GetComponent<AuctionHouseItemCell>().auctionDetails.text = _details;
    }
}
