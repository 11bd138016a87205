/*
 * Gun that spawns its projectile prefab at the muzzle on every shot. When the projectile is a
 * mortar shell, it throws it at the target with damage and splash damage read from the owning
 * soldier's cannoneer properties.
 */
using UnityEngine;

public class WeaponCannon : WeaponGun
{
    protected override string TAG()
    {
        return "WeaponCannon: ";
    }

    protected override void SpawnProjectile(Vector3 targetPosition)
    {
        if (_ProjectilePrefab != null)
        {
            Vector3 projectilePoint;
            Quaternion projectileRotation;
            if (MuzzleShotObjectHolder != null)
            {
                projectilePoint = MuzzleShotObjectHolder.transform.position;
                // The projectile faces the muzzle holder's right axis, so the holder's local X is
                // the firing direction. Without a holder, the gun's own position and rotation are
                // used.
                projectileRotation = Quaternion.LookRotation(MuzzleShotObjectHolder.transform.right);
            }
            else
            {
                projectilePoint = transform.position;
                projectileRotation = transform.rotation;
            }

            GameObject projectileInstance = Instantiate(_ProjectilePrefab, projectilePoint, projectileRotation) as GameObject;
            Our.WeaponMortarShell spellOrShell = projectileInstance.GetComponent<Our.WeaponMortarShell>();
            if (spellOrShell != null)
            {
                float splashDamage = 0.0f;
                float damage = 0.0f;
                Our.Soldier soldier = this.GetComponentInParent<Our.Soldier>();

                // Without a parent soldier, the shell is thrown with zero damage and zero splash
                // damage.
                if (soldier != null)
                {
                    // Precondition: the soldier's properties must be CannoneerProperties,
                    // otherwise the cast gives null.
                    splashDamage = (soldier.SoldierProperties as Our.CannoneerDataHandler.CannoneerProperties)._SplashDamage;
                    damage = soldier.SoldierProperties._Damage;
                }


                spellOrShell.Throw(targetPosition, damage, splashDamage, 1.0f, 1.0f);
            }
        }
    }

}
