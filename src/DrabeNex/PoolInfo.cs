/*
 * Serializable record of one pool's name, prefab, size and fixed-size flag.
 */
using UnityEngine;

namespace DrabeNex
{
	[System.Serializable]
	public class PoolInfo 
	{
		public string poolName;
		public GameObject prefab;
		public int poolSize;
		public bool fixedSize;
	}
}
