/*
 * Compile-time switches for nested prefab handling, all set to false. Being const, they are
 * inlined, so branches on them are fixed when callers compile.
 */
using System;
using UnityEngine;

namespace Our {
    public static class PrefabUtilityPolicy {
        private const String TAG = "PrefabUtilityPolicy: ";

        public const Boolean _HideNestedPrefabInstance = false;
        public const Boolean _DontSaveNestedPrefabInstance = false;
        public const Boolean _WarnAboutExistingInstanceRuntime = false;
    }
}
