/*
 * Marks a UISprite as a group member and exposes its colour for controllers to read and set.
 */
using UnityEngine;

namespace TheInfiniteBlack.Unity.UI
{
	[RequireComponent(typeof(UISprite))]
	public class UISpriteColorGroup : UIWidgetPropertyGroup<UISprite>
	{
		public Color color
		{
			get
			{
				return target.color;
			}
			set
			{
				target.color = value;
			}
		}
	}
}
