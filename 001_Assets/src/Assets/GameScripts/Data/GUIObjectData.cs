using UnityEngine;

/// <summary>
/// LLGUI relevant data for object creation process during gameplay.
/// </summary>
[System.Serializable]
public class GUIObjectData : ScriptableObject
{
	private const string TAG = @"GUIObjectData: ";
	
	[Tooltip("LLGUI relevant data for objects/prefabs which can be spawned by player using game GUI.")]
	[SerializeField] private string __Headline = "GUI relevant data for selected prefabs.";

	public Sprite HUDIcon;

	public Sprite _SpecialAbilityTargetIcon;

	public int CommandPointsCost;

	/// <summary>
	/// Cooldown time (in seconds) of game-play device.
	/// </summary>
	public float CooldownSeconds;

	/// <summary>
	/// Stops at the first missing icon, so only one error is logged per call. CommandPointsCost and
	/// CooldownSeconds are not checked.
	/// </summary>
	public bool CheckDataIntegrity()
	{
		if ( this.HUDIcon == null ) { Debug.LogError( "GUIObjectData: HUDIcon is not set! "); return false; }
		if ( this._SpecialAbilityTargetIcon == null ) { Debug.LogError( "GUIObjectData: SpecialAbilityTargetIcon is not set! " ); return false; }
		return true;
	}
}
