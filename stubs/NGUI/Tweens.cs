// Small replacement for the NGUI UI toolkit: tweens driven by the frame loop, and the spring that
// moves an object toward a target.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AnimationOrTween
{
    public enum Direction
    {
        Reverse = -1,
        Forward = 1
    }
}

/// <summary>Runs from 0 to 1 (or back) over duration while enabled, then runs onFinished.</summary>
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    private float mFactor;
    private float mDirection = 1f;

    public AnimationOrTween.Direction direction
    {
        get { return mDirection < 0f ? AnimationOrTween.Direction.Reverse : AnimationOrTween.Direction.Forward; }
    }

    public void Play(bool forward)
    {
        mDirection = forward ? 1f : -1f;
        enabled = true;
    }

    public void PlayForward() { Play(true); }
    public void PlayReverse() { Play(false); }

    public void ResetToBeginning()
    {
        mFactor = mDirection < 0f ? 1f : 0f;
        OnUpdate(mFactor);
    }

    protected abstract void OnUpdate(float factor);

    private void Update()
    {
        // The factor moves linearly, by deltaTime over duration, and is used as it is. NGUI's
        // tweener also applies a start delay and shapes the factor through its animationCurve
        // before sampling.
        mFactor = Math.Min(1f, Math.Max(0f, mFactor + (duration > 0f ? RealTime.deltaTime / duration : 1f) * mDirection));
        OnUpdate(mFactor);
        if (mDirection > 0f ? mFactor < 1f : mFactor > 0f) return;
        enabled = false;
        EventDelegate.Execute(onFinished);
    }

    /// <summary>Adds or reuses the tween on go and plays it forward from its start.</summary>
    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        var tween = go.GetComponent<T>() ?? go.AddComponent<T>();
        tween.duration = duration;
        tween.mFactor = 0f;
        tween.mDirection = 1f;
        tween.enabled = true;
        return tween;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate(float factor) { GetComponent<UIRect>().alpha = NGUIMath.Lerp(from, to, factor); }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        var tween = Begin<TweenAlpha>(go, duration);
        tween.from = go.GetComponent<UIRect>().alpha;
        tween.to = alpha;
        return tween;
    }
}

public class TweenColor : UITweener
{
    public Color from = new Color(1f, 1f, 1f, 1f);
    public Color to = new Color(1f, 1f, 1f, 1f);

    protected override void OnUpdate(float factor)
    {
        GetComponent<UIWidget>().color = new Color(NGUIMath.Lerp(from.r, to.r, factor), NGUIMath.Lerp(from.g, to.g, factor),
            NGUIMath.Lerp(from.b, to.b, factor), NGUIMath.Lerp(from.a, to.a, factor));
    }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        var tween = Begin<TweenColor>(go, duration);
        tween.from = go.GetComponent<UIWidget>().color;
        tween.to = color;
        return tween;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor) { transform.localPosition = from + (to - from) * factor; }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        var tween = Begin<TweenPosition>(go, duration);
        tween.from = go.transform.localPosition;
        tween.to = pos;
        return tween;
    }
}

public class TweenHeight : UITweener
{
    public int from;
    public int to;

    protected override void OnUpdate(float factor) { GetComponent<UIWidget>().height = Mathf.RoundToInt(NGUIMath.Lerp(from, to, factor)); }
}

/// <summary>Moves its object's local position toward target each frame until it is there.</summary>
public class SpringPosition : MonoBehaviour
{
    public Vector3 target;
    public float strength;

    private void Update()
    {
        var d = target - transform.localPosition;
        // On arrival this stub only disables the component, while NGUI's SpringPosition also runs
        // its onFinished callback.
        if (d.sqrMagnitude < 0.0001f)
        {
            transform.localPosition = target;
            enabled = false;
            return;
        }
        transform.localPosition += d * (1f - (float)Math.Exp(-strength * RealTime.deltaTime));
    }

    public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
    {
        var spring = go.GetComponent<SpringPosition>() ?? go.AddComponent<SpringPosition>();
        spring.target = pos;
        spring.strength = strength;
        spring.enabled = true;
        return spring;
    }
}
