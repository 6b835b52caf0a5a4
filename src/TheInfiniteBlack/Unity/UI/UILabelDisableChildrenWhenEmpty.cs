/*
 * Hides all child objects whenever the sibling UILabel's text is null or empty, and shows them
 * again once it has text. Enabling always reactivates the children first. Update then polls the
 * label each frame and switches only when the text's emptiness disagrees with the cached
 * _childrenAreActive flag.
 */
using UnityEngine;

namespace TheInfiniteBlack.Unity.UI
{
	[RequireComponent(typeof(UILabel))]
	public class UILabelDisableChildrenWhenEmpty : MonoBehaviour
	{
		protected UILabel _label;

		protected bool _childrenAreActive;

		protected virtual void OnEnable()
		{
			if (!_label)
			{
				_label = GetComponent<UILabel>();
			}
			NGUITools.SetActiveChildren(gameObject, true);
			_childrenAreActive = true;
		}

		protected virtual void Update()
		{
			if (string.IsNullOrEmpty(_label.text) && _childrenAreActive)
			{
				NGUITools.SetActiveChildren(gameObject, false);
				_childrenAreActive = false;
			}
			if (!string.IsNullOrEmpty(_label.text) && !_childrenAreActive)
			{
				NGUITools.SetActiveChildren(gameObject, true);
				_childrenAreActive = true;
			}
		}
	}
}
