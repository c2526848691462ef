// Stand-in for Unity (not the engine): the player loop, life cycle, coroutines, scenes, prefabs and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>What the Unity player does for the game; the host and the tests drive it.</summary>
    public static class Engine
    {
        /// <summary>
        /// Every frame advances time by exactly this step, whereas Unity's deltaTime follows real
        /// frame time.
        /// </summary>
        internal static float FrameStep = 1f / 60f;
        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object target, float at)> pendingDestroy = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static List<GameObject> held = new List<GameObject>();
        static int holdDepth;
        static bool buildingPrefab;
        static string pendingScene;
        static AsyncOperation pendingAsync;
        internal static SceneData activeScene = new SceneData("");
        internal static SceneData dontDestroyScene = new SceneData("DontDestroyOnLoad");

        public static bool QuitRequested { get; internal set; }
        public static List<string> GuiTexts { get; } = new List<string>();
        public static event Action<string> Logged;

        /// <summary>Starts the game anew: no objects, fresh time, PlayerPrefs read back, then the
        /// [RuntimeInitializeOnLoadMethod] methods in Unity's order.</summary>
        public static void Boot(params Assembly[] gameAssemblies)
        {
            foreach (var go in objects.Where(o => Object.Alive(o) && o.transform.parent == null).ToArray()) DestroyNow(go);
            objects.Clear(); coroutines.Clear(); pendingDestroy.Clear(); sceneBuilders.Clear(); held.Clear();
            holdDepth = 0; buildingPrefab = false; pendingScene = null; pendingAsync = null;
            activeScene = new SceneData("");
            dontDestroyScene = new SceneData("DontDestroyOnLoad");
            Time.Reset();
            Cursor.lockState = CursorLockMode.None; Cursor.visible = true;
            AudioListener.pause = false;
            InputSystem.InputSystem.Reset();
            Random.Reset();
            QuitRequested = false;
            GuiTexts.Clear();
            SceneManager.ClearHandlers();
            PlayerPrefs.Reload();
            var initializers = gameAssemblies.SelectMany(a => a.GetTypes())
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Select(m => (method: m, attribute: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()))
                .Where(x => x.attribute != null).ToList();
            // Only these two load types run, both before any scene exists. Unity also has
            // AfterAssembliesLoaded, BeforeSplashScreen and the default AfterSceneLoad.
            foreach (var loadType in new[] { RuntimeInitializeLoadType.SubsystemRegistration, RuntimeInitializeLoadType.BeforeSceneLoad })
                foreach (var initializer in initializers.Where(x => x.attribute.loadType == loadType))
                    Guard(() => initializer.method.Invoke(null, null));
        }

        public static void RegisterScene(string name, Action build) => sceneBuilders[name] = build;

        /// <summary>Builds a prefab asset: its objects belong to no scene and never get life cycle calls.</summary>
        public static GameObject BuildPrefab(Func<GameObject> build)
        {
            buildingPrefab = true; holdDepth++;
            try { return build(); }
            finally { buildingPrefab = false; holdDepth--; }
        }

        /// <summary>Sets a serialized field by name, as Unity's deserializer does.</summary>
        public static void SetField(object target, string fieldName, object value)
        {
            FieldInfo field = null;
            for (var type = target.GetType(); type != null && field == null; type = type.BaseType)
                field = type.GetField(fieldName, AnyInstance | BindingFlags.DeclaredOnly);
            if (field == null) throw new ArgumentException($"{target.GetType().Name} has no field {fieldName}");
            if (value != null && !field.FieldType.IsInstanceOfType(value))
                value = field.FieldType.IsEnum ? Enum.ToObject(field.FieldType, value) : Convert.ChangeType(value, field.FieldType);
            field.SetValue(target, value);
        }

        public static void Wait(float seconds) => Step((int)Math.Ceiling(seconds / FrameStep - 1e-4));

        public static void Step(int frames = 1)
        {
            for (var i = 0; i < frames; i++) Frame();
        }

        static void Frame()
        {
            Time.Advance(FrameStep);
            InputSystem.InputSystem.FrameUpdate();
            Physics.FrameUpdate();
            var behaviours = FindAll<Behaviour>();
            foreach (var b in behaviours)
            {
                if (!b.isActiveAndEnabled || b.started) continue;
                b.started = true;
                if (Call(b, "Start") is IEnumerator routine && b is MonoBehaviour mono) StartCoroutine(mono, routine);
            }
            foreach (var b in behaviours)
                if (b.isActiveAndEnabled && b.started) Call(b, "Update");
            RunCoroutines();
            foreach (var b in FindAll<Behaviour>())
                if (b.isActiveAndEnabled && b.started) Call(b, "LateUpdate");
            Playables.PlayableGraph.FrameUpdate();
            GuiTexts.Clear();
            foreach (var b in FindAll<Behaviour>())
                if (b.isActiveAndEnabled) Call(b, "OnGUI");
            EndOfFrame();
        }

        static void EndOfFrame()
        {
            for (var due = DueDestroys(); due.Count > 0; due = DueDestroys())
                foreach (var target in due) DestroyNow(target);
            if (pendingScene != null)
            {
                var name = pendingScene;
                pendingScene = null;
                LoadNow(name);
            }
            else if (pendingAsync != null)
            {
                var operation = pendingAsync;
                // Progress jumps to 0.9 after one frame and the scene loads on the next. Unity
                // loads over as many frames as the data takes.
                if (operation.progress < .9f) operation.progress = .9f;
                else if (operation.allowSceneActivation)
                {
                    pendingAsync = null;
                    LoadNow(operation.sceneName);
                    operation.progress = 1f;
                    operation.isDone = true;
                }
            }
        }

        static List<Object> DueDestroys()
        {
            var due = pendingDestroy.Where(p => p.at <= Time.time).Select(p => p.target).ToList();
            pendingDestroy.RemoveAll(p => p.at <= Time.time);
            return due.Where(Object.Alive).ToList();
        }

        // ---- scenes ----

        internal static bool HasScene(string name)
        {
            if (sceneBuilders.ContainsKey(name)) return true;
            Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings.");
            return false;
        }

        internal static void RequestLoad(string name) { if (HasScene(name)) pendingScene = name; }

        internal static AsyncOperation RequestLoadAsync(string name)
        {
            if (!HasScene(name)) return null;
            return pendingAsync = new AsyncOperation { sceneName = name, allowSceneActivation = true };
        }

        static void LoadNow(string name)
        {
            foreach (var go in Roots(activeScene)) DestroyNow(go);
            activeScene.loaded = false;
            activeScene = new SceneData(name);
            held = new List<GameObject>();
            holdDepth++;
            try { Guard(() => sceneBuilders[name]()); }
            finally { holdDepth--; }
            AwakenAll(held);
            SceneManager.RaiseSceneLoaded(new Scene(activeScene));
        }

        internal static GameObject[] Roots(SceneData scene)
            => objects.Where(o => Object.Alive(o) && o.sceneData == scene && o.transform.parent == null).ToArray();

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (Object.Alive(go) && !go.isPrefab) MoveToScene(go.transform.root.gameObject, dontDestroyScene);
        }

        internal static void MoveToScene(GameObject go, SceneData scene)
        {
            if (go.isPrefab) return;
            foreach (var t in go.transform.SelfAndDescendants()) t.gameObject.sceneData = scene;
        }

        // ---- objects and life cycle ----

        internal static void Register(GameObject go, bool rectTransform)
        {
            var transform = rectTransform ? new RectTransform() : new Transform();
            transform.go = go;
            transform.awoken = true;
            go.components.Add(transform);
            if (buildingPrefab) { go.isPrefab = true; return; }
            go.sceneData = activeScene;
            objects.Add(go);
            if (holdDepth > 0) held.Add(go);
        }

        internal static IEnumerable<GameObject> LiveObjects() => objects.Where(o => Object.Alive(o) && o.sceneData != null && o.sceneData.loaded).ToList();

        internal static List<T> FindAll<T>()
        {
            var found = new List<T>();
            foreach (var go in LiveObjects())
                if (go.activeInHierarchy)
                    foreach (var component in go.components)
                        if (component is T match && Object.Alive(component)) found.Add(match);
            return found;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            foreach (var require in type.GetCustomAttributes<RequireComponent>(true))
                foreach (var needed in require.Types)
                    if (!needed.IsAbstract && !typeof(Transform).IsAssignableFrom(needed) && go.GetComponent(needed) == null)
                        AddComponent(go, needed);
            var component = (Component)Activator.CreateInstance(type, true);
            component.go = go;
            go.components.Add(component);
            if (!go.isPrefab && holdDepth == 0 && go.activeInHierarchy) Awaken(component);
            return component;
        }

        static void AwakenAll(List<GameObject> list)
        {
            foreach (var go in list)
                if (Object.Alive(go) && go.activeInHierarchy)
                    foreach (var component in go.components.ToArray()) Awaken(component);
        }

        static void Awaken(Component component)
        {
            if (component.awoken || !Object.Alive(component)) return;
            component.awoken = true;
            if (!(component is Behaviour b)) return;
            Call(b, "Awake");
            if (Object.Alive(b) && b.enabled_ && !b.enableCalled && b.go.activeInHierarchy)
            {
                b.enableCalled = true;
                Call(b, "OnEnable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (go.isPrefab || holdDepth > 0) return;
            foreach (var t in go.transform.SelfAndDescendants())
            {
                if (t.gameObject.activeInHierarchy != active) continue;
                foreach (var component in t.gameObject.components.ToArray())
                {
                    if (active && !component.awoken) Awaken(component);
                    else if (component is Behaviour b && Object.Alive(b)) EnableChanged(b, active && b.enabled_);
                }
            }
        }

        internal static void EnableChanged(Behaviour b, bool enabled)
        {
            if (enabled == b.enableCalled) return;
            b.enableCalled = enabled;
            Call(b, enabled ? "OnEnable" : "OnDisable");
        }

        internal static void Destroy(Object target, float delay)
        {
            if (!Object.Alive(target)) return;
            if (target is GameObject go && go.isPrefab || target is Component c && c.go.isPrefab) return;
            pendingDestroy.Add((target, delay > 0f ? Time.time + delay : float.NegativeInfinity));
        }

        static void DestroyNow(Object target)
        {
            if (!Object.Alive(target)) return;
            if (target is GameObject go)
            {
                var all = go.transform.SelfAndDescendants().Select(t => t.gameObject).ToList();
                foreach (var b in all.SelectMany(o => o.components).OfType<Behaviour>().ToArray()) EnableChanged(b, false);
                foreach (var component in all.SelectMany(o => o.components).ToArray())
                    if (component.awoken && component is Behaviour b && !component.destroyed) Call(b, "OnDestroy");
                foreach (var o in all)
                {
                    foreach (var component in o.components) component.destroyed = true;
                    o.destroyed = true;
                }
                go.transform.parent_?.children.Remove(go.transform);
                objects.RemoveAll(o => o.destroyed);
            }
            else if (target is Component component)
            {
                if (component is Behaviour b)
                {
                    EnableChanged(b, false);
                    if (b.awoken) Call(b, "OnDestroy");
                }
                component.destroyed = true;
                component.go.components.Remove(component);
            }
            else target.destroyed = true;
        }

        internal static object Call(Behaviour target, string name)
        {
            var key = (target.GetType(), name);
            if (!methods.TryGetValue(key, out var method))
            {
                for (var type = target.GetType(); type != null && method == null; type = type.BaseType)
                    method = type.GetMethod(name, AnyInstance | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = method;
            }
            if (method == null) return null;
            object result = null;
            Guard(() => result = method.Invoke(target, null));
            return result;
        }

        /// <summary>Calls a message on every Behaviour of the object that declares it, choosing the
        /// overload that takes the argument (SendMessage, trigger and collision messages).</summary>
        internal static void Send(GameObject target, string name, object arg)
        {
            if (!Object.Alive(target)) return;
            foreach (var b in target.components.OfType<Behaviour>().ToArray())
            {
                MethodInfo method = null;
                for (var type = b.GetType(); type != null && method == null; type = type.BaseType)
                    method = type.GetMethods(AnyInstance | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == name &&
                        m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(arg));
                // Only a method with one parameter that fits the argument is called. Unity's
                // SendMessage and collision messages also call a parameterless method of that
                // name.
                if (method != null && Object.Alive(b)) Guard(() => method.Invoke(b, new[] { arg }));
            }
        }

        static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Log("exception", e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
            }
        }

        internal static void Log(string level, string message)
        {
            var line = $"[{level}] {message}";
            Console.WriteLine(line);
            Logged?.Invoke(line);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        static void RunCoroutines()
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (!Object.Alive(c.owner) || !c.owner.gameObject.activeInHierarchy) c.done = true;
                else if (Ready(c)) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static bool Ready(Coroutine c) => c.waitingOn switch
        {
            WaitForSeconds _ => Time.time >= c.resumeAt,
            Coroutine inner => inner.done,
            AsyncOperation operation => operation.isDone,
            _ => Time.frameCount >= c.resumeFrame
        };

        static void Advance(Coroutine c)
        {
            bool more = false;
            Guard(() => more = c.routine.MoveNext());
            if (!more) { c.done = true; return; }
            c.waitingOn = c.routine.Current;
            c.resumeFrame = Time.frameCount + 1;
            if (c.waitingOn is WaitForSeconds wait) c.resumeAt = Time.time + wait.seconds;
            else if (c.waitingOn is IEnumerator nested) c.waitingOn = StartCoroutine(c.owner, nested);
        }

        // ---- Instantiate ----

        internal static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var source = original as GameObject ?? (original as Component)?.gameObject
                ?? throw new ArgumentException("Instantiate takes a GameObject or a component");
            var map = new Dictionary<Object, Object>();
            var created = new List<GameObject>();
            var savedHeld = held;
            held = created;
            holdDepth++;
            GameObject clone;
            try { clone = CloneTree(source, null, map); }
            finally { holdDepth--; held = savedHeld; }
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            clone.name = source.name + "(Clone)";
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            AwakenAll(created);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var from = source.transform;
            var go = from is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            go.tag = source.tag;
            go.activeSelf_ = source.activeSelf_;
            var to = go.transform;
            map[source] = go;
            map[from] = to;
            to.localPosition = from.localPosition; to.localRotation = from.localRotation; to.localScale = from.localScale;
            if (from is RectTransform rectFrom && to is RectTransform rectTo)
            {
                rectTo.anchorMin = rectFrom.anchorMin; rectTo.anchorMax = rectFrom.anchorMax; rectTo.pivot = rectFrom.pivot;
                rectTo.anchoredPosition = rectFrom.anchoredPosition; rectTo.sizeDelta = rectFrom.sizeDelta;
            }
            if (parent != null) { to.parent_ = parent; parent.children.Add(to); }
            foreach (var component in source.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.go = go;
                go.components.Add(copy);
                map[component] = copy;
            }
            foreach (var child in from.children) CloneTree(child.gameObject, to, map);
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabled_ = b.enabled_;
            for (var type = from.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
            {
                bool standIn = type.Assembly == typeof(Engine).Assembly;
                foreach (var field in type.GetFields(AnyInstance | BindingFlags.DeclaredOnly))
                {
                    if (field.IsDefined(typeof(NonSerializedAttribute)) || field.IsInitOnly && !standIn) continue;
                    if (!standIn && !field.IsPublic && !field.IsDefined(typeof(SerializeField))) continue;
                    // Values are copied by reference, so lists, non-Object arrays and serializable
                    // class instances are shared between original and clone. Only direct Object
                    // references and Object arrays are remapped to the copies. Unity's Instantiate
                    // copies such serialized data and also remaps Objects inside lists.
                    field.SetValue(to, Remap(field.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out var mapped)) return mapped;
            if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            return value;
        }
    }
}
