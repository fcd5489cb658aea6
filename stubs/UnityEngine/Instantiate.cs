// Stand-in for Unity's Instantiate: clones a GameObject tree with its components, copying serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		internal static Object Clone(Object original)
		{
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject go = original as GameObject ?? (original as Component)?.gameObject;
			if (go == null)
			{
				var copy = (Object)CopyValue(original, original.GetType(), map, true);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject clone = Shell(go, map);
			clone.name = go.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in map)
			{
				if (pair.Key is Component source)
				{
					var target = (Component)pair.Value;
					CopyFields(source, target, map);
					if (source is Behaviour b)
					{
						((Behaviour)target).enabled = b.enabled;
					}
				}
			}
			if (clone.activeSelf)
			{
				ActivityChanged(clone, true);
			}
			return (Object)map[original];
		}

		static GameObject Shell(GameObject source, Dictionary<object, object> map)
		{
			var clone = new GameObject(source.name);
			if (source.transform is RectTransform)
			{
				clone.transform.Become(new RectTransform());
			}
			clone.SetActive(source.activeSelf);
			clone.layer = source.layer;
			map[source] = clone;
			map[source.transform] = clone.transform;
			clone.transform.localPosition = source.transform.localPosition;
			clone.transform.localRotation = source.transform.localRotation;
			clone.transform.localScale = source.transform.localScale;
			for (int i = 1; i < source.components.Count; i++)
			{
				var component = (Component)Activator.CreateInstance(source.components[i].GetType(), true);
				clone.Attach(component);
				map[source.components[i]] = component;
			}
			foreach (Transform child in source.transform.children)
			{
				GameObject childClone = Shell(child.gameObject, map);
				childClone.transform.m_Parent = clone.transform;
				clone.transform.children.Add(childClone.transform);
			}
			return clone;
		}

		static void CopyFields(object source, object target, Dictionary<object, object> map)
		{
			for (Type t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform) && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool serialized = engine || (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false);
					if (serialized && Serializable(f.FieldType))
					{
						f.SetValue(target, CopyValue(f.GetValue(source), f.FieldType, map, false));
					}
				}
			}
		}

		static bool Serializable(Type type)
		{
			if (type.IsArray)
			{
				return Serializable(type.GetElementType());
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Serializable(type.GetGenericArguments()[0]);
			}
			// Delegates and UnityEvents are not copied, so a clone's fields keep whatever its
			// construction left in them. Unity's Instantiate copies a UnityEvent's persistent
			// listeners.
			if (typeof(Delegate).IsAssignableFrom(type) || typeof(UnityEventBase).IsAssignableFrom(type))
			{
				return false;
			}
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
				|| type.Assembly == typeof(Object).Assembly
				|| type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly;
		}

		static object CopyValue(object value, Type type, Dictionary<object, object> map, bool asset)
		{
			if (value == null || value is string || type.IsPrimitive || type.IsEnum)
			{
				return value;
			}
			if (value is Object o && !asset)
			{
				return map.TryGetValue(o, out object clone) ? clone : o;
			}
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(CopyValue(array.GetValue(i), type.GetElementType(), map, false), i);
				}
				return copy;
			}
			if (value is IList list)
			{
				var copy = (IList)Activator.CreateInstance(type);
				foreach (object item in list)
				{
					copy.Add(CopyValue(item, type.GetGenericArguments()[0], map, false));
				}
				return copy;
			}
			object result = RuntimeHelpers.GetUninitializedObject(value.GetType());
			CopyFields(value, result, map);
			return result;
		}
	}
}
