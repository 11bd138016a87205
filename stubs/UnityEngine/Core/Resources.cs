// Stand-in for Unity's Resources: reads what the project ships under a Resources folder, else returns null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset { get { return m_Asset; } }
    }

    public static class Resources
    {
        /// <summary>Folders searched for assets, in order; by default the Resources folder beside the program.</summary>
        public static readonly List<string> Folders = new List<string> { Path.Combine(AppContext.BaseDirectory, "Resources") };

        /// <summary>How a file becomes an asset of a type; TextAsset is built in, other loaders may be added by the host.</summary>
        public static readonly Dictionary<Type, Func<string, Type, Object>> Loaders = new Dictionary<Type, Func<string, Type, Object>>
        {
            { typeof(Material), (file, type) => Path.GetExtension(file) != ".mat" ? null : new Material(Shader.Find(File.ReadAllLines(file).Select(l => l.Split(':')).Where(kv => kv[0].Trim() == "shader").Select(kv => kv[1].Trim()).FirstOrDefault())) { name = Path.GetFileNameWithoutExtension(file) } },
            { typeof(TextAsset), (file, type) => new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) } },
            { typeof(ScriptableObject), ScriptableObjectAsset.Load },
        };

        static IEnumerable<string> Candidates(string path)
        {
            foreach (string folder in Folders)
            {
                string full = Path.Combine(folder, path.Replace('/', Path.DirectorySeparatorChar));
                string dir = Path.GetDirectoryName(full);
                if (!Directory.Exists(dir)) continue;
                string stem = Path.GetFileName(full);
                foreach (string f in Directory.GetFiles(dir).OrderBy(f => f))
                {
                    // A path that includes the file extension also matches here, whereas Unity's
                    // Resources.Load expects the path without its extension.
                    if (Path.GetFileNameWithoutExtension(f) == stem || Path.GetFileName(f) == stem) yield return f;
                }
            }
        }

        static Object LoadFile(string file, Type type)
        {
            foreach (var loader in Loaders)
            {
                if (type.IsAssignableFrom(loader.Key) || loader.Key.IsAssignableFrom(type))
                {
                    Object o = loader.Value(file, type);
                    if (o != null) return o;
                }
            }
            return null;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            foreach (string file in Candidates(path))
            {
                Object o = LoadFile(file, systemTypeInstance);
                if (o != null) return o;
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var result = new List<T>();
            foreach (string folder in Folders)
            {
                string dir = Path.Combine(folder, path.Replace('/', Path.DirectorySeparatorChar));
                if (!Directory.Exists(dir)) continue;
                foreach (string f in Directory.GetFiles(dir).OrderBy(f => f))
                {
                    if (LoadFile(f, typeof(T)) is T t) result.Add(t);
                }
            }
            return result.ToArray();
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest();
            request.m_Progress = 0.5f;
            EngineLoop.QueueFrameStart(() =>
            {
                request.m_Asset = Load(path, type);
                request.Complete();
            });
            return request;
        }

        /// <summary>
        /// This does nothing in this stub, whereas in Unity it frees the asset's loaded data from
        /// memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Here the operation is already complete when returned, whereas Unity's unload runs as
            // an operation that finishes on a later frame.
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
