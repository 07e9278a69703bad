/*
 * Holds a global registry of spawn pools and lets code replace how pooled objects are instantiated
 * and destroyed.
 */
using UnityEngine;

namespace PathologicalGames
{
	/// <summary>
	/// Instantiate prefabs into dynamic pools.
	/// </summary>
	public static class PoolManager
	{

		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();

	}

	public static class InstanceHandler
	{
		public delegate void DestroyDelegate(GameObject instance);
		public delegate GameObject InstantiateDelegate(GameObject prefab, Vector3 pos, Quaternion rot);

		public static InstantiateDelegate InstantiateDelegates;
		public static DestroyDelegate DestroyDelegates;

		internal static GameObject InstantiatePrefab(GameObject prefab, Vector3 pos, Quaternion rot)
		{
			// When a hook is assigned, creation and destruction go entirely through it. If several
			// handlers are attached, the value from the last one is returned.
			if (InstantiateDelegates != null)
			{
				return InstantiateDelegates(prefab, pos, rot);
			}
			return GameObject.Instantiate(prefab, pos, rot) as GameObject;
		}

		internal static void DestroyInstance(GameObject instance)
		{
			if (DestroyDelegates != null)
			{
				DestroyDelegates(instance);
			}
			else
			{
				GameObject.Destroy(instance);
			}
		}
	}
}
