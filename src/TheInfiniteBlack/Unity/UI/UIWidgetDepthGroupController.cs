using UnityEngine;
using System.Linq;

namespace TheInfiniteBlack.Unity.UI
{
	public class UIWidgetDepthGroupController : MonoBehaviour
	{
		public int groupId;
		public int baseDepth;
		/// <summary>
		/// Sets this widget and every matching child in the group, inactive ones included, to
		/// offsets from baseDepth.
		/// </summary>
		[ContextMenu("Set To Base")]
		public void SetToBase()
		{
			UIWidget component = GetComponent<UIWidget>();
			if (component != null)
			{
				component.depth = baseDepth;
			}
			UIWidgetDepthGroup[] array = (from c in GetComponentsInChildren<UIWidgetDepthGroup>(true)
			where c.groupId == groupId
			select c).ToArray();
			UIWidgetDepthGroup[] array2 = array;
			for (int i = 0; i < array2.Length; i++)
			{
				UIWidgetDepthGroup uIWidgetDepthGroup = array2[i];
				uIWidgetDepthGroup.Rebase(baseDepth);
			}
		}

		/// <summary>
		/// Reapplies depths each time the object is enabled.
		/// </summary>
		protected void OnEnable()
		{
			SetToBase();
		}
	}
}
