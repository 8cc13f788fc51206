// Stand-in for Unity's Instantiate: copies a hierarchy and its components the way Unity's serializer does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(ScriptableObject), typeof(object) };

        internal static Object Clone(Object original, Transform parent, bool setPose, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (!(original is GameObject) && !(original is Component))
            {
                object copy = Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, map);
                ((Object)copy).name = original.name + "(Clone)";
                return (Object)copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var pairs = new List<(Component from, Component to)>();
            GameObject root = CloneTree(source, true, map, pairs);
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            root.name = source.name + "(Clone)";
            if (parent) root.transform.SetParent(parent, false);
            if (setPose)
            {
                root.transform.position = position;
                root.transform.rotation = rotation;
            }
            if (source.activeSelf) root.SetActive(true);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, bool isRoot, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var copy = new GameObject(source.name, !(source.transform is RectTransform), !isRoot && source.activeSelf)
            {
                tag = source.tag,
                layer = source.layer,
            };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.Live)
            {
                if (c is Transform) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.Attach(copy);
                if (c is Behaviour b) ((Behaviour)cc).isEnabled = b.isEnabled;
                copy.components.Add(cc);
                map[c] = cc;
                pairs.Add((c, cc));
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, false, map, pairs).transform.AttachRaw(copy.transform);
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); Array.IndexOf(engineBases, t) < 0; t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || !Serialized(f.FieldType)) continue;
                    if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))))) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        static bool Serialized(Type t) =>
            t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || (t.IsArray && t.GetArrayRank() == 1 && Serialized(t.GetElementType()))
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0]))
            || (t.IsClass && (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(t) && t.Namespace?.StartsWith("System") != true);

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value is null || value is string || value is ValueType) return value;
            if (map.TryGetValue(value, out object known)) return known;
            if (value is Object) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                map[value] = copy;
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            Type type = value.GetType();
            object obj = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            map[value] = obj;
            CopyFields(value, obj, map);
            return obj;
        }
    }
}
