/*
 * Sets its UIPanel's depth to a base from UIPanelDepthGroupController plus its own offset, e.g.
 * base 10 and offset 3 give 13.
 */
using UnityEngine;

namespace TheInfiniteBlack.Unity.UI
{
	[RequireComponent(typeof(UIPanel))]
	public class UIPanelDepthGroup : MonoBehaviour
	{
		public string group;
		public int offsetFromBase;
		protected UIPanel _panel;
		public void Rebase(int newBase)
		{
			if (!_panel)
			{
				_panel = GetComponent<UIPanel>();
			}
			_panel.depth = newBase + offsetFromBase;
		}
		protected void Awake()
		{
			_panel = GetComponent<UIPanel>();
		}
	}
}
