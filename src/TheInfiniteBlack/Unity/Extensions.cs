/*
 * Lets any MonoBehaviour log at info, debug, warning or error level by forwarding itself as the
 * source to ClientLog.Instance.
 */
using UnityEngine;

namespace TheInfiniteBlack.Unity
{
  public static class Extensions
  {
    public static void LogI(this MonoBehaviour obj, string log)
    {
      ClientLog.Instance.I(obj, log);
    }

    /// <summary>
    /// Passes the format arguments through to ClientLog unchanged.
    /// </summary>
    public static void LogD(this MonoBehaviour obj, string msg, params object[] args)
    {
      ClientLog.Instance.D(obj, msg, args);
    }

    public static void LogD(this MonoBehaviour obj, string log)
    {
      ClientLog.Instance.D(obj, log);
    }

    public static void LogW(this MonoBehaviour obj, string log)
    {
      ClientLog.Instance.W(obj, log);
    }

    public static void LogE(this MonoBehaviour obj, System.Exception e)
    {
      ClientLog.Instance.E(obj, e);
    }
  }
}
