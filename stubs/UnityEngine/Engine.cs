// Unity stand-in: the player loop. Not a Unity type: the host program and the tests drive it
// (internal, reached through InternalsVisibleTo). One frame: pending scene loads (Single destroys
// everything not kept by DontDestroyOnLoad; the scene is a root GameObject named after the scene
// with the MonoBehaviour class of that name; then sceneLoaded fires), Start for new behaviours,
// Update, LateUpdate, then the destroys asked for during the frame. 30 frames make a second. An
// exception thrown by a life-cycle method or event is logged and the frame goes on, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal const string DONT_DESTROY_ON_LOAD = "DontDestroyOnLoad";
        internal const int FRAMES_PER_SECOND = 30;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static string activeScene = "";
        internal static int frameCount;

        static readonly List<Object> _toDestroy = new List<Object>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation operation)> _toLoad = new List<(string, LoadSceneMode, AsyncOperation)>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        static bool _started;

        /// <summary>Runs the [RuntimeInitializeOnLoadMethod] methods of the loaded assemblies, once.</summary>
        internal static void Start(params Assembly[] assemblies)
        {
            if (_started) {
                return;
            }
            _started = true;
            var methods = assemblies
                .SelectMany(a => a.GetTypes())
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Select(m => (method: m, attribute: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()))
                .Where(p => p.attribute != null)
                .ToList();
            foreach (var pair in methods) {
                Guard(() => pair.method.Invoke(null, null));
            }
        }

        internal static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) {
                RunFrame();
            }
        }

        internal static void RunSeconds(float seconds)
        {
            RunFrames((int)Math.Round(seconds * FRAMES_PER_SECOND));
        }

        internal static void RunFrame()
        {
            frameCount++;
            while (_toLoad.Count > 0) {
                var load = _toLoad[0];
                _toLoad.RemoveAt(0);
                BuildScene(load.name, load.mode);
                load.operation.Complete();
            }

            List<MonoBehaviour> behaviours = LiveBehaviours();
            foreach (MonoBehaviour behaviour in behaviours) {
                if (!behaviour.started && IsLive(behaviour)) {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours) {
                if (behaviour.started && IsLive(behaviour)) {
                    Call(behaviour, "Update");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours) {
                if (behaviour.started && IsLive(behaviour)) {
                    Call(behaviour, "LateUpdate");
                }
            }
            ProcessDestroys();
            Input.EndFrame();
        }

        static bool IsLive(MonoBehaviour behaviour)
        {
            return !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        static List<MonoBehaviour> LiveBehaviours()
        {
            var found = new List<MonoBehaviour>();
            foreach (GameObject root in roots.ToArray()) {
                found.AddRange(root.GetComponentsInChildren<MonoBehaviour>());
            }
            return found.Where(b => b.awoken).ToList();
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!ReferenceEquals(obj, null) && !obj.destroyed && !_toDestroy.Contains(obj)) {
                _toDestroy.Add(obj);
            }
        }

        internal static void ProcessDestroys()
        {
            while (_toDestroy.Count > 0) {
                Object obj = _toDestroy[0];
                _toDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) {
                return;
            }
            if (obj is GameObject gameObject) {
                foreach (Transform child in gameObject.transform) {
                    DestroyNow(child.gameObject);
                }
                foreach (Component component in gameObject.components.ToArray()) {
                    DestroyComponent(component);
                }
                gameObject.destroyed = true;
                Transform parent = gameObject.transform.parentInternal;
                if (parent != null) {
                    parent.children.Remove(gameObject.transform);
                } else {
                    roots.Remove(gameObject);
                }
            } else if (obj is Transform transform) {
                DestroyNow(transform.gameObject);
            } else if (obj is Component component) {
                DestroyComponent(component);
                component.gameObject.components.Remove(component);
            } else {
                obj.destroyed = true;
            }
        }

        static void DestroyComponent(Component component)
        {
            if (component.destroyed) {
                return;
            }
            component.destroyed = true;
            if (component is MonoBehaviour behaviour && behaviour.awoken) {
                Call(behaviour, "OnDestroy");
            }
        }

        /// <summary>Awake for every component under the object that is active and not awake yet.</summary>
        internal static void Activate(GameObject gameObject)
        {
            if (!gameObject.activeInHierarchy) {
                return;
            }
            foreach (Component component in gameObject.components.ToArray()) {
                Awake(component);
            }
            foreach (Transform child in gameObject.transform) {
                Activate(child.gameObject);
            }
        }

        internal static void Awake(Component component)
        {
            if (component is MonoBehaviour behaviour && !behaviour.awoken && !behaviour.destroyed) {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
        }

        internal static void Call(MonoBehaviour behaviour, string message)
        {
            MethodInfo method = FindMethod(behaviour.GetType(), message);
            if (method != null && method.GetParameters().Length == 0) {
                Guard(() => method.Invoke(behaviour, null));
            }
        }

        /// <summary>The message as SendMessage delivers it; a text argument is converted to the parameter's type.</summary>
        internal static bool Send(MonoBehaviour behaviour, string message, object value)
        {
            MethodInfo method = FindMethod(behaviour.GetType(), message);
            if (method == null) {
                return false;
            }
            ParameterInfo[] parameters = method.GetParameters();
            object[] arguments = parameters.Length == 0 ? null : new object[] { Convert(value, parameters[0].ParameterType) };
            Guard(() => method.Invoke(behaviour, arguments));
            return true;
        }

        static object Convert(object value, Type type)
        {
            if (value is string text && type != typeof(string)) {
                return type.IsEnum ? Enum.Parse(type, text, true) : System.Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
            }
            return value;
        }

        /// <summary>The most-derived method of that name, as Unity calls only that one.</summary>
        static MethodInfo FindMethod(Type type, string name)
        {
            if (_methods.TryGetValue((type, name), out MethodInfo cached)) {
                return cached;
            }
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType) {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
            }
            _methods[(type, name)] = found;
            return found;
        }

        internal static void Guard(Action action)
        {
            try {
                action();
            } catch (TargetInvocationException exception) {
                Debug.LogException(exception.InnerException ?? exception);
            } catch (Exception exception) {
                Debug.LogException(exception);
            }
        }

        #region Scenes

        internal static AsyncOperation QueueLoad(string sceneName, LoadSceneMode mode)
        {
            var operation = new AsyncOperation();
            _toLoad.Add((sceneName, mode, operation));
            return operation;
        }

        internal static AsyncOperation Unload(string sceneName)
        {
            foreach (GameObject root in roots.Where(r => r.sceneName == sceneName).ToArray()) {
                QueueDestroy(root);
            }
            var operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }

        static void BuildScene(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single) {
                foreach (GameObject root in roots.Where(r => r.sceneName != DONT_DESTROY_ON_LOAD).ToArray()) {
                    DestroyNow(root);
                }
                activeScene = sceneName;
            }
            Type sceneType = FindSceneType(sceneName);
            if (sceneType == null) {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: no MonoBehaviour class of that name.");
                return;
            }
            var sceneRoot = new GameObject(sceneName, false);
            sceneRoot.isPlaceholder = true;
            sceneRoot.isSceneRoot = true;
            sceneRoot.sceneName = sceneName;
            roots.Add(sceneRoot);
            sceneRoot.AddComponent(sceneType, true);
            SceneManager.RaiseSceneLoaded(new Scene(sceneName), mode);
        }

        static Type FindSceneType(string sceneName)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                .FirstOrDefault(t => t.Name == sceneName && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract);
        }

        #endregion

        #region Lookups

        /// <summary>GameObject.Find: an active object by name or "a/b" path in every loaded scene.</summary>
        internal static GameObject FindActive(string path)
        {
            string[] parts = path.TrimStart('/').Split('/');
            foreach (GameObject root in roots.ToArray()) {
                if (root.activeSelf && !root.destroyed) {
                    GameObject found = FindActiveUnder(root, parts, 0, path.StartsWith("/"));
                    if (found != null) {
                        return found;
                    }
                }
            }
            return null;
        }

        static GameObject FindActiveUnder(GameObject gameObject, string[] parts, int index, bool rootOnly)
        {
            if (gameObject.name == parts[index]) {
                if (index == parts.Length - 1) {
                    return gameObject;
                }
                foreach (Transform child in gameObject.transform) {
                    if (child.gameObject.activeSelf) {
                        GameObject found = FindActiveUnder(child.gameObject, parts, index + 1, true);
                        if (found != null) {
                            return found;
                        }
                    }
                }
            }
            if (rootOnly || index > 0) {
                return null;
            }
            foreach (Transform child in gameObject.transform) {
                if (child.gameObject.activeSelf) {
                    GameObject found = FindActiveUnder(child.gameObject, parts, 0, false);
                    if (found != null) {
                        return found;
                    }
                }
            }
            return null;
        }

        /// <summary>What a scene file would have held under that name, made blank in the active scene.</summary>
        internal static GameObject MakeBlankRoot(string path)
        {
            string[] parts = path.TrimStart('/').Split('/');
            GameObject root = roots.FirstOrDefault(r => r.name == parts[0] && r.activeSelf && !r.destroyed && r.isPlaceholder);
            if (root == null) {
                root = new GameObject(parts[0]);
                root.isPlaceholder = true;
            }
            return parts.Length == 1 ? root : root.transform.Find(string.Join("/", parts.Skip(1))).gameObject;
        }

        #endregion

        /// <summary>Clears every object and pending operation (tests start each game afresh).</summary>
        internal static void Reset()
        {
            foreach (GameObject root in roots.ToArray()) {
                DestroyNow(root);
            }
            roots.Clear();
            _toDestroy.Clear();
            _toLoad.Clear();
            activeScene = "";
            _started = false;
            Input.EndFrame();
        }
    }
}
