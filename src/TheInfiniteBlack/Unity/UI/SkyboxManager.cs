/*
 * Shows exactly one of two background objects: the rift one in rift space, the normal one
 * otherwise.
 */
using UnityEngine;

namespace TheInfiniteBlack.Unity.UI
{
	public class SkyboxManager : PreInstantiatedSingleton<SkyboxManager>
	{
		public GameObject normalBackground;
		public GameObject riftBackground;

		public void UpdateUniverseBackground(bool riftSpace)
		{
			NGUITools.SetActiveSelf(normalBackground, !riftSpace);
			NGUITools.SetActiveSelf(riftBackground, riftSpace);
		}
	}
}
