using System;

namespace TheInfiniteBlack.Library
{
  public interface ILogger
  {
    void D(object sender, string method, string message);
    void E(object sender, string method, Exception e);
  }

  /// <summary>
  /// The library's log: it forwards to the logger the client sets, and drops lines while none is set.
  /// </summary>
  public static class Log
  {
    public static ILogger Logger { get; set; }

    public static void E(object sender, string method, Exception e)
    {
      if (Logger != null) { Logger.E(sender, method, e); }
    }
  }
}
