/*
 * Inspector-serializable prefab entry with a name, defaulting to spawnable and available.
 */
using UnityEngine;

[System.Serializable]
public class GlobalSpawnableObjectData
{
	public GameObject Prefab;
	public string Name = "Unit";
	public bool Spawnable = true;
	public bool Available = true;
}
