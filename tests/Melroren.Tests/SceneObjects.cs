using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Melroren.Tests
{
	/// <summary>
	/// Creates objects as a scene or a prefab holds them: every serialized reference a component leaves empty gets an object of
	/// its own (a child GameObject with the component, an asset, a blank placeholder), unless the scene already has one given
	/// for that type. Prefab fields (a GameObject that is instantiated) get an inactive-parented GameObject with the named component.
	/// </summary>
	public class SceneObjects
	{
		/// <summary>
		/// Keyed by the exact runtime type. Create looks up a field's declared type, so a shared
		/// subclass instance never matches a base-typed field.
		/// </summary>
		private readonly Dictionary<Type, object> _shared = new Dictionary<Type, object>();
		/// <summary>
		/// Keys are "Type.field" or bare "field". The exact key wins.
		/// </summary>
		private readonly Dictionary<string, Type> _prefabs = new Dictionary<string, Type>();
		private readonly Dictionary<string, int> _arrayLengths = new Dictionary<string, int>();
		/// <summary>
		/// One GameObject per prefab key, so every field with that key references the same prefab.
		/// </summary>
		private readonly Dictionary<string, GameObject> _builtPrefabs = new Dictionary<string, GameObject>();
		private readonly Transform _prefabRoot;

		/// <summary>Where prefabs are kept: inactive, so that only their instances run.</summary>
		public Transform PrefabRoot
		{
			get { return _prefabRoot; }
		}

		public SceneObjects()
		{
			var holder = new GameObject("Prefabs");
			// An inactive holder keeps prefab components from running. Children set active stay
			// inactive in the hierarchy.
			holder.SetActive(false);
			_prefabRoot = holder.transform;
		}

		/// <summary>References of this type go to the given object.</summary>
		public SceneObjects Share(object instance)
		{
			_shared[instance.GetType()] = instance;
			return this;
		}

		/// <summary>A GameObject field "Type.field" (or "field") is a prefab holding the component.</summary>
		public SceneObjects Prefab(string field, Type component)
		{
			_prefabs[field] = component;
			return this;
		}

		/// <summary>An array or list field "Type.field" (or "field") gets this many elements (else one).</summary>
		public SceneObjects Length(string field, int length)
		{
			_arrayLengths[field] = length;
			return this;
		}

		public T Add<T>(string name, Transform parent = null) where T : Component
		{
			return (T)NewComponent(typeof(T), name, parent);
		}

		public object Fill(object target)
		{
			var parent = target is Component ? ((Component)target).transform : null;
			// The walk stops at Unity's assembly, so fields of MonoBehaviour and its engine bases
			// are never filled.
			for (var type = target.GetType(); type != null && type.Assembly != typeof(GameObject).Assembly; type = type.BaseType)
			{
				// DeclaredOnly visits each field once, under the type that declares it, which is
				// the type its key names.
				foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// This mirrors what Unity serializes: public fields or [SerializeField], never
					// readonly ones.
					if (field.IsInitOnly || (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null))
						continue;
					var current = field.GetValue(target);
					// Given values stay. A destroyed Unity object counts as missing through
					// Unity's ==, an empty array or list is refilled, and a boxed value type is
					// never replaced.
					if (current is UnityEngine.Object ? (UnityEngine.Object)current != null : current != null && !(current is ICollection) || current is ICollection && ((ICollection)current).Count > 0)
						continue;
					var value = Create(field.FieldType, type.Name + "." + field.Name, field.Name, parent, target);
					// A null result leaves the field as it was.
					if (value != null)
						field.SetValue(target, value);
				}
			}
			return target;
		}

		private object Create(Type type, string key, string name, Transform parent, object owner)
		{
			object shared;
			// A shared instance wins over every rule below, including array and prefab handling.
			if (_shared.TryGetValue(type, out shared))
				return shared;
			if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				int length;
				if (!_arrayLengths.TryGetValue(key, out length) && !_arrayLengths.TryGetValue(name, out length))
					length = 1;
				var elements = new List<object>();
				for (int i = 0; i < length; i++)
					elements.Add(elementType.IsValueType ? Activator.CreateInstance(elementType) : Create(elementType, key, name + i, parent, owner));
				// Elements that cannot be made are dropped, so the array can be shorter than the
				// length asked for, even empty.
				elements.RemoveAll(element => element == null);
				var array = Array.CreateInstance(elementType, elements.Count);
				for (int i = 0; i < elements.Count; i++)
					array.SetValue(elements[i], i);
				// A List<T> is built from the array through its IEnumerable<T> constructor.
				return type.IsArray ? array : Activator.CreateInstance(type, array);
			}
			if (type == typeof(AnimationCurve))
				return AnimationCurve.EaseInOut(0, 0, 1, 1);
			if (type == typeof(Transform))
				return Child(name, parent).transform;
			if (type == typeof(GameObject))
				return _prefabs.ContainsKey(key) || _prefabs.ContainsKey(name) ? BuildPrefab(key, name) : Child(name, parent);
			if (typeof(Component).IsAssignableFrom(type))
			{
				// Abstract types cannot be added. A field of the owner's own type would otherwise
				// give each new component another one, without end.
				if (type.IsAbstract || type.IsInstanceOfType(owner))
					return null;
				return NewComponent(type, name, parent);
			}
			if (type == typeof(Texture2D))
				return new Texture2D(1, 1);
			// Only project [Serializable] classes with a parameterless constructor are built and
			// filled. Strings, other framework types and delegates stay empty.
			if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
				return Fill(Activator.CreateInstance(type));
			if (typeof(UnityEngine.Object).IsAssignableFrom(type) && !type.IsAbstract)
			{
				// Passing true allows non-public constructors. Only ScriptableObjects get their
				// own fields filled.
				var asset = Activator.CreateInstance(type, true);
				return asset is ScriptableObject ? Fill(asset) : asset;
			}
			return null;
		}

		private GameObject BuildPrefab(string key, string name)
		{
			var componentKey = _prefabs.ContainsKey(key) ? key : name;
			GameObject prefab;
			if (!_builtPrefabs.TryGetValue(componentKey, out prefab))
			{
				prefab = NewComponent(_prefabs[componentKey], name, _prefabRoot).gameObject;
				_builtPrefabs[componentKey] = prefab;
			}
			return prefab;
		}

		// Filled while inactive, so that its Awake and OnEnable find their references, as after a scene load.
		private Component NewComponent(Type type, string name, Transform parent)
		{
			var gameObject = Child(name, parent);
			gameObject.SetActive(false);
			// A child of a UI parent already has a RectTransform, and a second one cannot be
			// added.
			var component = type == typeof(RectTransform) && gameObject.transform is RectTransform ? gameObject.transform : gameObject.AddComponent(type);
			if (component is Renderer)
			{
				var renderer = (Renderer)component;
				// Code reading materials, material or sharedMaterial finds a material.
				renderer.materials = new[] { NewAsset<Material>(), NewAsset<Material>() };
				renderer.sharedMaterial = renderer.material = renderer.materials[0];
			}
			Fill(component);
			gameObject.SetActive(true);
			return component;
		}

		// Under a UI object (a RectTransform), a UI object.
		private static GameObject Child(string name, Transform parent)
		{
			var gameObject = parent is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
			// worldPositionStays false keeps the local defaults under the parent.
			gameObject.transform.SetParent(parent, false);
			return gameObject;
		}

		private static T NewAsset<T>()
		{
			return (T)Activator.CreateInstance(typeof(T), true);
		}
	}
}
