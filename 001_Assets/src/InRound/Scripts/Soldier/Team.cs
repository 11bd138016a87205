/// <summary>
/// Team values; Neutral and Undefined share None's value, so all three compare equal.
/// </summary>
public enum Team
{
	None,
	Friendly,
	Enemy,
	Both,
	Neutral = None,
	Undefined = None
}
