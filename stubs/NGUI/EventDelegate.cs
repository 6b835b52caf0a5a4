// Small replacement for the NGUI UI toolkit: lists of callbacks that widgets run.
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    private Callback mCallback;
    public bool oneShot;

    public EventDelegate(Callback callback) { mCallback = callback; }

    /// <summary>A callback on a destroyed engine object is no longer valid.</summary>
    public bool isValid
    {
        get { return mCallback != null && (!(mCallback.Target is UnityEngine.Object o) || o); }
    }

    /// <summary>Runs the valid callbacks in order; a one-shot callback is removed once it has run.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (var d in list.ToList())
        {
            if (d == null || !d.isValid || !list.Contains(d)) continue;
            d.mCallback();
            if (d.oneShot) list.Remove(d);
        }
    }

    public static bool IsValid(List<EventDelegate> list)
    {
        return list != null && list.Any(d => d != null && d.isValid);
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        return Add(list, callback, false);
    }

    /// <summary>The same callback is not added twice.</summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        var existing = list.FirstOrDefault(d => d.mCallback == callback);
        if (existing != null) return existing;
        var added = new EventDelegate(callback) { oneShot = oneShot };
        list.Add(added);
        return added;
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        return list != null && list.RemoveAll(d => d.mCallback == callback) > 0;
    }
}
