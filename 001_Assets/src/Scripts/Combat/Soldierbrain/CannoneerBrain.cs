/*
 * Cannoneer brain; all behaviour is inherited from ShootingSoldierBrain.
 */
namespace Our
{
	public class CannoneerBrain : ShootingSoldierBrain
	{
		private const string TAG = "CannoneerBrain: ";
	}
}
