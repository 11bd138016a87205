/*
 * Rifleman brain; all behaviour is inherited from ShootingSoldierBrain.
 */
namespace Our
{
	public class RiflemanBrain : ShootingSoldierBrain
	{
		private const string TAG = "RiflemanBrain: ";
	}
}
