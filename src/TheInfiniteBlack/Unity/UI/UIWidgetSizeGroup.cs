/*
 * A group member that takes a base width and height from UIWidgetSizeGroupController and copies
 * them onto its own widget, plus offsets.
 */
using UnityEngine;

namespace TheInfiniteBlack.Unity.UI
{
	[RequireComponent(typeof(UIWidget))]
	public class UIWidgetSizeGroup : UIWidgetPropertyGroup<UIWidget>
	{
		public SizeMatchOptions match;
		public int widthOffset;
		public int heightOffset;

		public int width
		{
			get
			{
				return target.width;
			}
			set
			{
				target.width = value;
			}
		}

		public int height
		{
			get
			{
				return target.height;
			}
			set
			{
				target.height = value;
			}
		}

		public enum SizeMatchOptions
		{
			WidthOnly,
			HeightOnly,
			WidthAndHeight
		}

		public void UpdateSize(int baseWidth, int baseHeight)
		{
			// match picks which sides change: WidthOnly with base 200 and widthOffset −20 sets the
			// width to 180 and leaves the height alone.
			switch (match)
			{
				case SizeMatchOptions.WidthOnly:
					target.width = baseWidth + widthOffset;
					break;
				case SizeMatchOptions.HeightOnly:
					target.height = baseHeight + heightOffset;
					break;
				case SizeMatchOptions.WidthAndHeight:
					target.width = baseWidth + widthOffset;
					target.height = baseHeight + heightOffset;
					break;
			}
		}
	}
}
