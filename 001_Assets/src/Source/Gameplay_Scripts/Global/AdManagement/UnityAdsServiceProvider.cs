/*
 * Empty MonoBehaviour with only a log tag; it implements no ad members.
 */
namespace Our
{
    using UnityEngine;

    public class UnityAdsServiceProvider : MonoBehaviour
    {
        private const string TAG = "UnityAdsServiceProvider: ";
    }
}
