/*
 * Engineer brain; all behaviour is inherited from ShootingSoldierBrain.
 */
namespace Our
{
	public class EngineerBrain : ShootingSoldierBrain
	{
		private const string TAG = "EngineerBrain: ";
	}
}
