using UnityEngine;

/// <summary>
/// The row of a pooled item list: its labels, its widget's width and the least height it takes.
/// </summary>
[RequireComponent(typeof(UIWidget))]
public class GeneralEquipmentItemCell : MonoBehaviour
{
    public UILabel title;

    public UILabel subTitle;

    public UILabel description;

    public UILabel itemPros;

    public UILabel itemCons;

    public int minHeight;

    public int width
    {
        get { return GetComponent<UIWidget>().width; }
    }
}

public class AuctionHouseItemCell : GeneralEquipmentItemCell
{
    public UILabel auctionDetails;
}
