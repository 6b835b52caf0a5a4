/*
 * Tells a short press from a long one. A release before longPressDelay seconds fires onClick.
 * Holding past the delay fires onLongPress at once, without waiting for release. OnPress records
 * the start, and Update measures elapsed RealTime and ends the press itself once the delay is
 * exceeded.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TheInfiniteBlack.Unity.UI
{
	public class UILongPressEventTrigger : MonoBehaviour
	{
		public float longPressDelay = 1f;
		[HideInInspector]
		public List<EventDelegate> onLongPress = new List<EventDelegate>();
		[HideInInspector]
		public List<EventDelegate> onClick = new List<EventDelegate>();

		public static UILongPressEventTrigger current;

		protected float _pressStart;

		protected bool _isPressed;

		protected float _pressDelta;

		protected void OnPress(bool isDown)
		{
			if (isDown)
			{
				current = this;
				_isPressed = true;
				_pressStart = RealTime.time;
				_pressDelta = 0f;
			}
			else if (_isPressed)
			{
				if (_pressDelta < longPressDelay)
				{
					Debug.Log("UILongPressEventTrigger.OnPress() - click");
					EventDelegate.Execute(onClick);
				}
				else
				{
					Debug.Log("UILongPressEventTrigger.OnPress() - longPress");
					EventDelegate.Execute(onLongPress);
				}
				_isPressed = false;
				_pressStart = 0f;
			}
		}

		protected virtual void Update()
		{
			if (!_isPressed)
			{
				return;
			}
			// With a delay of 1, a hold reaching 1.02 s ends here through OnPress(false). That
			// clears _isPressed, so the real release later does nothing.
			_pressDelta = RealTime.time - _pressStart;
			if (_pressDelta <= longPressDelay)
			{
				return;
			}
			OnPress(false);
		}
	}
}
