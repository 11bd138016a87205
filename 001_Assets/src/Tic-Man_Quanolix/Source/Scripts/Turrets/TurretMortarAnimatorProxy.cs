/*
 * Forwards mortar reload animation events: the main event loads a shell on the turret, and the two
 * extra events play reload sounds.
 */
using UnityEngine;

namespace Our
{
public class TurretMortarAnimatorProxy : TurretAnimatorProxy
{
	private const string TAG = "TurretMortarAnimatorProxy: ";
	
	public override void Animator_Reload()
	{
		(Turret as TurretMortar).Animator_Reload();
	}
	
	public void Animator_Reload_A()
	{
		Turret.AudioHandler.PlayReload();
	}

	public void Animator_Reload_B()
	{
		Turret.AudioHandler.PlayReloadB();
	}
}
}
