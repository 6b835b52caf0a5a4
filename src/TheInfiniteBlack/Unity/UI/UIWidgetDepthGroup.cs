/*
 * Sets its UIWidget's depth to a base from UIWidgetDepthGroupController plus offsetFromBase, e.g.
 * base 5 and offset 2 give 7.
 */
using UnityEngine;

namespace TheInfiniteBlack.Unity.UI
{
	[RequireComponent(typeof(UIWidget))]
	public class UIWidgetDepthGroup : MonoBehaviour
	{
		public int groupId;
		public int offsetFromBase;
		protected UIWidget _widget;

		public void Rebase(int newBase)
		{
			if (!_widget)
			{
				_widget = GetComponent<UIWidget>();
			}
			_widget.depth = newBase + offsetFromBase;
		}

		protected void Awake()
		{
			if (!_widget)
			{
				_widget = GetComponent<UIWidget>();
			}
		}
	}
}
