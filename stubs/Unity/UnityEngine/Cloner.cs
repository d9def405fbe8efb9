// Stand-in for Unity's Instantiate: copies a GameObject with its children and components; the
// serialized field values are copied, and references inside the copy point into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            // A null original fails here with a NullReferenceException from GetType, where Unity's
            // Instantiate throws an ArgumentException.
            if (!(original is GameObject) && !(original is Component))
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = original is GameObject g ? g : ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject result;
            SceneRunner.BeginCopy();
            try
            {
                result = CopyTree(source, map);
                foreach (KeyValuePair<Object, Object> kv in new List<KeyValuePair<Object, Object>>(map))
                    if (kv.Key is Component && !(kv.Key is Transform)) CopyFields(kv.Key, kv.Value, map, 0);
                foreach (KeyValuePair<Object, Object> kv in map)
                    if (kv.Key is Transform from)
                    {
                        Transform to = (Transform)kv.Value;
                        to.localPosition = from.localPosition;
                        to.localRotation = from.localRotation;
                        to.localScale = from.localScale;
                    }
                result.name = source.name + "(Clone)";
                result.madeUp = false;
                if (position.HasValue) result.transform.position = position.Value;
                if (rotation.HasValue) result.transform.rotation = rotation.Value;
            }
            finally
            {
                SceneRunner.EndCopy();
            }
            SceneRunner.WakeCopy(result);
            return original is GameObject ? result : map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.layer = source.layer;
            copy.activeSelfValue = source.activeSelfValue;
            copy.madeUp = source.madeUp;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
                if (!(c is Transform) && !c.destroyed)
                {
                    Component made = copy.AddComponent(c.GetType());
                    if (c is Behaviour b) ((Behaviour)made).enabled = b.enabled;
                    map[c] = made;
                }
            foreach (Transform child in source.transform.children)
                if (!child.destroyed)
                    CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SceneRunner.SerializedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null value stays null in the copy. Unity's serializer turns a null serialized
            // array, list or custom serializable class into a new empty one, so the field is not
            // null in a Unity copy.
            if (value == null) return null;
            if (value is Object o)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = value.GetType();
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                Array from = (Array)value;
                Array to = Array.CreateInstance(t.GetElementType(), from.Length);
                for (int i = 0; i < from.Length; i++) to.SetValue(CopyValue(from.GetValue(i), map, depth), i);
                return to;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList to = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) to.Add(CopyValue(item, map, depth));
                return to;
            }
            if (SceneRunner.IsPlainSerializable(t) && depth < 10)
            {
                object to = Activator.CreateInstance(t, true);
                CopyFields(value, to, map, depth + 1);
                return to;
            }
            return value;
        }
    }
}
