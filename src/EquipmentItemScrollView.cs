/// <summary>
/// The pooled list of equipment items.
/// </summary>
public class EquipmentItemScrollView : PooledScrollViewBase<EquipmentItemCellInfo>
{
    protected override void OnInit()
    {
        data = new PooledScrollViewCellInfoCollection<EquipmentItemCellInfo>();
    }
}

/// <summary>
/// The pooled list of auctions; its data is a PooledScrollViewCellInfoCollection of AuctionItemCellInfo.
/// </summary>
public class AuctionHouseScrollView : PooledScrollViewBase
{
    protected override void OnInit()
    {
        data = new PooledScrollViewCellInfoCollection<AuctionItemCellInfo>();
    }
}
