// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes over the build-settings names.
// Scene files are not written: a loaded scene starts empty, and the host fills it (sceneLoaded).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        private static int s_NextHandle;
        public readonly int handle = ++s_NextHandle;
        public string name;
        public string path;
        public int buildIndex = -1;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    public struct CreateSceneParameters
    {
    }

    public struct Scene
    {
        internal readonly SceneData m_Data;

        internal Scene(SceneData data) => m_Data = data;

        public int handle => m_Data?.handle ?? 0;
        public string name => m_Data?.name;
        public int rootCount => m_Data?.roots.Count ?? 0;

        public static bool operator ==(Scene a, Scene b) => a.m_Data == b.m_Data;
        public static bool operator !=(Scene a, Scene b) => a.m_Data != b.m_Data;
        public override bool Equals(object other) => other is Scene s && s == this;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        private static readonly List<string> s_BuildScenes = new List<string>();
        private static readonly List<SceneData> s_Loaded = new List<SceneData>();
        private static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> s_Pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        private static SceneData s_Active;
        private static SceneData s_DontDestroy;

        /// <summary>
        /// No scene is loaded at first, so until a load finishes, GetActiveScene gives a scene with
        /// handle 0 and a null name. In a Unity player, some scene is always loaded and active.
        /// </summary>
        static SceneManager() => Reset(new string[0]);


        public static event UnityAction<Scene, Scene> activeSceneChanged;
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCount => s_Loaded.Count;
        public static int sceneCountInBuildSettings => s_BuildScenes.Count;

        public static Scene GetActiveScene() => new Scene(s_Active);

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.m_Data == null || !s_Loaded.Contains(scene.m_Data))
                return false;
            SceneData old = s_Active;
            s_Active = scene.m_Data;
            if (old != s_Active)
                Raise(() => activeSceneChanged?.Invoke(new Scene(old), scene));
            return true;
        }

        public static Scene GetSceneAt(int index) => new Scene(s_Loaded[index]);

        public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene(s_Loaded.Find(s => s.buildIndex == buildIndex));

        public static Scene GetSceneByName(string name) => new Scene(s_Loaded.Find(s => s.name == name));

        public static Scene GetSceneByPath(string scenePath) => new Scene(s_Loaded.Find(s => s.path == scenePath));

        public static Scene CreateScene(string sceneName) => CreateScene(sceneName, default);

        public static Scene CreateScene(string sceneName, CreateSceneParameters parameters)
        {
            var data = new SceneData { name = sceneName, path = "" };
            s_Loaded.Add(data);
            return new Scene(data);
        }

        public static void MergeScenes(Scene sourceScene, Scene destinationScene)
        {
            foreach (GameObject go in sourceScene.m_Data.roots.ToArray())
                MoveGameObjectToScene(go, destinationScene);
            Unload(sourceScene.m_Data);
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            // A child object or an invalid scene is silently ignored, whereas Unity reports an
            // error for either.
            if (go.transform.parent != null || scene.m_Data == null)
                return;
            RemoveRoot(go);
            AddRoot(go, scene.m_Data);
        }

        /// <summary>
        /// The scene is unloaded at once, and the operation returned is already complete, even when
        /// nothing was unloaded because the scene was invalid, not loaded or the only one. Unity
        /// unloads over later frames.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            if (scene.m_Data != null && s_Loaded.Contains(scene.m_Data) && s_Loaded.Count > 1)
                Unload(scene.m_Data);
            op.Complete();
            return op;
        }

        /// <summary>Loads a build-settings scene (by name or path) at the end of this frame.</summary>
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode) => Request(sceneName, mode);

        /// <summary>Loads over the next frames: progress stops at 0.9 while allowSceneActivation is false.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Request(sceneName, mode);

        private static AsyncOperation Request(string sceneName, LoadSceneMode mode)
        {
            string name = sceneName == null ? null : Path.GetFileNameWithoutExtension(sceneName);
            if (name == null || !s_BuildScenes.Contains(name))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            s_Pending.Add((name, mode, op));
            return op;
        }

        // ---- the stand-in's own (used by the player loop and the object model) ----

        internal static IReadOnlyList<string> BuildScenes => s_BuildScenes;

        internal static SceneData ActiveSceneData => s_Active ?? s_DontDestroy;

        internal static void Reset(IEnumerable<string> buildScenes)
        {
            s_BuildScenes.Clear();
            s_BuildScenes.AddRange(buildScenes);
            s_Loaded.Clear();
            s_Pending.Clear();
            s_Active = null;
            s_DontDestroy = new SceneData { name = "DontDestroyOnLoad", path = "" };
            activeSceneChanged = null;
            sceneLoaded = null;
        }

        internal static void AddRoot(GameObject go, SceneData scene)
        {
            go.m_Scene = scene;
            scene.roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            go.m_Scene?.roots.Remove(go);
            go.m_Scene = null;
        }

        internal static void MoveToDontDestroyOnLoad(GameObject root)
        {
            if (root.m_Scene == s_DontDestroy)
                return;
            RemoveRoot(root);
            AddRoot(root, s_DontDestroy);
        }

        /// <summary>Every game object of the loaded scenes and of DontDestroyOnLoad, depth first.</summary>
        internal static List<GameObject> AllGameObjects()
        {
            var all = new List<GameObject>();
            var scenes = new List<SceneData>(s_Loaded);
            if (s_DontDestroy != null)
                scenes.Add(s_DontDestroy);
            foreach (SceneData scene in scenes)
                foreach (GameObject root in scene.roots.ToArray())
                    foreach (Transform t in root.transform.SelfAndDescendants())
                        all.Add(t.gameObject);
            return all;
        }

        /// <summary>Advances the requested loads, in order; one held back by allowSceneActivation holds the rest.</summary>
        internal static void ProcessLoads()
        {
            while (s_Pending.Count > 0)
            {
                var (name, mode, op) = s_Pending[0];
                if (op.progress < 0.9f)
                {
                    op.SetProgress(0.9f);
                    if (!op.allowSceneActivation)
                        return;
                }
                if (!op.allowSceneActivation)
                    return;
                s_Pending.RemoveAt(0);
                LoadNow(name, mode);
                op.Complete();
            }
        }

        internal static void LoadNow(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (SceneData old in s_Loaded.ToArray())
                    Unload(old);
            SceneData previous = s_Active;
            SceneData data = Open(name, mode);
            Announce(previous, data, mode);
        }

        /// <summary>The scene is there (objects made from now on go in it); its load is told by Announce.</summary>
        internal static SceneData Open(string name, LoadSceneMode mode)
        {
            var data = new SceneData { name = name, path = SceneUtility.PathOf(name), buildIndex = s_BuildScenes.IndexOf(name) };
            s_Loaded.Add(data);
            Time.LevelLoadTime = Time.time;
            if (mode == LoadSceneMode.Single || s_Active == null)
                s_Active = data;
            return data;
        }

        internal static void Announce(SceneData previous, SceneData data, LoadSceneMode mode)
        {
            if (s_Active == data && previous != data)
                Raise(() => activeSceneChanged?.Invoke(new Scene(previous), new Scene(data)));
            Raise(() => sceneLoaded?.Invoke(new Scene(data), mode));
        }

        /// <summary>A handler's exception is logged and the frame goes on, as the engine does.</summary>
        private static void Raise(Action raise)
        {
            try
            {
                raise();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static void Unload(SceneData scene)
        {
            foreach (GameObject go in scene.roots.ToArray())
                Object.DestroyImmediate(go);
            s_Loaded.Remove(scene);
            if (s_Active == scene)
                s_Active = s_Loaded.Count > 0 ? s_Loaded[0] : null;
        }
    }

    public static class SceneUtility
    {
        /// <summary>
        /// Every build scene is taken to sit at Assets/Scenes/&lt;name&gt;.unity, whereas Unity
        /// gives the path that the build settings list for it.
        /// </summary>
        internal static string PathOf(string name) => $"Assets/Scenes/{name}.unity";

        internal static string NameOf(int buildIndex) =>
            buildIndex >= 0 && buildIndex < SceneManager.BuildScenes.Count ? SceneManager.BuildScenes[buildIndex] : null;

        public static string GetScenePathByBuildIndex(int buildIndex)
        {
            string name = NameOf(buildIndex);
            return name == null ? "" : PathOf(name);
        }
    }
}
