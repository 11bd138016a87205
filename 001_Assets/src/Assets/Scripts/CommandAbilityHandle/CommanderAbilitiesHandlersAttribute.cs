/*
 * An empty Unity PropertyAttribute marker: it holds no fields or data, and its constructor does
 * nothing.
 */
using UnityEngine;

namespace Our
{
    public class CommanderAbilitiesHandlersAttribute : PropertyAttribute
    {
        private const string TAG = "CommanderAbilitiesHandlersAttribute: ";

        public CommanderAbilitiesHandlersAttribute()
        {
            // do nothing
        }
    }
}
