// Stand-in for UnityEngine.Resources (Unity engine): assets from the Resources folder beside the
// running assemblies (AppContext.BaseDirectory), named by path without extension. .wav gives an
// AudioClip, .json the asked ScriptableObject filled as JsonUtility would (or a TextAsset), other
// text a TextAsset; a missing file gives null. A path loads once until unloaded.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();
        private static readonly List<ResourceRequest> requests = new List<ResourceRequest>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (loaded.TryGetValue((path, systemTypeInstance), out var cached) && !Object.IsNull(cached))
            {
                return cached;
            }
            var asset = Read(path, systemTypeInstance);
            if (asset != null)
            {
                loaded[(path, systemTypeInstance)] = asset;
            }
            return asset;
        }

        // Done on the next frame.
        public static ResourceRequest LoadAsync(string path)
        {
            // Only this untyped overload exists here, so a request always asks for typeof(Object);
            // Unity also offers LoadAsync<T> and LoadAsync with a Type.
            var request = new ResourceRequest { path = path, type = typeof(Object) };
            requests.Add(request);
            return request;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var key in new List<(string, Type)>(loaded.Keys))
            {
                if (ReferenceEquals(loaded[key], assetToUnload))
                {
                    loaded.Remove(key);
                }
            }
        }

        // Nothing here holds memory that the garbage collector would not free, so this only forgets
        // what was loaded; assets still referenced stay valid.
        public static AsyncOperation UnloadUnusedAssets()
        {
            loaded.Clear();
            return new AsyncOperation { isDone = true, progress = 1f };
        }

        internal static void ResetState()
        {
            loaded.Clear();
            requests.Clear();
        }

        internal static void ProcessRequests()
        {
            foreach (var request in requests.ToArray())
            {
                if (request.startFrame < Time.frameCount)
                {
                    requests.Remove(request);
                    request.asset = Load(request.path, request.type);
                    request.progress = 1f;
                    request.isDone = true;
                }
            }
        }

        private static Object Read(string path, Type type)
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            var folder = Path.GetDirectoryName(file);
            if (!Directory.Exists(folder))
            {
                return null;
            }
            foreach (var candidate in Directory.GetFiles(folder, Path.GetFileName(file) + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(candidate) != Path.GetFileName(file))
                {
                    continue;
                }
                var name = Path.GetFileNameWithoutExtension(candidate);
                var extension = Path.GetExtension(candidate).ToLowerInvariant();
                Object asset = null;
                if (extension == ".wav" && type.IsAssignableFrom(typeof(AudioClip)))
                {
                    asset = AudioClip.FromWav(name, File.ReadAllBytes(candidate));
                }
                else if (extension == ".json" && typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    var scriptable = ScriptableObject.CreateInstance(type);
                    JsonUtility.FromJsonOverwrite(File.ReadAllText(candidate), scriptable);
                    asset = scriptable;
                }
                else if ((extension == ".txt" || extension == ".json" || extension == ".bytes") && type.IsAssignableFrom(typeof(TextAsset)))
                {
                    // Only .txt, .json and .bytes files become a TextAsset here, and .bytes is
                    // read as text; Unity also imports .csv, .xml, .html and .yaml files as text
                    // assets.
                    asset = new TextAsset(File.ReadAllText(candidate));
                }
                if (asset != null)
                {
                    asset.name = name;
                    return asset;
                }
            }
            return null;
        }
    }
}
