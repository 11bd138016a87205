namespace Our
{
	/// <summary>
	/// A screen or component showing game data with a skill tree; its children find the data through it.
	/// </summary>
	public interface IComponentWithGameDataWithSkillTree
	{
		IGameDataWithSkillTree GameDataWithSkillTree { get; }
	}
}
