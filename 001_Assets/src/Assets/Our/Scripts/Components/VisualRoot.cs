/*
 * Declares a MonoBehaviour with no members except a private tag string.
 */
using UnityEngine;

namespace Our
{
    public class VisualRoot : MonoBehaviour
    {
#region Consts
        
        private const string TAG = "VisualRoot: ";

#endregion
    }

}
