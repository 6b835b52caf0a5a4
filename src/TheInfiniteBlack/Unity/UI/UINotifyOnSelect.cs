/*
 * Runs the onSelect delegates when the object gains selection and onDeSelect when it loses it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TheInfiniteBlack.Unity.UI
{
	public class UINotifyOnSelect : MonoBehaviour
	{
		[HideInInspector]
		public List<EventDelegate> onSelect;
		[HideInInspector]
		public List<EventDelegate> onDeSelect;
		public void OnSelect(bool selected)
		{
			EventDelegate.Execute(selected ? onSelect : onDeSelect);
		}
	}
}
