// The stand-in's own player loop (no engine type of this name): boots the game on the stand-in for the
// Unity engine and steps frames. Used by the example host and by the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Player
    {
        private enum Phase { Fixed, Update, EndOfFrame }

        private static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<Object> s_PendingDestroy = new List<Object>();
        private static readonly List<Object> s_Assets = new List<Object>();
        private static readonly List<string> s_OpenedUrls = new List<string>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static List<(MethodInfo method, RuntimeInitializeLoadType type)> s_Initializers;
        private static GameObject s_MouseOver;
        private static float s_FixedAccumulator;
        private static int s_FixedSteps;
        private static int s_EndOfFrames;

        /// <summary>True once Application.Quit has ended the loop.</summary>
        public static bool HasQuit { get; internal set; }

        /// <summary>The URLs Application.OpenURL was asked to open, in order.</summary>
        public static IReadOnlyList<string> OpenedUrls => s_OpenedUrls;

        /// <summary>The texts GUI.Label drew in the last frame's OnGUI.</summary>
        public static IReadOnlyList<string> Labels => GUI.s_Labels;

        /// <summary>The game's data folder: the src/ folder beside the nearest src/Game.csproj above the running program.</summary>
        public static string FindDataPath()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "src", "Game.csproj")))
                    return Path.Combine(dir.FullName, "src");
            throw new DirectoryNotFoundException("No src/Game.csproj above " + AppContext.BaseDirectory);
        }

        /// <summary>
        /// Makes Resources.Load return this object for this path (an asset the host made). A game object becomes a
        /// prefab: out of the scenes, never updated; Instantiate makes the live copies. Registrations last until Reset.
        /// </summary>
        public static void Register(string resourcePath, Object asset)
        {
            if (asset is GameObject go)
            {
                SceneManager.RemoveRoot(go);
                go.m_IsPrefab = true;
            }
            Resources.Register(resourcePath, asset);
        }

        /// <summary>A new, empty prefab registered under the path; its components get no messages until copied.</summary>
        public static GameObject CreatePrefab(string resourcePath)
        {
            var go = new GameObject(resourcePath.Substring(resourcePath.LastIndexOf('/') + 1));
            Register(resourcePath, go);
            return go;
        }

        /// <summary>
        /// Starts the game afresh: every [RuntimeInitializeOnLoadMethod] of the loaded game assemblies runs in the
        /// engine's order of load types, with the first build scene loaded between BeforeSceneLoad and AfterSceneLoad.
        /// </summary>
        public static void Boot(string dataPath, string persistentDataPath, params string[] sceneNames)
        {
            ResetRuntime();
            Application.dataPath = dataPath.Replace('\\', '/');
            Application.persistentDataPath = persistentDataPath.Replace('\\', '/');
            Directory.CreateDirectory(persistentDataPath);
            SceneManager.Reset(sceneNames);
            var initializers = s_Initializers ??= Initializers();
            // Boot runs only three load types. Unity also runs AfterAssembliesLoaded and
            // BeforeSplashScreen between SubsystemRegistration and BeforeSceneLoad; methods marked
            // with those two are never invoked here.
            RunInitializers(initializers, RuntimeInitializeLoadType.SubsystemRegistration);
            SceneData first = sceneNames.Length > 0 ? SceneManager.Open(sceneNames[0], LoadSceneMode.Single) : null;
            RunInitializers(initializers, RuntimeInitializeLoadType.BeforeSceneLoad);
            if (first != null)
                SceneManager.Announce(null, first, LoadSceneMode.Single);
            RunInitializers(initializers, RuntimeInitializeLoadType.AfterSceneLoad);
        }

        /// <summary>Drops every object, scene, coroutine, registered resource and engine setting, so a test can boot afresh.</summary>
        public static void Reset()
        {
            ResetRuntime();
            Resources.Reset();
        }

        /// <summary>
        /// All but the registered resources (prefabs are assets, kept for the boot that follows). The live objects are
        /// destroyed first (OnDisable, OnDestroy), as when the player stops.
        /// </summary>
        private static void ResetRuntime()
        {
            foreach (GameObject go in SceneManager.AllGameObjects())
                if (!go.m_Destroyed && go.transform.parent is null)
                    DestroyGameObject(go);
            foreach (GameObject go in SceneManager.AllGameObjects())
                MarkDestroyed(go);
            foreach (Object asset in s_Assets)
                asset.m_Destroyed |= !Resources.IsRegistered(asset);
            s_PendingStart.Clear();
            s_Coroutines.Clear();
            s_PendingDestroy.Clear();
            s_Assets.RemoveAll(asset => asset.m_Destroyed);
            s_OpenedUrls.Clear();
            s_FixedAccumulator = 0f;
            s_MouseOver = null;
            s_FixedSteps = s_EndOfFrames = 0;
            HasQuit = false;
            Time.Reset();
            Application.Reset();
            Resources.ResetLoaded();
            Screen.Reset();
            SceneManager.Reset(new string[0]);
        }

        /// <summary>One frame: FixedUpdate steps, Start, mouse events, Update, coroutines, LateUpdate, OnGUI, end of frame, destroys, scene loads.</summary>
        public static void Step(float deltaTime)
        {
            if (HasQuit)
                return;
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            Time.unscaledTime += deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            RunStarts();
            // The frame's scaled delta is used whole, unlike Unity, which caps it at
            // Time.maximumDeltaTime. So Step(1f) with a fixedDeltaTime of 0.25 runs FixedUpdate
            // four times before Update.
            s_FixedAccumulator += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            while (s_FixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                Time.fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                s_FixedSteps++;
                Resume(Phase.Fixed);
            }
            Time.deltaTime = frameDelta;
            RunStarts();
            SendMouseEvents();
            Broadcast("Update");
            Resume(Phase.Update);
            Broadcast("LateUpdate");
            GUI.s_Labels.Clear();
            // OnGUI is broadcast once per frame, so Labels holds exactly one pass. Unity calls
            // OnGUI at least twice a frame, once for each GUI event such as Layout and Repaint.
            Broadcast("OnGUI");
            s_EndOfFrames++;
            Resume(Phase.EndOfFrame);
            // Queued destroys run here, after LateUpdate, OnGUI and the end-of-frame coroutines.
            // An object destroyed in Update therefore still gets LateUpdate and OnGUI in this
            // frame. Unity carries out Destroy after the Update loop and before rendering.
            ProcessDestroys();
            SceneManager.ProcessLoads();
        }

        /// <summary>Steps frames of <paramref name="deltaTime"/> until <paramref name="seconds"/> of unscaled time have passed.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            for (float t = 0f; t < seconds && !HasQuit; t += deltaTime)
                Step(deltaTime);
        }

        // ---- messages ----

        private static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            if (s_Methods.TryGetValue((type, name, argCount), out MethodInfo found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argCount)
                    {
                        found = m;
                        break;
                    }
                if (found != null)
                    break;
            }
            s_Methods[(type, name, argCount)] = found;
            return found;
        }

        /// <summary>Calls a message (public or private) if the object's class has it; an exception is logged, as the engine does.</summary>
        internal static object SendMessage(Object target, string name, params object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), name, args.Length);
            if (m == null)
                return null;
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        private static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in SceneManager.AllGameObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.m_Components)
                        if (c is MonoBehaviour mb)
                            list.Add(mb);
            return list;
        }

        private static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.m_Started && mb.isActiveAndEnabled && FindMethod(mb.GetType(), message, 0) != null)
                    SendMessage(mb, message);
        }

        private static void RunStarts()
        {
            while (s_PendingStart.Count > 0)
            {
                MonoBehaviour mb = s_PendingStart[0];
                s_PendingStart.RemoveAt(0);
                if (mb.m_Started || !mb.isActiveAndEnabled)
                    continue;
                mb.m_Started = true;
                if (SendMessage(mb, "Start") is IEnumerator routine)
                    StartCoroutine(mb, routine);
            }
        }

        // ---- mouse events ----

        /// <summary>
        /// OnMouseOver each frame the mouse is over an object's collider, OnMouseExit when it leaves, OnMouseDown when
        /// the left button goes down over it. The mouse is the Input System's; the object is the nearest box collider
        /// on the ray through it from Camera.main, else a 2D collider that holds the point.
        /// </summary>
        private static void SendMouseEvents()
        {
            InputSystem.Mouse mouse = InputSystem.Mouse.current;
            Camera cam = Camera.main;
            if (mouse == null)
                return;
            GameObject hit = cam == null ? null : MouseHit(cam, mouse.position.ReadValue());
            if (s_MouseOver != hit && s_MouseOver)
                SendToBehaviours(s_MouseOver, "OnMouseExit");
            s_MouseOver = hit;
            // Only OnMouseExit, OnMouseOver and OnMouseDown are sent. Unity also sends
            // OnMouseEnter, OnMouseUp, OnMouseDrag and OnMouseUpAsButton.
            if (hit)
            {
                SendToBehaviours(hit, "OnMouseOver");
                if (mouse.leftButton.wasPressedThisFrame)
                    SendToBehaviours(hit, "OnMouseDown");
            }
        }

        private static GameObject MouseHit(Camera cam, Vector2 screenPosition)
        {
            Vector3 world = cam.ScreenToWorldPoint(screenPosition);
            // The ray starts at the mouse's world x and y, at the camera's depth, and runs along
            // the camera's forward axis, so every pixel gets a parallel ray. Unity uses the
            // camera's ScreenPointToRay, which fans out from a perspective camera.
            Vector3 origin = new Vector3(world.x, world.y, cam.transform.position.z);
            if (Physics.Raycast(origin, cam.transform.forward, out RaycastHit hit, float.PositiveInfinity))
                return hit.collider.gameObject;
            foreach (Collider2D collider in Object.FindObjectsOfType<Collider2D>())
                if (collider.enabled && collider.gameObject.layer != 2 && collider.OverlapsCircle(world, 0f))
                    return collider.gameObject;
            return null;
        }

        private static void SendToBehaviours(GameObject go, string message)
        {
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed)
                    SendMessage(mb, message);
        }

        // ---- lifecycle ----

        internal static void Activate(GameObject go)
        {
            if (go.transform.root.gameObject.m_IsPrefab)
                return;
            foreach (Transform t in go.transform.SelfAndDescendants())
                foreach (Component c in t.gameObject.m_Components.ToArray())
                    Activate(c);
        }

        internal static void Activate(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.m_Destroyed || !mb.gameObject.activeInHierarchy || mb.transform.root.gameObject.m_IsPrefab)
                return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                SendMessage(mb, "Awake");
            }
            if (mb.isActiveAndEnabled && !mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = true;
                SendMessage(mb, "OnEnable");
                if (!mb.m_Started)
                    s_PendingStart.Add(mb);
            }
        }

        /// <summary>OnDisable (and the end of its coroutines) for each behaviour below <paramref name="go"/> that is no longer active.</summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (Transform t in go.transform.SelfAndDescendants())
                foreach (Component c in t.gameObject.m_Components.ToArray())
                    if (c is MonoBehaviour mb && !mb.gameObject.activeInHierarchy)
                    {
                        StopCoroutines(mb);
                        Disable(mb);
                    }
        }

        private static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_OnEnableCalled)
                return;
            mb.m_OnEnableCalled = false;
            SendMessage(mb, "OnDisable");
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.enabled)
                Activate(mb);
            else
                Disable(mb);
        }

        internal static void ScheduleDestroy(Object obj) => s_PendingDestroy.Add(obj);

        private static void ProcessDestroys()
        {
            while (s_PendingDestroy.Count > 0)
            {
                Object obj = s_PendingDestroy[0];
                s_PendingDestroy.RemoveAt(0);
                Object.DestroyImmediate(obj);
            }
        }

        internal static void DestroyGameObject(GameObject go)
        {
            var tree = new List<Transform>(go.transform.SelfAndDescendants());
            foreach (Transform t in tree)
                foreach (Component c in t.gameObject.m_Components.ToArray())
                    if (c is MonoBehaviour mb)
                    {
                        StopCoroutines(mb);
                        Disable(mb);
                    }
            foreach (Transform t in tree)
                foreach (Component c in t.gameObject.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_Awoken)
                        SendMessage(mb, "OnDestroy");
            if (go.transform.parent is null)
                SceneManager.RemoveRoot(go);
            else
                go.transform.parent.m_Children.Remove(go.transform);
            foreach (Transform t in tree)
            {
                foreach (Component c in t.gameObject.m_Components)
                    c.m_Destroyed = true;
                t.gameObject.m_Destroyed = true;
            }
        }

        internal static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb);
                Disable(mb);
                if (mb.m_Awoken)
                    SendMessage(mb, "OnDestroy");
            }
            c.gameObject.m_Components.Remove(c);
            c.m_Destroyed = true;
        }

        private static void MarkDestroyed(GameObject go)
        {
            foreach (Component c in go.m_Components)
                c.m_Destroyed = true;
            go.m_Destroyed = true;
        }

        /// <summary>Keeps an object that lives outside the scenes (an asset) findable by FindObjectsOfType.</summary>
        internal static void Remember(Object asset) => s_Assets.Add(asset);

        internal static void Forget(Object asset) => s_Assets.Remove(asset);

        internal static IEnumerable<Object> LiveAssets() => s_Assets.ToArray();

        internal static void OpenURL(string url) => s_OpenedUrls.Add(url);

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (c.m_Owner == owner && routine != null && c == routine)
                    Finish(c);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (ReferenceEquals(c.m_Owner, owner))
                    Finish(c);
        }

        private static void Finish(Coroutine c)
        {
            c.m_Done = true;
            s_Coroutines.Remove(c);
        }

        /// <summary>Runs a coroutine until it yields something to wait for, or ends.</summary>
        private static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                if (c.m_Stack.Count == 0)
                {
                    Finish(c);
                    foreach (Coroutine waiter in s_Coroutines.ToArray())
                        if (waiter.m_Waiting == c && waiter.m_Owner)
                        {
                            waiter.m_Waiting = null;
                            Advance(waiter);
                        }
                    return;
                }
                IEnumerator top = c.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.m_Done)
                    return;
                if (!more)
                {
                    c.m_Stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    c.m_Stack.Push(nested);
                    continue;
                }
                c.m_Waiting = yielded;
                c.m_WaitFrame = Time.frameCount;
                c.m_WaitTick = yielded is WaitForFixedUpdate ? s_FixedSteps : s_EndOfFrames;
                if (yielded is WaitForSeconds w)
                    c.m_WaitUntil = Time.time + w.m_Seconds;
                return;
            }
        }

        private static bool Ready(Coroutine c, Phase phase)
        {
            switch (c.m_Waiting)
            {
                case WaitForFixedUpdate _:
                    return phase == Phase.Fixed && s_FixedSteps > c.m_WaitTick;
                case WaitForEndOfFrame _:
                    return phase == Phase.EndOfFrame && s_EndOfFrames > c.m_WaitTick;
                case WaitForSeconds _:
                    return phase == Phase.Update && Time.frameCount > c.m_WaitFrame && Time.time >= c.m_WaitUntil;
                case Coroutine other:
                    return phase == Phase.Update && other.m_Done;
                case AsyncOperation op:
                    return phase == Phase.Update && op.isDone;
                default:
                    return phase == Phase.Update && Time.frameCount > c.m_WaitFrame;
            }
        }

        private static void Resume(Phase phase)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done || !Ready(c, phase))
                    continue;
                if (!c.m_Owner || !c.m_Owner.gameObject.activeInHierarchy)
                {
                    Finish(c);
                    continue;
                }
                c.m_Waiting = null;
                Advance(c);
            }
        }

        // ---- start-up hooks ----

        private static List<(MethodInfo method, RuntimeInitializeLoadType type)> Initializers()
        {
            var list = new List<(MethodInfo, RuntimeInitializeLoadType)>();
            foreach (Assembly asm in GameAssemblies())
            {
                Type[] types;
                try
                {
                    types = asm.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = Array.FindAll(e.Types, t => t != null);
                }
                foreach (Type t in types)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() is RuntimeInitializeOnLoadMethodAttribute a)
                            list.Add((m, a.loadType));
            }
            return list;
        }

        private static void RunInitializers(List<(MethodInfo method, RuntimeInitializeLoadType type)> all, RuntimeInitializeLoadType type)
        {
            foreach (var (method, t) in all)
            {
                if (t != type)
                    continue;
                try
                {
                    method.Invoke(null, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
        }

        /// <summary>The assemblies beside the program (and those loaded) that are built against this stand-in.</summary>
        private static List<Assembly> GameAssemblies()
        {
            string stubs = typeof(Player).Assembly.GetName().Name;
            var byName = new SortedDictionary<string, Assembly>();
            foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                try
                {
                    using var stream = File.OpenRead(file);
                    using var pe = new PEReader(stream);
                    if (!pe.HasMetadata)
                        continue;
                    MetadataReader md = pe.GetMetadataReader();
                    foreach (AssemblyReferenceHandle h in md.AssemblyReferences)
                        if (md.GetString(md.GetAssemblyReference(h).Name) == stubs)
                        {
                            AssemblyName name = AssemblyName.GetAssemblyName(file);
                            byName[name.Name] = Assembly.Load(name);
                            break;
                        }
                }
                catch (BadImageFormatException)
                {
                }
            }
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                foreach (AssemblyName r in asm.GetReferencedAssemblies())
                    if (r.Name == stubs)
                        byName[asm.GetName().Name] = asm;
            return new List<Assembly>(byName.Values);
        }
    }
}
