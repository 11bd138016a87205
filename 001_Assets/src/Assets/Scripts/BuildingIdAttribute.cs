/*
 * Field-only Unity property attribute with no members beyond a private tag constant.
 */
using System;
using UnityEngine;

namespace Our
{
    [AttributeUsageAttribute(AttributeTargets.Field)]
    public class BuildingIdAttribute: PropertyAttribute
    {
        private const string TAG = "BuildingIdAttribute: ";
    }
}
