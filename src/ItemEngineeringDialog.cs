using TheInfiniteBlack.Library.Items;
using UnityEngine;

public class ItemDetailsContext
{
    public EquipmentItem engineeredItem;
    public int lastUpdateFrame;
}

/// <summary>
/// Shown with an item, it hands the item to its details card, which draws it at its next Update.
/// </summary>
public class ItemEngineeringDialog : DialogBase
{
    public ItemDetailsCard detailsCard;

    protected override void OnShow()
    {
        base.OnShow();
        detailsCard.dialogContext = new ItemDetailsContext { engineeredItem = (EquipmentItem)args[0], lastUpdateFrame = Time.frameCount };
    }
}
