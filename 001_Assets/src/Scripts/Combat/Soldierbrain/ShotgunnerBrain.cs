/*
 * Shotgunner brain; all behaviour is inherited from ShootingSoldierBrain.
 */
namespace Our
{
	public class ShotgunnerBrain : ShootingSoldierBrain
	{		
		private const string TAG = "ShotgunnerBrain: ";
	}
}
