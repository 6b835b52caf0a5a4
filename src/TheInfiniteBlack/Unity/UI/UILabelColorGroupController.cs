/*
 * Stores a colour and a group id, then on the next Update the base controller paints that colour
 * onto every UILabelColorGroup under this object whose id matches.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TheInfiniteBlack.Unity.UI
{
	public class UILabelColorGroupController : UIWidgetPropertyGroupController<UILabelColorGroup, UILabel>
	{
		public Color color;

		public void SetColor(int group, Color c)
		{
			groupId = group;
			color = c;
			updateGroup = true;
		}

		protected override void ApplyChange(IEnumerable<UILabelColorGroup> group)
		{
			foreach (UILabelColorGroup item in group)
			{
				item.color = color;
			}
		}
	}
}
