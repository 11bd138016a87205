/*
 * Gun subclass that only supplies its own log tag; all shot behaviour comes from WeaponGun.
 */
using Quanolix.Utility;
using UnityEngine;

public class WeaponMachinegun : WeaponGun
{
    protected override string TAG()
    {
        return "WeaponMachinegun: ";
    }
}
