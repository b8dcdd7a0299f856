// Stand-in for Unity's native Object.Instantiate: deep clone of a GameObject tree with its components and field values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation, Transform parent, bool worldSpace)
        {
            if (Object.IsNullOrDestroyed(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject;
            if (ReferenceEquals(sourceGo, null) && original is Component) sourceGo = ((Component)original).gameObject;
            if (ReferenceEquals(sourceGo, null))
            {
                Object copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone = CloneTree(sourceGo, map, pairs);
            clone.name = sourceGo.name + "(Clone)";

            Func<object, object> remap = v => Remap(v, map);
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map);
                pair.Value.OnCloned(pair.Key, remap);
            }

            Transform t = clone.transform;
            if (!ReferenceEquals(parent, null)) t.SetParent(parent, worldSpace || position.HasValue);
            if (position.HasValue) t.position = position.Value;
            if (rotation.HasValue) t.rotation = rotation.Value;

            clone.PropagateActivation();
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            bool rect = src.transform is RectTransform;
            GameObject dst = new GameObject(src.name, rect);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.tag = src.tag;
            dst.layer = src.layer;
            map[src] = dst;
            CopyTransform(src.transform, dst.transform);
            map[src.transform] = dst.transform;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component nc = dst.CreateComponent(c.GetType());
                dst.m_Components.Add(nc);
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            foreach (Transform child in src.transform.m_Children)
            {
                if (child.m_Destroyed || child.gameObject.m_Destroyed) continue;
                GameObject childClone = CloneTree(child.gameObject, map, pairs);
                childClone.transform.m_Parent = dst.transform;
                dst.transform.m_Children.Add(childClone.transform);
            }
            return dst;
        }

        static void CopyTransform(Transform s, Transform d)
        {
            d.m_LocalPosition = s.m_LocalPosition;
            d.m_LocalRotation = s.m_LocalRotation;
            d.m_LocalScale = s.m_LocalScale;
            RectTransform rs = s as RectTransform, rd = d as RectTransform;
            if (!ReferenceEquals(rs, null) && !ReferenceEquals(rd, null))
            {
                rd.m_AnchorMin = rs.m_AnchorMin;
                rd.m_AnchorMax = rs.m_AnchorMax;
                rd.m_AnchoredPosition = rs.m_AnchoredPosition;
                rd.m_SizeDelta = rs.m_SizeDelta;
                rd.m_Pivot = rs.m_Pivot;
                rd.m_LocalZ = rs.m_LocalZ;
            }
        }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object);
        }

        // Copies every instance field declared below the engine's base types. Object references into the template are
        // pointed at the clone's parts; arrays and lists get new instances; delegates and readonly fields stay as constructed;
        // other class instances are shared when the field is serialized (public or [SerializeField]), else left as constructed.
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            Behaviour bs = src as Behaviour;
            if (!ReferenceEquals(bs, null)) ((Behaviour)dst).m_Enabled = bs.m_Enabled;
            // Private fields without SerializeField are copied here too when they hold values,
            // strings, Object references, arrays or lists, while Unity's Instantiate copies only
            // serialized fields and leaves the others as the constructor set them.
            for (Type t = src.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral) continue;
                    Type ft = f.FieldType;
                    if (typeof(Delegate).IsAssignableFrom(ft)) continue;
                    if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    object value = f.GetValue(src);
                    // A serialized field that holds a plain class instance ends up pointing at the
                    // template's own instance, while Unity gives the clone a separate copy built
                    // from the serialized data.
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (value == null || ft.IsValueType || value is string || value is Object || value is Array || IsList(value))
                        f.SetValue(dst, Remap(value, map));
                    else if (serialized)
                        f.SetValue(dst, value);
                }
            }
        }

        static bool IsList(object value)
        {
            Type t = value.GetType();
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            Object o = value as Object;
            if (!ReferenceEquals(o, null))
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = (Array)array.Clone();
                if (!array.GetType().GetElementType().IsValueType && array.Rank == 1)
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            if (IsList(value))
            {
                IList list = (IList)value;
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }
    }
}
