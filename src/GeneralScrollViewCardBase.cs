/*
 * Names the places an item list can be shown, and the base cards. Refresh redraws a card through
 * UpdateVisuals, which subclasses override, and OnDespawned is a hook for the pool. Equipment
 * cards hold their item, view context and toggle, leave every item action to subclasses, and cache
 * their widget at Awake.
 */
using TheInfiniteBlack.Library.Items;
using UnityEngine;

public enum ItemViewContext
{
    InventorySelf,
    InventoryOther,
    Bank,
    Starport
}

/// <summary>
/// A card in a GeneralScrollViewBase list; the pool sends it OnDespawned.
/// </summary>
public abstract class GeneralScrollViewCardBase : MonoBehaviour
{
    public void Refresh()
    {
        UpdateVisuals();
    }

    protected virtual void UpdateVisuals()
    {
    }

    protected virtual void OnDespawned()
    {
    }
}

public abstract class EquipmentItemCardBase : GeneralScrollViewCardBase
{
    public EquipmentItem item;

    public ItemViewContext viewContext;

    public UIToggle toggle;

    protected UIWidget mWidget;

    protected bool mIsEquipped;

    public abstract bool isEquipped { get; set; }

    /// <summary>
    /// The context is stored before the one-argument overload runs, so an override of that overload
    /// can already read viewContext.
    /// </summary>
    public void InitializeCard(EquipmentItem itm, ItemViewContext context)
    {
        viewContext = context;
        InitializeCard(itm);
    }

    public virtual void InitializeCard(EquipmentItem itm)
    {
        item = itm;
    }

    public abstract void EquipItem();

    public abstract void UnEquipItem();

    public abstract void ItemToBank();

    public abstract void ItemToInventory();

    public abstract void JettisonItem();

    public abstract void UpgradeItem();

    public abstract void BuyItem();

    public abstract void SellItem();

    /// <summary>
    /// A subclass that overrides Awake must call this base method, or mWidget stays null.
    /// </summary>
    protected virtual void Awake()
    {
        mWidget = GetComponent<UIWidget>();
    }
}
