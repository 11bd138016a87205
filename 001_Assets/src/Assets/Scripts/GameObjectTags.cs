/*Contains all gameobject tags. Makes it easy to reference a single tag
( through renaming, misspelling, etc.) and to change to a different
name if they are needed.*/

using UnityEngine;

/// <summary>
/// Each value must equal a tag defined in the Unity project; SpawnPoint uses the built-in "Respawn"
/// tag and PowerGenerator the "PowerSupply" tag.
/// </summary>
public class GameObjectTags
{
	public const string GameController = "GameController";
	public const string Soldier = "Soldier";
	public const string SpawnPoint = "Respawn";
	public const string Cover = "Cover";
	public const string Objective = "Objective";
	public const string Turret = "Turret";
	public const string Trap = "Trap";
	public const string PowerGenerator = "PowerSupply";
}
