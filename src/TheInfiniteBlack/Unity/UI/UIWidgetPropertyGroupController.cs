/*
 * Base for controllers that push one property to a set of members. It gathers every T below this
 * object, inactive ones included, whose groupId matches, and passes the list to ApplyChange.
 * UpdateGroupNow rescans and applies at once. Setting updateGroup defers the work to the next
 * Update, which rescans only when groupId changed since the last scan.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace TheInfiniteBlack.Unity.UI
{
	public abstract class UIWidgetPropertyGroupController<T, V> : MonoBehaviour where T : UIWidgetPropertyGroup<V> where V : UIWidget
	{
		public int groupId;
		[NonSerialized]
		public bool updateGroup;
		private int _loadedGroupId;
		private readonly List<T> _groupObjects = new List<T>(10);

		protected abstract void ApplyChange(IEnumerable<T> group);

		[ContextMenu("Execute")]
		public void UpdateGroupNow()
		{
			RefreshGroupList();
			ApplyChange(_groupObjects);
			updateGroup = false;
		}

		private void RefreshGroupList()
		{
			_groupObjects.Clear();
			T[] componentsInChildren = GetComponentsInChildren<T>(true);
			if (componentsInChildren == null)
			{
				return;
			}
			_groupObjects.AddRange(componentsInChildren.Where(c => c.groupId == groupId));
			_loadedGroupId = groupId;
		}

		private void Start()
		{
			RefreshGroupList();
		}

		protected virtual void OnEnable()
		{
			RefreshGroupList();
		}

		protected void Update()
		{
			if (!updateGroup)
			{
				return;
			}
			updateGroup = false;
			if (_groupObjects == null || groupId != _loadedGroupId)
			{
				RefreshGroupList();
			}
			ApplyChange(_groupObjects);
		}
	}
}
