namespace Our
{
	/// <summary>
	/// Anything that gives the player experience (buildings, emplacements, commander abilities).
	/// </summary>
	public interface IExperienceSource
	{
		OnExperienceSourceChangedDelegate OnExperienceSourceChanged { get; set; }

		int CalcCurrentExperience();
	}
}
