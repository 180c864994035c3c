// Unity stand-in: UnityEngine.Object, the base of everything the engine owns. Behaves as Unity
// does where the game depends on it: a destroyed object compares equal to null, Destroy takes
// effect at the end of the frame, Instantiate makes a deep copy whose references inside the copied
// tree point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        string _name;

        public string name {
            get { return NameOwner()._name; }
            set { NameOwner()._name = value; }
        }

        /// <summary>A component shares its GameObject's name, as in Unity.</summary>
        Object NameOwner()
        {
            return this is Component component && component.gameObjectValue != null ? component.gameObjectValue : this;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : (other == null && destroyed);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        public static void Destroy(Object obj)
        {
            Engine.QueueDestroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject gameObject = target as GameObject ?? (target as Component)?.gameObject;
            if (gameObject == null) {
                return;
            }
            if (gameObject.transform.parentInternal != null) {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects.");
                return;
            }
            gameObject.sceneName = Engine.DONT_DESTROY_ON_LOAD;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original, null);
        }

        public static Object Instantiate(Object original)
        {
            return Instantiate(original, null);
        }

        internal static Object Instantiate(Object original, Transform parent)
        {
            if (original == null) {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceObject = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceObject == null) {
                // Only a blank instance of the type is made and just its name is set, so none of
                // the asset's data reaches the copy; Unity's Instantiate of an asset such as a
                // ScriptableObject copies its serialized fields.
                Object asset = (Object)Activator.CreateInstance(original.GetType(), true);
                asset.name = original.name + "(Clone)";
                return asset;
            }

            var copies = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(sourceObject, copies);
            copy.name = sourceObject.name + "(Clone)";
            foreach (var pair in copies) {
                if (pair.Key is Component sourceComponent && !(pair.Key is Transform)) {
                    CopySerializedFields(sourceComponent, (Component)pair.Value, copies);
                }
            }
            if (parent != null) {
                // SetParent keeps the copy's world position and recomputes its local position
                // against the parent, while Unity's Instantiate(original, parent) keeps the
                // original's local position.
                copy.transform.SetParent(parent);
            } else {
                copy.sceneName = Engine.activeScene;
                Engine.roots.Add(copy);
            }
            Engine.Activate(copy);

            if (original is Component component) {
                return copies[component];
            }
            return copy;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject root in Engine.roots.ToArray()) {
                if (root.activeSelf) {
                    // Only components are gathered, so FindObjectsOfType<GameObject>() gives an
                    // empty array here, while Unity returns the active GameObjects.
                    found.AddRange(root.GetComponentsInChildren<Component>().OfType<T>());
                }
            }
            return found.ToArray();
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(source.name, false);
            copy.isPlaceholder = source.isPlaceholder;
            copy.activeSelfValue = source.activeSelf;
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            copy.transform.CopyValuesFrom(source.transform);
            foreach (Component component in source.components) {
                if (component is Transform) {
                    continue;
                }
                Component componentCopy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(componentCopy);
                copies[component] = componentCopy;
            }
            foreach (Transform child in source.transform) {
                GameObject childCopy = CopyTree(child.gameObject, copies);
                childCopy.transform.SetParent(copy.transform);
            }
            return copy;
        }

        /// <summary>
        /// Copies what Unity serializes (public or [SerializeField] fields); references to objects
        /// inside the copied tree are pointed at their copies.
        /// </summary>
        static void CopySerializedFields(Component source, Component target, Dictionary<Object, Object> copies)
        {
            foreach (FieldInfo field in Placeholders.SerializedFields(source.GetType())) {
                field.SetValue(target, Remap(field.GetValue(source), copies));
            }
            if (source is Behaviour behaviour) {
                ((Behaviour)target).enabled = behaviour.enabled;
            }
            Placeholders.CopyStandInState(source, target, copies);
        }

        internal static object Remap(object value, Dictionary<Object, Object> copies)
        {
            if (value is Object obj) {
                return copies.TryGetValue(obj, out Object copy) ? copy : obj;
            }
            if (value is Array array) {
                Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) {
                    newArray.SetValue(Remap(array.GetValue(i), copies), i);
                }
                return newArray;
            }
            if (value is IList list && value.GetType().IsGenericType) {
                IList newList = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) {
                    newList.Add(Remap(item, copies));
                }
                return newList;
            }
            // Any other reference, such as a [Serializable] class instance, is handed over as it
            // is, so original and copy share it; Unity gives the copy its own.
            return value;
        }
    }
}
