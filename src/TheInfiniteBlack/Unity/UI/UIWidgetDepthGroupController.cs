/*
 * On each enable, or from the context menu, gives this object's own UIWidget the base depth. It
 * also rebases every UIWidgetDepthGroup below it, inactive ones included, whose groupId matches.
 */
using UnityEngine;
using System.Linq;

namespace TheInfiniteBlack.Unity.UI
{
	public class UIWidgetDepthGroupController : MonoBehaviour
	{
		public int groupId;
		public int baseDepth;
		[ContextMenu("Set To Base")]
		public void SetToBase()
		{
			UIWidget widget = GetComponent<UIWidget>();
			if (widget != null)
			{
				widget.depth = baseDepth;
			}
			UIWidgetDepthGroup[] groups = (from c in GetComponentsInChildren<UIWidgetDepthGroup>(true)
			where c.groupId == groupId
			select c).ToArray();
			foreach (UIWidgetDepthGroup depthGroup in groups)
			{
				depthGroup.Rebase(baseDepth);
			}
		}

		protected void OnEnable()
		{
			SetToBase();
		}
	}
}
