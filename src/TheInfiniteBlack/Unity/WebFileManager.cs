/*
 * Keeps a registry of web file loads keyed by alias. Awake starts a load for every definition.
 * LoadFile returns the pending operation, a completed one that is still fresh, or resets a stale
 * completed one and queues it again. Update advances each pending operation once per frame and
 * moves finished ones to the completed table, so an alias sits in at most one of the two
 * dictionaries.
 */
using System.Collections.Generic;
using System.IO;
using JetBrains.Annotations;
using TheInfiniteBlack.Unity.UI;
using AdvancedInspector;
using System.Linq;
using UnityEngine;

namespace TheInfiniteBlack.Unity
{
  [AdvancedInspector]
  public class WebFileManager : PreInstantiatedSingleton<WebFileManager>
  {
    [Inspect(1), UsedImplicitly] public List<WebFileDefinition> fileDefinitions;
    [Inspect(2), UsedImplicitly] public UriLocationDictionary definedUriLocations;

    private readonly Dictionary<string, WebFileLoadOperation> _pendingOperations = new Dictionary<string, WebFileLoadOperation>();
    private readonly Dictionary<string, WebFileLoadOperation> _completedOperations = new Dictionary<string, WebFileLoadOperation>();

    public IWebFileLoadOperation LoadFile(string fileAlias)
    {
      // Aliases are matched with exact, case-sensitive equality; an unknown alias is logged and
      // thrown as KeyNotFoundException.
      var fileDef = fileDefinitions.FirstOrDefault(d => d.fileAlias.Equals(fileAlias));
      if (fileDef == null)
      {
        var e = new KeyNotFoundException("File ailas " + fileAlias + " not found in file definitions");
        this.LogE(e);
        throw e;
      }

      if (_pendingOperations.ContainsKey(fileAlias)) { return _pendingOperations[fileAlias]; }
      if (_completedOperations.ContainsKey(fileAlias))
      {
        var op = _completedOperations[fileAlias];
        // Files without isCached are reloaded on every call after completion. With refreshInterval
        // 300 and completion at unscaledTime 50, the same finished operation is returned until
        // 350.
        if (fileDef.isCached && Time.unscaledTime < op.nextRefreshTime)
        {
          return op;
        }

        this.LogI("Refreshing file: " + fileAlias);
        _completedOperations.Remove(fileDef.fileAlias);
        // The same object is reset and reused, so callers still holding it see it report not done
        // again until the reload finishes.
        op.Reset();
        _pendingOperations.Add(fileAlias, op);
        return op;
      }

      var loadOp = new WebFileLoadOperation(fileDef);
      _pendingOperations.Add(loadOp.fileAlias, loadOp);
      return loadOp;
    }

    private void Update()
    {
      // Keys are copied to a list first because finished entries are removed from the dictionary
      // inside the loop.
      foreach (var pendingKey in _pendingOperations.Keys.ToList())
      {
        if (!_pendingOperations[pendingKey].Update())
        {
          _completedOperations.Add(pendingKey, _pendingOperations[pendingKey]);
          _pendingOperations.Remove(pendingKey);
        }
      }
    }

    protected override void Awake()
    {
      base.Awake();
      // A duplicated alias is harmless here: the second LoadFile finds the first one's pending
      // operation and returns it.
      for (var i = 0; i < fileDefinitions.Count; i++)
      {
        LoadFile(fileDefinitions[i].fileAlias);
      }
    }
  }
}
