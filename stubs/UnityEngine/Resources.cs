// Stand-in for the Unity engine (UnityEngine): Resources. An asset is <Application.dataPath>/Resources/<path>.json
// in JsonUtility's form, loaded into a new instance of the asked type (or of the type its "$type" names, the full
// name of a subclass); its UnityEngine.Object fields hold resource paths. Art without a file (sprites, textures,
// materials, sounds) is a blank placeholder named by its path. A TextAsset is the text of the .txt file at the
// path. Prefabs are not written: the host registers them
// (Player.Register) and Load returns those too.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
        private static readonly Dictionary<Object, string> s_Paths = new Dictionary<Object, string>(ReferenceEqualityComparer.Instance);

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            path = Normalize(path);
            if (s_Registered.TryGetValue(path, out Object registered) && registered)
                return Match(registered, systemTypeInstance);
            if (s_Loaded.TryGetValue(path, out Object loaded) && loaded)
                return Match(loaded, systemTypeInstance);
            if (systemTypeInstance == typeof(TextAsset))
                return LoadText(path);
            string file = FileOf(path);
            if (File.Exists(file))
                return Match(LoadFile(path, file, systemTypeInstance), systemTypeInstance);
            if (IsArt(systemTypeInstance))
                return Remember(path, (Object)Serialization.NewInstance(systemTypeInstance));
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            foreach (Object o in LoadAll(path, typeof(T)))
                list.Add((T)o);
            return list.ToArray();
        }

        /// <summary>Every asset in the folder and below: the registered ones, then the files, by path.</summary>
        private static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string folder = Normalize(path);
            string prefix = folder.Length == 0 ? "" : folder + "/";
            var found = new List<Object>();
            var seen = new HashSet<string>();
            foreach (var pair in new List<KeyValuePair<string, Object>>(s_Registered))
                if (pair.Key.StartsWith(prefix, StringComparison.Ordinal) && seen.Add(pair.Key))
                    Add(found, Load(pair.Key, systemTypeInstance));
            string dir = Path.Combine(Root, folder);
            if (Directory.Exists(dir))
            {
                var files = new List<string>(Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories));
                files.Sort(StringComparer.Ordinal);
                foreach (string file in files)
                {
                    string assetPath = Path.GetRelativePath(Root, file).Replace('\\', '/');
                    assetPath = assetPath.Substring(0, assetPath.Length - ".json".Length);
                    if (seen.Add(assetPath))
                        Add(found, Load(assetPath, systemTypeInstance));
                }
            }
            return found.ToArray();
        }

        private static void Add(List<Object> list, Object o)
        {
            if (o != null)
                list.Add(o);
        }

        // ---- the stand-in's own ----

        private static string Root => Path.Combine(Application.dataPath, "Resources");

        private static string FileOf(string path) => Path.Combine(Root, path + ".json");

        private static string Normalize(string path) => (path ?? "").Replace('\\', '/').Trim('/');

        internal static void Register(string path, Object asset)
        {
            path = Normalize(path);
            s_Registered[path] = asset;
            s_Paths[asset] = path;
        }

        internal static bool IsRegistered(Object asset) => s_Registered.ContainsValue(asset);

        /// <summary>The resource path an object was loaded or registered under, or null.</summary>
        internal static string PathOf(Object asset) =>
            asset is not null && s_Paths.TryGetValue(asset, out string path) ? path : null;

        internal static void Reset()
        {
            foreach (Object asset in s_Registered.Values)
                Object.DestroyImmediate(asset);
            s_Registered.Clear();
            ResetLoaded();
        }

        /// <summary>Forgets the assets loaded from files (the next Load reads them afresh); registrations stay.</summary>
        internal static void ResetLoaded()
        {
            s_Loaded.Clear();
            s_Paths.Clear();
            foreach (var pair in s_Registered)
                s_Paths[pair.Value] = pair.Key;
        }

        /// <summary>The object itself if it is of the type, or its component of that type if it is a game object.</summary>
        private static Object Match(Object asset, Type type)
        {
            if (type.IsInstanceOfType(asset))
                return asset;
            if (asset is GameObject go && (typeof(Component).IsAssignableFrom(type) || type.IsInterface))
                return go.GetComponent(type);
            return null;
        }

        /// <summary>Types the game loads as art: sprites, textures, materials, sounds, mixers; never data or prefabs.</summary>
        private static bool IsArt(Type type) =>
            typeof(Object).IsAssignableFrom(type) && type != typeof(Object) && !type.IsAbstract
            && !typeof(ScriptableObject).IsAssignableFrom(type) && !typeof(GameObject).IsAssignableFrom(type)
            && !typeof(Component).IsAssignableFrom(type);

        private static Object Remember(string path, Object asset)
        {
            asset.name = path.Substring(path.LastIndexOf('/') + 1);
            s_Loaded[path] = asset;
            s_Paths[asset] = path;
            return asset;
        }

        private static Object LoadText(string path)
        {
            string file = Path.Combine(Root, path + ".txt");
            return File.Exists(file) ? Remember(path, new TextAsset(File.ReadAllText(file))) : null;
        }

        private static Object LoadFile(string path, string file, Type asked)
        {
            var json = JsonUtility.Parse(File.ReadAllText(file)) as JsonObject;
            Type type = asked;
            if (json != null && json.TryGetPropertyValue("$type", out JsonNode typeName) && typeName != null)
                type = FindType(typeName.GetValue<string>()) ?? throw new TypeLoadException($"Resources/{path}.json: no type {typeName}");
            if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
                return null;
            if (type == typeof(Object) || type.IsAbstract)
                throw new InvalidOperationException($"Resources/{path}.json: the asset needs \"$type\" to load as {asked.Name}.");
            Object asset = typeof(ScriptableObject).IsAssignableFrom(type)
                ? ScriptableObject.Create(type)
                : (Object)Serialization.NewInstance(type);
            Remember(path, asset);
            JsonUtility.ReadFields(json, asset);
            Serialization.FillDefaults(asset);
            (asset as ScriptableObject)?.Enable();
            return asset;
        }

        private static Type FindType(string fullName)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                if (asm.GetType(fullName) is Type t)
                    return t;
            return null;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;

        public string text { get; }
    }
}
