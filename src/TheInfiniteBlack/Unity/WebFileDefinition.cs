/*
 * Describes one remote file, editable in the inspector: the alias used to look it up, its URL,
 * whether downloads are saved to disk, and how long a completed load stays fresh. WebFileManager
 * and WebFileLoadOperation consume it.
 */
using System;
using System.IO;
using AdvancedInspector;
using JetBrains.Annotations;

namespace TheInfiniteBlack.Unity
{
  [Serializable]
  [AdvancedInspector]
  public class WebFileDefinition
  {
    [Inspect(0), UsedImplicitly] public string fileAlias;
    [Inspect(1), UsedImplicitly] public string fileUrl;
    [Inspect(2), UsedImplicitly] public bool isCached;
    /// <summary>
    /// Seconds a completed load is reused before WebFileManager reloads it; it applies only when
    /// isCached is set.
    /// </summary>
    [Inspect(3, MethodName = "IsCached"), UsedImplicitly] public float refreshInterval;

    [Inspect(4), UsedImplicitly, ReadOnly]
    public string fileName
    {
      // The last path segment of the URL, so a URL ending in /data/list.txt gives list.txt; an
      // empty URL gives an empty name.
      get { return string.IsNullOrEmpty(fileUrl) ? string.Empty : Path.GetFileName(fileUrl); }
    }

    public override string ToString()
    {
      return string.IsNullOrEmpty(fileAlias) ? "[No Alias Defined]" : fileAlias;
    }

    [UsedImplicitly]
    private bool IsCached()
    {
      return isCached;
    }
  }
}
