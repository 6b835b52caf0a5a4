/*
 * Turns hover, press and enable changes on this object into colour fades of one sprite group. It
 * does this by calling SetColor on a UISpriteColorGroupController on the same object, and disables
 * itself on enable if there is none. SetPressed with holdPressState true locks the colour: later
 * hover, press and disable events leave it alone until SetPressed is called again with false.
 */
using UnityEngine;

namespace TheInfiniteBlack.Unity.UI
{
	public class UISpriteColorGroupControllerEventListener : MonoBehaviour
	{
		protected UISpriteColorGroupController target;

		public int groupId;
		public Color normal = new Color(1f, 1f, 1f, 1f);
		public Color hover = new Color(1f, 1f, 1f, 1f);
		public Color pressed = new Color(1f, 1f, 1f, 1f);
		public Color selected = new Color(1f, 1f, 1f, 1f);
		public Color disabled = new Color(0f, 0f, 0f, 0f);
		public float duration = 0.2f;
		public bool stickySelect;

		protected bool _cancelHover;
		protected bool _stickPress;
		protected bool _isEnabled;

		public void SetPressed(bool isPressed, bool holdPressState)
		{
			if (target != null)
			{
				_stickPress = holdPressState;
				if (isPressed)
				{
					target.SetColor(groupId, duration, pressed);
				}
				else
				{
					target.SetColor(groupId, duration, normal);
				}
			}
		}

		public bool isEnabled
		{
			get
			{
				// Counts as enabled only when this behaviour is enabled and a Collider exists and
				// is enabled.
				if (!enabled)
				{
					return false;
				}
				Collider collider = GetComponent<Collider>();
				return collider && collider.enabled;
			}
			set
			{
				// Tweens to the normal colour when enabled, the disabled one when not; without a
				// collider nothing happens.
				Collider collider = GetComponent<Collider>();
				if (collider != null)
				{
					collider.enabled = value;
					if (target != null)
					{
						target.SetColor(groupId, duration, value ? normal : disabled);
					}
				}
			}
		}

		protected void OnPress(bool isPressed)
		{
			// Press colours apply only while a UICamera touch is current and the controller is
			// enabled.
			if (target != null && target.enabled && UICamera.currentTouch != null && !_stickPress)
			{
				if (isPressed)
				{
					target.SetColor(groupId, duration, pressed);
				}
				else
				{
					target.SetColor(groupId, duration, normal);
				}
			}
		}

		protected void OnHover(bool isOver)
		{
			if (target != null && target.enabled && !_stickPress)
			{
				target.SetColor(groupId, duration, isOver ? hover : normal);
			}
		}

		protected virtual void OnEnable()
		{
			if (!target)
			{
				target = GetComponent<UISpriteColorGroupController>();
			}
			if (!target)
			{
				enabled = false;
			}
		}

		protected virtual void OnDisable()
		{
			// Uses the overload without a duration, so the reset to normal is instant rather than
			// faded.
			if (target != null && !_stickPress)
			{
				target.SetColor(groupId, normal);
			}
		}
	}
}
