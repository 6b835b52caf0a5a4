/*
 * Rebases every UIPanelDepthGroup beneath this object, inactive ones included, whose group string
 * equals this group exactly. The int overload stores the new base first. Runs only when called or
 * from the context menu.
 */
using UnityEngine;

namespace TheInfiniteBlack.Unity.UI
{
	public class UIPanelDepthGroupController : MonoBehaviour
	{
		public string group;
		public int baseDepth;
		[ContextMenu("Execute")]
		public void UpdatePanelDepths()
		{
			UIPanelDepthGroup[] componentsInChildren = GetComponentsInChildren<UIPanelDepthGroup>(true);
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				if (group.Equals(componentsInChildren[i].group))
				{
					componentsInChildren[i].Rebase(baseDepth);
				}
			}
		}
		public void UpdatePanelDepths(int newBase)
		{
			baseDepth = newBase;
			UpdatePanelDepths();
		}
	}
}
