/*
 * Makes group members follow this object's UIWidget size. OnEnable takes baseWidth and baseHeight
 * from that widget after the base class has rescanned. ApplyChange writes the base size back to
 * it, then passes it to each member's UpdateSize.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TheInfiniteBlack.Unity.UI
{
	public class UIWidgetSizeGroupController : UIWidgetPropertyGroupController<UIWidgetSizeGroup, UIWidget>
	{
		public UIWidget baseWidget;
		public int baseWidth;
		public int baseHeight;
		public bool makePixelPerfect;

		protected override void ApplyChange(IEnumerable<UIWidgetSizeGroup> group)
		{
			if (baseWidget != null)
			{
				baseWidget.width = baseWidth;
				baseWidget.height = baseHeight;
				if (makePixelPerfect)
				{
					baseWidget.MakePixelPerfect();
				}
			}
			foreach (UIWidgetSizeGroup item in group)
			{
				item.UpdateSize(baseWidth, baseHeight);
				// Pixel snapping runs after each resize, so it acts on the sizes just set.
				if (makePixelPerfect)
				{
					item.target.MakePixelPerfect();
				}
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			baseWidget = GetComponent<UIWidget>();
			if (baseWidget != null)
			{
				baseWidth = baseWidget.width;
				baseHeight = baseWidget.height;
			}
		}
	}
}
