/*
 * Two overloads of GetDamageOverDistance: one takes a target component, the other an int distance.
 */
using UnityEngine;

namespace Our
{
    public interface IDamager
    {
        float GetDamageOverDistance(MonoBehaviour target);
        float GetDamageOverDistance(int distance);
    }
}
