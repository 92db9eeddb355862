// Stand-in of Unity's Instantiate: copies a hierarchy and its components' serialized fields; references into the original hierarchy point to the copy.
#pragma warning disable SYSLIB0050 // Unity's serializer follows [Serializable]/[NonSerialized]
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly Assembly s_Engine = typeof(Object).Assembly;
        // engine bookkeeping lives in these classes: never copied field by field
        static readonly HashSet<Type> s_Skip = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform), typeof(GameObject) };

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if ((object)original == null || original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                // MemberwiseClone is shallow, so arrays, lists and class instances are shared with
                // the original; Unity copies an asset's serialized fields through its serializer
                // into new instances.
                var copy = (Object)s_MemberwiseClone.Invoke(original, null);
                copy.m_InstanceID = Object.NewId();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var made = new List<GameObject>();
            GameObject root = CloneTree(src, map, made);
            root.name = src.name + "(Clone)";
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);

            Transform rt = root.m_Transform;
            if (parent != null) rt.SetParent(parent, worldPositionStays && position == null);
            else if (src.m_Transform.m_Parent != null)
            {
                rt.m_LocalPosition = src.m_Transform.position;
                rt.m_LocalRotation = src.m_Transform.rotation;
                rt.m_LocalScale = src.m_Transform.lossyScale;
            }
            if (position != null) rt.position = position.Value;
            if (rotation != null) rt.rotation = rotation.Value;

            Engine.Materialize(made);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<GameObject> made)
        {
            var dst = new GameObject(src.name, true, src.m_Transform is RectTransform);
            made.Add(dst);
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = dst;
            Transform st = src.m_Transform, dt = dst.m_Transform;
            map[st] = dt;
            dt.m_LocalPosition = st.m_LocalPosition;
            dt.m_LocalRotation = st.m_LocalRotation;
            dt.m_LocalScale = st.m_LocalScale;
            if (st is RectTransform sr && dt is RectTransform dr)
            {
                dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax; dr.pivot = sr.pivot; dr.sizeDelta = sr.sizeDelta;
            }
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = dst;
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                dst.m_Components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in st.m_Children)
            {
                if (child.m_Destroyed) continue;
                GameObject cc = CloneTree(child.m_GameObject, map, made);
                cc.m_Transform.m_Parent = dt;
                dt.m_Children.Add(cc.m_Transform);
            }
            return dst;
        }

        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && !s_Skip.Contains(t); t = t.BaseType)
            {
                bool engineType = t.Assembly == s_Engine;
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsLiteral) continue;
                    if (!engineType && !IsSerialized(f)) continue;
                    f.SetValue(dst, Convert(f.GetValue(src), map));
                }
            }
        }

        // Unity serializes public and [SerializeField] fields (not readonly) of serializable types
        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return IsSerializableType(f.FieldType);
        }

        static bool IsSerializableType(Type t)
        {
            // Every struct counts as serialized here; Unity serializes only primitives, enums, its
            // own structs and structs marked [Serializable].
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract && !IsEvent(t)) return false;
            return IsEvent(t) || IsMarkedSerializable(t);
        }

        static bool IsMarkedSerializable(Type t) => (t.Attributes & TypeAttributes.Serializable) != 0;

        // UnityEvents (UnityEngine.Events types and classes derived from them, like Button.ButtonClickedEvent)
        static bool IsEvent(Type t)
        {
            for (; t != null; t = t.BaseType) if (t.Namespace == "UnityEngine.Events") return true;
            return false;
        }

        static object Convert(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                // A null stays null in the copy; Unity's serializer gives the clone a new default
                // instance for a null field of a [Serializable] class.
                case null: return null;
                case string _: return value;
                case Object o: return map.TryGetValue(o, out object m) ? m : o;
                case Delegate d: return Remap(d, map);
            }
            Type t = value.GetType();
            if (t.IsValueType) return value;
            if (map.TryGetValue(value, out object done)) return done;
            if (value is Array arr)
            {
                var copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                map[value] = copy;
                for (int i = 0; i < arr.Length; i++) copy.SetValue(Convert(arr.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                map[value] = list;
                foreach (object item in (IList)value) list.Add(Convert(item, map));
                return list;
            }
            if (IsEvent(t) || IsMarkedSerializable(t) && t.Assembly != typeof(object).Assembly)
            {
                object copy = s_MemberwiseClone.Invoke(value, null);
                // The map keeps shared instances shared and keeps each object's runtime type;
                // Unity's serializer, without [SerializeReference], writes each such field by its
                // declared type, so shared instances become separate copies and derived types are
                // cut down to the declared one.
                map[value] = copy;
                for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                    foreach (FieldInfo f in bt.GetFields(Fields))
                        if (!f.IsLiteral) f.SetValue(copy, Convert(f.GetValue(value), map));
                return copy;
            }
            return value;
        }

        // a listener bound to an object of the original hierarchy is bound to its copy
        static Delegate Remap(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (Delegate part in d.GetInvocationList())
            {
                Delegate p = part;
                if (part.Target is Object o && map.TryGetValue(o, out object target) && !part.Method.IsStatic)
                    p = Delegate.CreateDelegate(part.GetType(), target, part.Method, false) ?? part;
                result = Delegate.Combine(result, p);
            }
            return result;
        }
    }
}
