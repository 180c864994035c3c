// Unity stand-in: blank placeholders for what a scene file would hold. Not a Unity type. Every
// serialized field (public, or [SerializeField]) of a component that the stand-in builds gets what
// Unity would deserialize, blank: a GameObject or Component reference a new child object named
// after the field (carrying that component), an asset reference a blank asset named after the
// field, arrays and lists empty, strings empty, [Serializable] classes and events new; the stand-in's
// own components get blank assets (an Image's sprite, a text's font).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Placeholders
    {
        const int MAX_DEPTH = 8;

        static readonly Assembly _standIn = typeof(Placeholders).Assembly;

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t.Assembly != _standIn; t = t.BaseType) {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    bool serialized = field.IsPublic ? !field.IsNotSerialized : field.IsDefined(typeof(SerializeField), true);
                    if (serialized && !field.IsInitOnly) {
                        yield return field;
                    }
                }
            }
        }

        internal static bool CanMake(Type type)
        {
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters;
        }

        internal static GameObject MakeChild(GameObject parent, string name)
        {
            var child = new GameObject(name, false);
            child.isPlaceholder = true;
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        internal static void Fill(Component component)
        {
            int depth = 0;
            for (Transform t = component.transform; t.parentInternal != null; t = t.parentInternal) {
                depth++;
            }
            foreach (FieldInfo field in SerializedFields(component.GetType())) {
                object value = field.GetValue(component);
                object blank = Blank(field.FieldType, field.Name, component.gameObject, depth);
                if (blank != null && (value == null || (value is Object obj && obj == null))) {
                    field.SetValue(component, blank);
                }
            }
            // The stand-in's own components keep their assets (an Image's sprite) in properties.
            if (component.GetType().Assembly == _standIn) {
                foreach (PropertyInfo property in component.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)) {
                    Type type = property.PropertyType;
                    if (property.CanWrite && typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type)
                        && type != typeof(GameObject) && property.GetValue(component) == null) {
                        property.SetValue(component, Blank(type, property.Name, component.gameObject, depth));
                    }
                }
            }
        }

        static object Blank(Type type, string name, GameObject owner, int depth)
        {
            if (type == typeof(string)) {
                return "";
            }
            if (type == typeof(GameObject)) {
                return depth < MAX_DEPTH ? MakeChild(owner, name) : null;
            }
            if (typeof(Component).IsAssignableFrom(type)) {
                if (!CanMake(type) || depth >= MAX_DEPTH) {
                    return null;
                }
                return MakeChild(owner, name).GetComponent(type);
            }
            if (typeof(Object).IsAssignableFrom(type)) {
                if (type.IsAbstract) {
                    return null;
                }
                var asset = (Object)Activator.CreateInstance(type, true);
                asset.name = name;
                return asset;
            }
            if (type.IsArray) {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
                return Activator.CreateInstance(type);
            }
            bool serializable = type.IsDefined(typeof(SerializableAttribute), false) || typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(type);
            if (type.IsClass && !type.IsAbstract && serializable && type.GetConstructor(Type.EmptyTypes) != null) {
                return Activator.CreateInstance(type);
            }
            return null;
        }

        /// <summary>
        /// Instantiate's copy of a stand-in component's own state (an Image's sprite, a text's
        /// text); listeners added at run time are not copied, as in Unity.
        /// </summary>
        internal static void CopyStandInState(Component source, Component target, Dictionary<Object, Object> copies)
        {
            for (Type t = source.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
                if (t.Assembly != _standIn) {
                    continue;
                }
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    object value = field.GetValue(source);
                    if (value is UnityEngine.Events.UnityEventBase) {
                        value = Activator.CreateInstance(value.GetType());
                    }
                    field.SetValue(target, Object.Remap(value, copies));
                }
            }
        }
    }
}
