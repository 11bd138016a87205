using System;

/// <summary>
/// Dedicated editor for documenting and reviewing the code.
/// </summary>
public class Codex
{
#region CREATOR
	/// <summary>
	/// Marks new file started. Update accordingly.
	/// </summary>
	/// <param name="WHO">Name/initials of who made the file</param>
	public static void CREATOR(string WHO)
	{
	}
#endregion

#region MODSTART/MODEND
	/// <summary>
	/// Marks a start of newly added code. Update accordingly.
	/// </summary>
	/// <param name="WHO">Name/initials of who started adding new code</param>
	public static void MODSTART(string WHO)
	{
	}

	/// <summary>
	/// Marks an end of newly added code. Update accordingly.
	/// </summary>
	public static void MODEND()
	{
	}
#endregion

#region TODO
	/// <summary>
	/// Marks something that needs to be done.
	/// </summary>
	public static void TODO(string WHO)
	{
	}
#endregion

#region HOTFIX
	/// <summary>
	/// Marks something that needs to be done.
	/// </summary>
	public static void HOTFIX(string WHO)
	{
	}
#endregion

#region LINKED
	/// <summary>
	/// Marks usage of other class / file that are usually built concurrently
	/// </summary>
	public static void LINKED(System.String FILENAME)
	{
	}
#endregion
}
