/*
 * Serializable content-lock type; its JSON serialization includes only explicitly marked members,
 * and none are marked.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

namespace Our
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class ContentLockData
    {
        private const string TAG = "ContentLockData: ";
    }
}
