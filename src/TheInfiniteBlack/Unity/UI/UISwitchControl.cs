/*
 * An on/off switch built from a knob sprite, a background sprite and on and off labels. Set, SetOn
 * and SetOff snap the visuals to the new value without firing onChange. They also copy the value
 * into initialState, which Awake reads back as the starting value. Click, Toggle and Transition
 * animate instead and fire onChange. UpdateSize derives the knob size and both end positions from
 * the widget height and padding.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TheInfiniteBlack.Unity.UI
{
	[RequireComponent(typeof(UIWidget))]
	[RequireComponent(typeof(BoxCollider))]
	public class UISwitchControl : MonoBehaviour
	{
		[HideInInspector]
		public UISprite switchBackgroundTarget;
		[HideInInspector]
		public UISprite switchTarget;
		[HideInInspector]
		public UILabel onLabel;
		[HideInInspector]
		public UILabel offLabel;
		[HideInInspector]
		public UILabel controlLabel;
		[HideInInspector]
		public int controlLabelPadding;
		[HideInInspector]
		public bool initialState;
		[HideInInspector]
		public float transitionTime = 1f;
		[HideInInspector]
		public int switchPadding;
		[HideInInspector]
		public string switchSprite;
		[HideInInspector]
		public string onBackgroundSprite;
		[HideInInspector]
		public string offBackgroundSprite;
		[HideInInspector]
		public List<EventDelegate> onChange;
		public Vector3 switchPosOn;
		public Vector3 switchPosOff;
		private UIWidget _widget;
		private BoxCollider _boxCollider;
		public bool isEnabled { get; private set; }
		public bool _value;

		public bool value
		{
			get
			{
				return _value;
			}
			set
			{
				Set(value);
			}
		}

		public void Enable()
		{
			// _boxCollider is cached in Awake, so Enable and Disable need Awake to have run. They
			// only gate clicks and leave the value unchanged.
			_boxCollider.enabled = true;
			isEnabled = true;
		}

		public void Disable()
		{
			_boxCollider.enabled = false;
			isEnabled = false;
		}

		public void Set(bool state)
		{
			if (state)
			{
				SetOn();
			}
			else
			{
				SetOff();
			}
		}

		public void SetOff()
		{
			_value = false;
			initialState = _value;
			UpdateState();
		}

		public void SetOn()
		{
			_value = true;
			initialState = _value;
			UpdateState();
		}

		public void SetDirty()
		{
			if (!_widget)
			{
				_widget = GetComponent<UIWidget>();
			}
			UpdateSize();
			UpdateState();
		}

		protected void Awake()
		{
			_widget = GetComponent<UIWidget>();
			_boxCollider = GetComponent<BoxCollider>();
			_value = initialState;
		}

		protected void OnEnable()
		{
			UpdateSize();
			UpdateState();
		}

		private void UpdateState()
		{
			if (!switchTarget || !switchBackgroundTarget || !onLabel || !offLabel)
			{
				return;
			}
			switchTarget.transform.localPosition = _value ? switchPosOn : switchPosOff;
			switchBackgroundTarget.spriteName = _value ? onBackgroundSprite : offBackgroundSprite;
			onLabel.alpha = _value ? 1f : 0f;
			onLabel.enabled = _value;
			offLabel.alpha = _value ? 0f : 1f;
			offLabel.enabled = !_value;
		}

		private void UpdateSize()
		{
			if (!switchTarget || !switchBackgroundTarget)
			{
				return;
			}
			// The knob is square and as tall as the widget minus padding on both sides. Height 40
			// and padding 4 give a knob of 32 and a centre of 4 + 16 = 20. The on position is then
			// x 20, and off is localCorners[3].x − 20, e.g. 80 for a corner at 100. Both positions
			// are written back into the public fields.
			int knobSize = _widget.height - switchPadding * 2;
			switchTarget.height = knobSize;
			switchTarget.width = knobSize;
			float knobCentre = switchPadding + knobSize * 0.5f;
			switchPosOn.x = knobCentre;
			switchPosOn.y = 0f;
			switchPosOff.x = switchBackgroundTarget.localCorners[3].x - knobCentre;
			switchPosOff.y = 0f;
			if (controlLabel != null)
			{
				controlLabel.leftAnchor.absolute = controlLabelPadding;
				controlLabel.rightAnchor.absolute = -controlLabelPadding;
			}
		}

		public void Toggle()
		{
			OnClick();
		}

		public virtual void Transition(bool toState)
		{
			if (toState == _value)
			{
				return;
			}
			_value = toState;
			UILabel fromLabel = toState ? offLabel : onLabel;
			UILabel toLabel = toState ? onLabel : offLabel;
			string toBackground = toState ? onBackgroundSprite : offBackgroundSprite;
			// The incoming label starts invisible but enabled so it can fade in after the outgoing
			// one fades out.
			toLabel.alpha = 0f;
			toLabel.enabled = true;
			TweenAlpha tweenAlpha = TweenAlpha.Begin(fromLabel.gameObject, transitionTime / 2f, 0f);
			// One-shot handler: after the first half, it hides the old label, swaps the
			// background, then fades the new label in over the second half.
			EventDelegate.Add(tweenAlpha.onFinished, delegate
			{
				fromLabel.enabled = false;
				switchBackgroundTarget.spriteName = toBackground;
				TweenAlpha.Begin(toLabel.gameObject, transitionTime / 2f, 1f);
			}, true);
			TweenPosition.Begin(switchTarget.gameObject, transitionTime, _value ? switchPosOn : switchPosOff);
			// onChange fires straight away, before any tween finishes, so listeners see the new
			// value while the switch is still animating.
			if (EventDelegate.IsValid(onChange))
			{
				EventDelegate.Execute(onChange);
			}
		}

		protected void OnClick()
		{
			Transition(!_value);
		}
	}
}
