/*
 * Colours every group member with a matching id under this object, applying at once rather than
 * waiting for the next Update.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TheInfiniteBlack.Unity.UI
{
	public class UISpriteColorGroupController : UIWidgetPropertyGroupController<UIWidgetPropertyGroup<UISprite>, UISprite>
	{
		public Color color;

		protected float _duration;

		public void SetColor(int group, Color c)
		{
			groupId = group;
			color = c;
			_duration = 0f;
			UpdateGroupNow();
		}

		public void SetColor(int group, float duration, Color toColor)
		{
			groupId = group;
			color = toColor;
			_duration = duration;
			UpdateGroupNow();
		}

		protected override void ApplyChange(IEnumerable<UIWidgetPropertyGroup<UISprite>> group)
		{
			foreach (UIWidgetPropertyGroup<UISprite> item in group)
			{
				// A duration of zero or less sets the colour instantly; otherwise TweenColor fades
				// each member's object to it over that many seconds.
				if (_duration <= 0f)
				{
					item.target.color = color;
				}
				else
				{
					TweenColor.Begin(item.gameObject, _duration, color);
				}
			}
		}
	}
}
