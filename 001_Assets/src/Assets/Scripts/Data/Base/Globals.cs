/*
 * Static cover direction vectors: right for friendly, left for enemy.
 */
using UnityEngine;

public class Globals
{
	public static Vector3 FriendlyCoverDirection = Vector3.right;
	public static Vector3 EnemyCoverDirection = Vector3.left;

}
