/*
 * Changes game values with a modifier that first adds an integer offset and then multiplies by a
 * factor, and it can merge several modifiers into one. For example, an offset of 2 and a factor of
 * 1.5 turn 10 into (10 + 2) * 1.5 = 18, and the int overload rounds with Mathf.RoundToInt.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Our
{
    [Serializable]
    public class GameDataPropertyModifier
    {
        private const string TAG = "GameDataPropertyModifier: ";

        [SerializeField]
        [FormerlySerializedAs("_AbosluteValueModifier")]
        [HideInInspector]
        public int _AbsoluteValueModifier;

        [SerializeField]
        [HideInInspector]
        public float _RelativeValueModifier = 1f;

        public GameDataPropertyModifier()
        {
            
        }

        public void Combine(GameDataPropertyModifier otherPropertyModifier)
        {
            // Factors add up around 1, so 1.2 and 1.3 combine to 1.5, not 1.56.
            _RelativeValueModifier += otherPropertyModifier._RelativeValueModifier - 1f;
            _AbsoluteValueModifier += otherPropertyModifier._AbsoluteValueModifier;
        }

        public int ModifyValue(int value)
        {
            return Mathf.RoundToInt(ModifyValue((float)value));
        }

        public float ModifyValue(float value)
        {
            return (value + _AbsoluteValueModifier) * _RelativeValueModifier;
        }
    }
}
