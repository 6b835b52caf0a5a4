/*
 * Base for group members. It caches the sibling widget of type T on first use, so a controller
 * reading target before Start still gets it. Start always re-caches. OnInitialize lets subclasses
 * add setup, which runs before the unserialized flag is set.
 */
using System;
using UnityEngine;

namespace TheInfiniteBlack.Unity.UI
{
	public abstract class UIWidgetPropertyGroup<T> : MonoBehaviour where T : UIWidget
	{
		public int groupId;
		private T _target;
		[NonSerialized]
		protected bool mIsInitialized;

		public T target
		{
			get
			{
				if (!mIsInitialized)
				{
					Initialize();
				}
				return _target;
			}
		}

		protected virtual void OnInitialize()
		{
		}

		protected void Initialize()
		{
			_target = GetComponent<T>();
			if (!_target)
			{
				Debug.Log("UISpriteColorGroup Target is null");
			}
			OnInitialize();
			mIsInitialized = true;
		}

		protected virtual void Start()
		{
			Initialize();
		}

		protected virtual void OnEnable()
		{
			if (!mIsInitialized)
			{
				Initialize();
			}
		}
	}
}
