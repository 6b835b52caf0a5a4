/*
 * Implements an on/off switch for NGUI. A click flips value, and Set moves the knob and tints the
 * background sprite through two tweens, then runs the onChange delegates. In the editor outside
 * play mode, or when the object is inactive, the end states are applied directly instead of
 * played.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class UISwitchControl_old : MonoBehaviour
{
  public bool initialState;
  public UILabel label;
  public TweenPosition knobTween;
  public TweenColor backgroundTween;
  
  [HideInInspector]
  public List<EventDelegate> onChange = new List<EventDelegate>();

  private bool _value;

  public bool value { get { return _value; } set { Set(value); } }

  protected void Start()
  {
  }

  protected void Update()
  {
  }
  
  protected virtual void Set(bool state)
  {
    // Setting the current value returns early, so onChange fires only on a real change.
    if(state == _value) { return; }
    _value = state;
    // Outside play mode in the editor the end states are applied and the method returns, so
    // onChange is not run.
    if (Application.isEditor && !Application.isPlaying)
    {
      knobTween.transform.localPosition = state ? knobTween.to : knobTween.from;
      var sprite = backgroundTween.GetComponent<UISprite>();
      sprite.color = state ? backgroundTween.to : backgroundTween.from;
      return;
    }
    // An inactive object cannot play its tweens, so the end states are applied directly, but
    // listeners are still notified.
    if (!gameObject.activeInHierarchy)
    {
      knobTween.transform.localPosition = state ? knobTween.to : knobTween.from;
      var sprite = backgroundTween.GetComponent<UISprite>();
      sprite.color = state ? backgroundTween.to : backgroundTween.from;
    }
    else
    {
      knobTween.Play(state);
      backgroundTween.Play(state);
    }
    if (EventDelegate.IsValid(onChange))
    {
      EventDelegate.Execute(onChange);
    }
  }

  protected void OnClick()
  {
    Set(!_value);
  }
}
