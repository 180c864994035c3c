// Unity stand-in: GameObject, a named holder of components in a transform hierarchy. Life-cycle
// messages follow Unity: Awake when a component is added to an active object or its object first
// becomes active. A placeholder (an object a scene file would hold, built blank by the stand-in)
// answers lookups that find nothing with a blank component or child.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool isPlaceholder;
        internal bool isSceneRoot;
        internal string sceneName;

        public Transform transform { get; private set; }

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool addToScene)
        {
            this.name = name;
            transform = new RectTransform();
            Attach(transform);
            if (addToScene) {
                sceneName = Engine.activeScene;
                Engine.roots.Add(this);
            }
        }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy {
            get {
                if (destroyed || !activeSelfValue) {
                    return false;
                }
                Transform parent = transform.parentInternal;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) {
                return;
            }
            activeSelfValue = value;
            if (value) {
                Engine.Activate(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T), false);
        }

        internal Component AddComponent(Type componentType, bool blank)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true)) {
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 }) {
                    if (required != null && GetComponentExact(required) == null) {
                        AddComponent(required, blank);
                    }
                }
            }
            if (typeof(Transform).IsAssignableFrom(componentType)) {
                return transform;
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            Attach(component);
            if (blank) {
                Placeholders.Fill(component);
            }
            if (activeInHierarchy) {
                Engine.Awake(component);
            }
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        Component GetComponentExact(Type type)
        {
            return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            Component found = GetComponentExact(type);
            if (found == null && isPlaceholder && Placeholders.CanMake(type)) {
                found = AddComponent(type, true);
            }
            return found;
        }

        public Component GetComponent(string type)
        {
            return components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed);
        }

        public T GetComponentInChildren<T>()
        {
            return (T)(object)GetComponentInChildren(typeof(T), false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        internal Component GetComponentInChildren(Type type, bool includeInactive)
        {
            Component found = FindInChildren(type, includeInactive);
            if (found == null && isPlaceholder && Placeholders.CanMake(type)) {
                found = AddComponent(type, true);
            }
            return found;
        }

        Component FindInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) {
                return null;
            }
            Component found = GetComponentExact(type);
            if (found != null) {
                return found;
            }
            foreach (Transform child in transform) {
                found = child.gameObject.FindInChildren(type, includeInactive);
                if (found != null) {
                    return found;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) {
                return;
            }
            found.AddRange(components.Where(c => !c.destroyed).OfType<T>());
            foreach (Transform child in transform) {
                child.gameObject.CollectInChildren(found, includeInactive);
            }
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null);
        }

        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            foreach (Component component in components.ToArray()) {
                if (component is MonoBehaviour behaviour && Engine.Send(behaviour, methodName, value)) {
                    received = true;
                }
            }
            if (!received) {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public static GameObject Find(string name)
        {
            GameObject found = Engine.FindActive(name);
            if (found == null) {
                found = Engine.MakeBlankRoot(name);
            }
            return found;
        }
    }
}
