/*
 * Tracks one download of a WebFileDefinition's URL, advanced by WebFileManager calling Update each
 * frame. The first call starts the WWW request, and later calls return true until it finishes. The
 * final call stores the trimmed text and saves it for cached files; on error it loads the saved
 * copy instead, then sets nextRefreshTime. The class also implements IEnumerator, so a coroutine
 * can yield it until done; Current is always null. Reset clears progress so WebFileManager can
 * rerun the same object.
 */
using System.Collections;
using System.IO;
using UnityEngine;

namespace TheInfiniteBlack.Unity
{
  public class WebFileLoadOperation : IEnumerator, IWebFileLoadOperation
  {
    private readonly WebFileDefinition _fileDef;

    private WWW _www;
    private bool _isDone;

    public WebFileLoadOperation(WebFileDefinition fileDef)
    {
      _fileDef = fileDef;
      fileName = _fileDef.fileName;
      // The saved copy lives in persistentDataPath under the URL's file name, so two definitions
      // whose URLs end in the same name share one local file.
      localPath = Path.Combine(Application.persistentDataPath, fileName);
    }

    public string fileAlias { get { return _fileDef.fileAlias; } }
    public string fileText { get; private set; }
    public string fileName { get; private set; }
    public string localPath { get; private set; }
    public string url { get { return _fileDef.fileUrl; } }
    public bool wwwLoadSuccess { get; private set; }
    public string wwwError { get; private set; }
    public float nextRefreshTime { get; private set; }

    /// <summary>
    /// MoveNext does not advance the download; only Update does, so a coroutine yielding this
    /// object waits on WebFileManager's per-frame calls.
    /// </summary>
    public bool MoveNext() { return !IsDone(); }

    /// <summary>
    /// fileText and nextRefreshTime are not cleared, so the previous text stays readable while the
    /// operation reruns.
    /// </summary>
    public void Reset()
    {
      _www = null;
      _isDone = false;
      wwwError = string.Empty;
      wwwLoadSuccess = false;
    }
    
    public object Current { get { return null; } }

    /// <summary>
    /// Returns true while the request is being created or is in flight, and false on the call that
    /// finishes it and on every call after.
    /// </summary>
    public bool Update()
    {
      if (_isDone) { return false; }

      if (_www == null)
      {
        _www = new WWW(url);
        return true;
      }

      if (!_www.isDone) { return true; }

      // successful load
      if (string.IsNullOrEmpty(_www.error))
      {
        // The saved copy is the trimmed text, while the local fallback reads the file back without
        // trimming.
        fileText = _www.text.Trim();
        wwwLoadSuccess = true;
        if (_fileDef.isCached)
        {
          TrySaveLocal();
        }
      }

      if (!string.IsNullOrEmpty(_www.error))
      {
        wwwLoadSuccess = false;
        wwwError = _www.error;
        // On failure fileText comes from the saved copy when one exists; otherwise it keeps
        // whatever it held before, which is null on a first run.
        TryLoadLocal();
      }

      _isDone = true;
      // The refresh time is set on failure as well, so a cached file is not requested again until
      // its interval passes.
      nextRefreshTime = Time.unscaledTime + _fileDef.refreshInterval;
      _www.Dispose();
      _www = null;

      return false;
    }

    public bool IsDone()
    {
      return _isDone;
    }

    private bool TryLoadLocal()
    {
      try
      {
        ((Library.ILogger)ClientLog.Instance).D(this, "TryLoadLocal", "Attempting to load local file: " + localPath);
        // With no saved copy the player sees a popup about the network connection, and the method
        // reports failure.
        if (!File.Exists(localPath))
        {
          var popupArgs = new Library.Client.Events.PopupWindowEventArgs(null, "Unable to load server IP file or find cached IP address.  check your network connection", true);
          TibProxy.Instance.Show(popupArgs);
          return false;
        }

        fileText = File.ReadAllText(localPath);
        ((Library.ILogger)ClientLog.Instance).D(this, "TryLoadLocal", "Successfully loaded local file: " + localPath);
        return true;
      }
      catch(System.Exception e)
      {
        ClientLog.Instance.E(this, "TryLoadLocal", e);
        return false;
      }
    }

    private bool TrySaveLocal()
    {
      try
      {
        ((Library.ILogger)ClientLog.Instance).D(this, "TrySaveLocal", "Attempting to save local file: " + localPath);
        // FileMode.Create truncates any earlier copy before the new text is written.
        using(var fStream = new FileStream(localPath, FileMode.Create))
        {
          using (var sw = new StreamWriter(fStream))
          {
            sw.Write(fileText);
          }
        }
        ((Library.ILogger)ClientLog.Instance).D(this, "TrySaveLocal", "Successfully saved local file: " + localPath);
        return true;
      }
      catch(System.Exception e)
      {
        ClientLog.Instance.E(this, "TrySaveLocal", e);
        return false;
      }
    }
  }
}
