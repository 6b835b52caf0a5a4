using System.Text;

namespace TheInfiniteBlack.Library
{
  /// <summary>
  /// The library's colour tags, [g] for good and [r] for bad, as NGUI colour codes.
  /// </summary>
  public static class Markup
  {
    public const string Green = "[00ff00]";
    public const string Red = "[ff4400]";

    public static void GetNGUI(StringBuilder sb)
    {
      sb.Replace("[g]", Green).Replace("[r]", Red);
    }
  }
}
