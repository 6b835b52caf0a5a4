/*
 * Drives a button's sprite and label colour through five states and tracks selection apart from
 * what is shown. The state setter ignores repeated values and calls UpdateState(true), which swaps
 * sprite and colour and fires onSelected or onDeSelected. SetState applies a state without
 * callbacks, even when it is unchanged. With a UIToggle, Select and DeSelect go through the
 * toggle, whose onChange calls OnToggleChanged to set the state. Hover, press, drag and click
 * events feed the same setter. target and buttonLabel must be assigned before any state change.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TheInfiniteBlack.Unity.UI
{
	[RequireComponent(typeof(UIWidget))]
	public class UISelectableButton : MonoBehaviour
	{
		public UIWidget buttonLabel;
		public UIToggle toggle;
		public Color fontColorNormal;
		public Color fontColorPressed;
		public Color fontColorHover;
		public Color fontColorSelected;
		public Color fontColorDisabled;
		public bool toggleSelf;
		[HideInInspector]
		public UISprite target;
		[HideInInspector]
		public string normalSprite;
		[HideInInspector]
		public string pressedSprite;
		[HideInInspector]
		public string hoverSprite;
		[HideInInspector]
		public string selectedSprite;
		[HideInInspector]
		public string disabledSprite;
		[HideInInspector]
		public List<EventDelegate> onSelected;
		[HideInInspector]
		public List<EventDelegate> onDeSelected;
		protected ButtonState _state;
		/// <summary>
		/// Stays true through Pressed and Hover, unlike isSelected, which checks only the current
		/// state; only Normal clears it.
		/// </summary>
		public bool _isSelected;
		protected bool _isDragging;
		protected bool _hasChanged;

		public ButtonState state
		{
			get
			{
				return _state;
			}
			set
			{
				if (_state == value)
				{
					return;
				}
				_state = value;
				UpdateState(true);
			}
		}

		public bool isSelected
		{
			get
			{
				return state == ButtonState.Selected;
			}
		}

		public void Select()
		{
			if (toggle != null)
			{
				toggle.value = true;
			}
			else
			{
				state = ButtonState.Selected;
			}
		}

		public void DeSelect()
		{
			if (toggle != null)
			{
				toggle.value = false;
			}
			else
			{
				state = ButtonState.Normal;
			}
		}

		public void Enable()
		{
			enabled = true;
			// Setting enabled first re-runs OnEnable, which rehooks the toggle and turns the
			// collider back on before the state is reset.
			state = ButtonState.Normal;
		}

		public void Disable()
		{
			state = ButtonState.Disabled;
		}

		public void OnToggleChanged()
		{
			if (toggle == null)
			{
				return;
			}
			// UIToggle.current is the toggle raising onChange, so its value decides selection.
			state = UIToggle.current.value ? ButtonState.Selected : ButtonState.Normal;
		}

		protected virtual void OnEnable()
		{
			if (toggle == null)
			{
				toggle = GetComponent<UIToggle>();
			}
			if (toggle != null)
			{
				EventDelegate.Add(toggle.onChange, OnToggleChanged);
			}
			if (GetComponent<Collider>() != null)
			{
				GetComponent<Collider>().enabled = true;
			}
		}

		protected virtual void OnDisable()
		{
			if (toggle != null)
			{
				EventDelegate.Remove(toggle.onChange, OnToggleChanged);
			}
			if (GetComponent<Collider>() != null)
			{
				GetComponent<Collider>().enabled = false;
			}
		}

		public void SetState(ButtonState initState)
		{
			_state = initState;
			UpdateState(false);
		}

		public void UpdateState(bool executeCallbacks)
		{
			switch (_state) {
				case ButtonState.Normal:
					target.spriteName = normalSprite;
					buttonLabel.color = fontColorNormal;
                    // onDeSelected fires only when leaving selection, so going from Hover to
                    // Normal stays silent.
                    if (executeCallbacks && _isSelected && EventDelegate.IsValid(onDeSelected)) 
                    {
                        EventDelegate.Execute(onDeSelected);
                    }
                    _isSelected = false;
					break;
				case ButtonState.Pressed:
					target.spriteName = pressedSprite;
					buttonLabel.color = fontColorPressed;
					break;
				case ButtonState.Hover:
					target.spriteName = hoverSprite;
					buttonLabel.color = fontColorHover;
					break;
				case ButtonState.Selected:
					target.spriteName = selectedSprite;
					buttonLabel.color = fontColorSelected;
					_isSelected = true;
					if (executeCallbacks && EventDelegate.IsValid(onSelected))
					{
						EventDelegate.Execute(onSelected);
					}
					break;
				case ButtonState.Disabled:
					target.spriteName = disabledSprite;
					buttonLabel.color = fontColorDisabled;
					// Disabling the behaviour runs OnDisable, which drops the toggle listener and
					// disables the collider, so no input arrives until Enable.
					enabled = false;
					break;
			}
			target.MakePixelPerfect();
		}

		protected void OnHover(bool isOver)
		{
			if (state == ButtonState.Disabled || _isSelected)
			{
				return;
			}
			state = isOver ? ButtonState.Hover : ButtonState.Normal;
		}

		protected void OnDrag(Vector2 delta)
		{
			if (state != ButtonState.Disabled && state == ButtonState.Pressed)
			{
				state = ButtonState.Normal;
			}
			_isDragging = true;
		}

		protected void OnClick()
		{
			if (state == ButtonState.Disabled)
			{
				return;
			}
			// A selected button ignores clicks unless toggleSelf is set. In that case a click
			// deselects it: Pressed with _isSelected true goes to Normal and fires onDeSelected.
			if (_isSelected && !toggleSelf)
			{
				return;
			}
			state = _isSelected ? ButtonState.Normal : ButtonState.Selected;
		}

		protected void OnPress(bool isDown)
		{
			if (state == ButtonState.Disabled)
			{
				return;
			}
			if (_isSelected && !toggleSelf)
			{
				return;
			}
			if (isDown)
			{
				// Without a pressed sprite the press is ignored, so the button keeps its Hover or
				// Normal look.
				if (!string.IsNullOrEmpty(pressedSprite))
				{
					state = ButtonState.Pressed;
				}
			}
		}

		public enum ButtonState
		{
			Normal,
			Pressed,
			Hover,
			Selected,
			Disabled
		}
	}
}
