/*
 * Sends the library's log calls to Unity's console. Every overload builds a message and hands it
 * to Write with a one-letter level, and Write adds that level and a sender label. Instance creates
 * the single logger the first time it is read.
 */
using System;
using UnityEngine;

namespace TheInfiniteBlack.Unity
{
  /// <summary>
  /// The client's log: one line per call through Debug.Log, naming the level and the sender. TibProxy
  /// sets it as the library's logger.
  /// </summary>
  public class ClientLog : Library.ILogger
  {
    private static ClientLog _instance;

    public static ClientLog Instance
    {
      get
      {
        // Creates the logger only while none is stored, and returns the stored one after that.
        return _instance ?? (_instance = new ClientLog());
      }
    }

    public void I(object sender, string message) { Write("I", sender, message); }

    /// <summary>
    /// string.Format throws FormatException if format refers to an argument index past the end of
    /// args.
    /// </summary>
    public void D(object sender, string format, params object[] args) { Write("D", sender, string.Format(format, args)); }

    public void D(object sender, string message) { Write("D", sender, message); }

    /// <summary>
    /// This is an explicit implementation, so only callers holding a Library.ILogger reach it. On a
    /// ClientLog-typed reference, D(sender, a, b) with two strings binds to the format overload
    /// instead.
    /// </summary>
    void Library.ILogger.D(object sender, string method, string message) { Write("D", sender, method + ": " + message); }

    public void W(object sender, string message) { Write("W", sender, message); }

    public void E(object sender, Exception e) { Write("E", sender, e.ToString()); }

    public void E(object sender, string method, Exception e) { Write("E", sender, method + ": " + e); }

    private static void Write(string level, object sender, string message)
    {
      // An engine object shows its object name and its type, as in "Ship (MapSection)". Any other
      // sender shows only its type name, and a null sender shows "-".
      var name = sender == null ? "-" : sender is UnityEngine.Object ? ((UnityEngine.Object)sender).name + " (" + sender.GetType().Name + ")" : sender.GetType().Name;
      // Produces lines such as "[W] TibProxy: text".
      Debug.Log(string.Format("[{0}] {1}: {2}", level, name, message));
    }
  }
}
