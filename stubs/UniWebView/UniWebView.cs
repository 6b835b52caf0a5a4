// Plain stand-in for the UniWebView native web view: no page is fetched or shown. Loads and the
// back/forward history raise OnLoadBegin; what it is asked to show is kept for the host to read.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum UniWebViewTransitionEdge
{
    None
}

public class UniWebViewEdgeInsets
{
    public int top, left, bottom, right;

    public UniWebViewEdgeInsets(int top, int left, int bottom, int right)
    {
        this.top = top;
        this.left = left;
        this.bottom = bottom;
        this.right = right;
    }
}

public class UniWebView : MonoBehaviour
{
    public delegate void LoadBeginDelegate(UniWebView webView, string loadingUrl);

    public event LoadBeginDelegate OnLoadBegin;

    public bool loadOnStart;
    public bool autoShowWhenLoadComplete;
    public bool toolBarShow;
    private readonly List<string> _history = new List<string>();
    private int _current = -1;

    public string url { get; set; }
    public UniWebViewEdgeInsets insets { get; set; }
    public bool isShowing { get; private set; }

    public void Load()
    {
        _history.RemoveRange(_current + 1, _history.Count - _current - 1);
        _history.Add(url);
        _current++;
        Begin();
    }

    public void Show(bool fade, UniWebViewTransitionEdge direction, float duration, Action finishAction)
    {
        isShowing = true;
        if (finishAction != null) finishAction();
    }

    public void Stop() { }

    public void GoBack()
    {
        if (_current <= 0) return;
        _current--;
        Begin();
    }

    public void GoForward()
    {
        if (_current >= _history.Count - 1) return;
        _current++;
        Begin();
    }

    private void Begin()
    {
        url = _history[_current];
        if (OnLoadBegin != null) OnLoadBegin(this, url);
    }
}
