/*
 * Machinegunner brain; all behaviour is inherited from ShootingSoldierBrain.
 */
namespace Our
{
	public class MachinegunnerBrain : ShootingSoldierBrain
	{		
		private const string TAG = "MachinegunnerBrain: ";
	}
}
