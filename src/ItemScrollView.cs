using System.Collections.Generic;
using TheInfiniteBlack.Library.Items;

public interface IGeneralScrollViewContext<T>
{
    IEnumerable<T> items { get; }

    bool hasChanged { get; }
}

public interface IItemScrollViewContext : IGeneralScrollViewContext<EquipmentItem>
{
    ItemViewContext viewContext { get; }
}

/// <summary>
/// The items a list shows and where they are seen; hasChanged is true once after items are set.
/// </summary>
public class ItemScrollViewContext : IItemScrollViewContext
{
    private IEnumerable<EquipmentItem> _items = new EquipmentItem[0];
    private bool _hasChanged;

    public ItemViewContext viewContext { get; set; }

    public IEnumerable<EquipmentItem> items
    {
        get { return _items; }
        set
        {
            _items = value;
            _hasChanged = true;
        }
    }

    public bool hasChanged
    {
        get
        {
            var changed = _hasChanged;
            _hasChanged = false;
            return changed;
        }
    }
}

public class ItemScrollView : GeneralItemScrollViewBase<ItemScrollViewContext>
{
}
