// Stand-in for the Unity engine: Instantiate's deep copy. A GameObject (or a component's
// GameObject; the game instantiates nothing else) is copied with its whole hierarchy: each
// component is a new instance of its type with the fields Unity serializes copied (public or
// [SerializeField]; primitives, strings, enums, structs, object references, arrays and List<T> of
// those, [Serializable] classes deeply). References to objects inside the copied hierarchy point
// to their copies; runtime-only state (dictionaries, delegates, UnityEvent listeners added in code)
// is not copied. The copy's scripts wake (Awake, OnEnable) before Instantiate returns when it
// lands active.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace UnityEngine
{
    public partial class Component
    {
        /// <summary>Engine-side components copy state the field copy does not reach (Instantiate).</summary>
        internal virtual void CopyTo(Component clone)
        {
        }
    }

    internal static class Cloner
    {
        private enum Kind
        {
            Skip,
            Plain,
            Reference,
            Array,
            List,
            Struct,
            Class,
        }

        private static readonly Dictionary<Type, Kind> Kinds = new Dictionary<Type, Kind>();
        private static readonly Dictionary<Type, (FieldInfo field, Kind kind)[]> Plans =
            new Dictionary<Type, (FieldInfo, Kind)[]>();

        /// <summary>
        /// Copies a GameObject or a component's GameObject (the game instantiates nothing else) under
        /// parent, at place (world) if given, else at the original's world place without a parent
        /// and at its local place with one.
        /// </summary>
        internal static Object Clone(Object original, Transform parent, (Vector3 position, Quaternion rotation)? place = null)
        {
            if ((object)original == null || original.isDestroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            var source = original is Component c ? c.gameObject : (GameObject)original;
            var sourceTransform = source.transform;
            var root = CreateTree(sourceTransform, map);
            foreach (var pair in map)
            {
                if (!(pair.Key is Component from)) continue;
                var to = (Component)pair.Value;
                CopyFields(from, to, map);
                if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
                from.CopyTo(to);
            }
            root.name = source.name + "(Clone)";

            var rootTransform = root.transform;
            rootTransform.parentInternal = parent;
            if (parent != null) parent.children.Add(rootTransform);
            else Engine.AddRoot(root);
            if (place.HasValue)
            {
                rootTransform.position = place.Value.position;
                rootTransform.rotation = place.Value.rotation;
            }
            else if (parent == null)
            {
                rootTransform.position = sourceTransform.position;
                rootTransform.rotation = sourceTransform.rotation;
            }

            if (root.activeInHierarchy) Engine.HierarchyActiveChanged(root, true);
            return original is Component ? map[original] : root;
        }

        /// <summary>Makes the objects and empty components of the copy, keeping the local TRS.</summary>
        private static GameObject CreateTree(Transform from, Dictionary<Object, Object> map)
        {
            var go = from.gameObject;
            var t = (Transform)Create(from.GetType());
            t.localPosition = from.localPosition;
            t.localRotation = from.localRotation;
            t.localScale = from.localScale;
            var clone = new GameObject(go.name, t, go.activeSelf) { layer = go.layer, tag = go.tag };
            map[go] = clone;
            map[from] = t;
            foreach (var component in go.components)
            {
                if (component.isDestroyed || component is Transform) continue;
                var copy = (Component)Create(component.GetType());
                clone.AttachComponent(copy);
                map[component] = copy;
            }
            foreach (var child in from.children)
            {
                if (child.isDestroyed) continue;
                var childClone = CreateTree(child, map).transform;
                childClone.parentInternal = t;
                t.children.Add(childClone);
            }
            return clone;
        }

        private static object Create(Type type) =>
            type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : FormatterServices.GetUninitializedObject(type);

        /// <summary>Unity serializes [Serializable] classes ten levels deep at most.</summary>
        private const int MaxDepth = 10;

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (var (field, kind) in Plan(from.GetType()))
                field.SetValue(to, Copy(field.GetValue(from), kind, field.FieldType, map, depth));
        }

        private static object Copy(object value, Kind kind, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || kind == Kind.Class && depth >= MaxDepth) return null;
            switch (kind)
            {
                case Kind.Reference:
                    return map.TryGetValue((Object)value, out var mapped) ? mapped : value;
                case Kind.Array:
                {
                    var source = (Array)value;
                    var element = type.GetElementType();
                    var elementKind = KindOf(element);
                    var array = Array.CreateInstance(element, source.Length);
                    for (int i = 0; i < source.Length; i++) array.SetValue(Copy(source.GetValue(i), elementKind, element, map, depth), i);
                    return array;
                }
                case Kind.List:
                {
                    var source = (IList)value;
                    var element = type.GetGenericArguments()[0];
                    var elementKind = KindOf(element);
                    var list = (IList)Activator.CreateInstance(type, source.Count);
                    foreach (var item in source) list.Add(Copy(item, elementKind, element, map, depth));
                    return list;
                }
                case Kind.Struct:
                {
                    object copy = RuntimeHelpers.GetObjectValue(value);
                    CopyFields(value, copy, map, depth);
                    return copy;
                }
                case Kind.Class:
                {
                    var copy = Create(value.GetType());
                    CopyFields(value, copy, map, depth + 1);
                    return copy;
                }
                default:
                    return value;
            }
        }

        /// <summary>The fields Unity serializes on this type and its base types.</summary>
        private static (FieldInfo, Kind)[] Plan(Type type)
        {
            if (Plans.TryGetValue(type, out var plan)) return plan;
            var fields = new List<(FieldInfo, Kind)>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                              BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    var kind = KindOf(f.FieldType);
                    if (kind != Kind.Skip) fields.Add((f, kind));
                }
            }
            return Plans[type] = fields.ToArray();
        }

        private static Kind KindOf(Type type)
        {
            if (Kinds.TryGetValue(type, out var kind)) return kind;
            Kinds[type] = Kind.Skip; // a type that holds itself is copied as far as it is known
            return Kinds[type] = Classify(type);
        }

        private static Kind Classify(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return Kind.Plain;
            if (typeof(Object).IsAssignableFrom(type)) return Kind.Reference;
            if (type.IsArray)
                return type.GetArrayRank() == 1 && IsElement(type.GetElementType()) ? Kind.Array : Kind.Skip;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return IsElement(type.GetGenericArguments()[0]) ? Kind.List : Kind.Skip;
            bool engineType = type.Assembly == typeof(Object).Assembly;
            if (!engineType && (!type.IsSerializable || type.Assembly == typeof(object).Assembly ||
                                (type.Namespace ?? "").StartsWith("System"))) return Kind.Skip;
            if (type.IsValueType)
            {
                foreach (var (_, k) in Plan(type))
                    if (k != Kind.Plain) return Kind.Struct;
                return Kind.Plain;
            }
            if (type.IsAbstract || type.IsInterface || typeof(Delegate).IsAssignableFrom(type)) return Kind.Skip;
            // An engine value kept as a class (AnimationCurve...) is shared, as it is never changed in place.
            return engineType && !type.IsSerializable ? Kind.Plain : Kind.Class;
        }

        private static bool IsElement(Type element) =>
            !element.IsArray && !(element.IsGenericType && element.GetGenericTypeDefinition() == typeof(List<>)) &&
            KindOf(element) != Kind.Skip;
    }
}
