using System.Text;

namespace TheInfiniteBlack.Library.Items
{
  /// <summary>
  /// An item as the server describes it. Description, Pros and Cons may hold the library's colour
  /// tags; Pros and Cons hold one line per point.
  /// </summary>
  public class EquipmentItem
  {
    public string Name { get; set; }
    public ItemRarity Rarity { get; set; }
    public ItemIcon Icon { get; set; }
    public string Description { get; set; }
    public string Pros { get; set; }
    public string Cons { get; set; }
    public int EPCost { get; set; }
    public int Durability { get; set; }
    public int ActualCreditValue { get; set; }
    public int StarPortSellValue { get; set; }
    public bool CanAuction { get; set; }
    public bool NoDrop { get; set; }

    public string LongName { get { return Rarity + " " + Name; } }

    public void AppendName(StringBuilder sb) { sb.Append(Name); }

    public void AppendSubTitle(StringBuilder sb) { sb.Append(Rarity).Append(' ').Append(Icon); }

    public void AppendDescription(StringBuilder sb) { sb.Append(Description); }

    public void AppendProsAndCons(StringBuilder pros, StringBuilder cons)
    {
      pros.Append(Pros);
      cons.Append(Cons);
    }

    public override string ToString() { return LongName; }
  }

  public enum ItemRarity
  {
    Common,
    Uncommon,
    Rare,
    Epic,
    Legendary
  }

  public enum ItemIcon
  {
    Weapon,
    Armor,
    Engine,
    Computer
  }

  public static class ItemRarityExtensions
  {
    private static readonly string[] Colours = { "[ffffff]", "[00ff00]", "[0080ff]", "[c040ff]", "[ffa000]" };

    /// <summary>The NGUI colour code that a text of this rarity is written in.</summary>
    public static string GetMarkup(this ItemRarity rarity) { return Colours[(int)rarity]; }
  }
}
