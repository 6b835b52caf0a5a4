using UnityEngine;

namespace TheInfiniteBlack.Unity.UI
{
	/// <summary>
	/// A component placed once in the scene; Instance is that one, from its Awake on.
	/// </summary>
	public abstract class PreInstantiatedSingleton<T> : MonoBehaviour where T : PreInstantiatedSingleton<T>
	{
		public static T Instance { get; private set; }

		protected virtual void Awake()
		{
			Instance = (T)this;
		}
	}
}
