using System;
using System.Collections.Generic;
using MELROREN.Utilities;

namespace MELROREN.Properties
{
	/// <summary>
	/// The game's properties: the balance file (a <see cref="CachedPropertiesManager"/>) under any number of named
	/// <see cref="CustomPropertiesManager"/> override layers; a layer made later wins over the ones before it.
	/// </summary>
	public class CombinedPropertiesManager : BasePropertiesManager
	{
		private readonly CachedPropertiesManager _baseProperties;
		private readonly List<CustomPropertiesManager> _overrides = new List<CustomPropertiesManager>();

		public CombinedPropertiesManager(CachedPropertiesManager baseProperties)
		{
			_baseProperties = baseProperties;
		}

		/// <summary>Fired after an override layer set or removed properties.</summary>
		public event Action PropertiesSetEvent;

		/// <summary>Fired for each group (the base key: the part of a key before the first '.') whose values an override changed.</summary>
		public event Action<string, PropertyChange> PropertyChangedEvent;

		public override IEnumerable<string> Keys
		{
			get
			{
				var keys = new HashSet<string>(_baseProperties.Keys);
				_overrides.ForEach(layer => keys.UnionWith(layer.Keys));
				return keys;
			}
		}

		public override bool TryGetValue(string key, out string value)
		{
			for (int i = _overrides.Count - 1; i >= 0; i--) {
				if (_overrides[i].TryGetValue(key, out value)) {
					return true;
				}
			}
			return _baseProperties.TryGetValue(key, out value);
		}

		/// <summary>The override layer of that name; an empty one is added if there is none.</summary>
		public CustomPropertiesManager GetOverriddenProperties(string name)
		{
			var layer = _overrides.Find(x => x.Name == name);
			if (layer == null) {
				layer = new CustomPropertiesManager(name, Change);
				_overrides.Add(layer);
			}
			return layer;
		}

		public Dictionary<string, object> Serialize()
		{
			var storage = new Dictionary<string, object>();
			foreach (var layer in _overrides) {
				storage[layer.Name] = layer.Serialize();
			}
			return storage;
		}

		public void Deserialize(Dictionary<string, object> storage)
		{
			foreach (var name in storage.Keys) {
				var layerStorage = StorageHelpers.DictionaryField.Get(storage, new Dictionary<string, object>(), name);
				GetOverriddenProperties(name).Deserialize(layerStorage);
			}
		}

		private void Change(ICollection<string> keys, Action apply)
		{
			var before = new Dictionary<string, string>();
			foreach (var key in keys) {
				string value;
				before[key] = TryGetValue(key, out value) ? value : null;
			}

			apply();

			var changedGroups = new List<KeyValuePair<string, PropertyChange>>();
			foreach (var pair in before) {
				string after;
				if (!TryGetValue(pair.Key, out after)) {
					after = null;
				}
				if (after == pair.Value) {
					continue;
				}
				var change = pair.Value == null ? PropertyChange.Added : after == null ? PropertyChange.Removed : PropertyChange.ValueChanged;
				var groupChange = new KeyValuePair<string, PropertyChange>(pair.Key.Split('.')[0], change);
				if (!changedGroups.Contains(groupChange)) {
					changedGroups.Add(groupChange);
				}
			}

			changedGroups.ForEach(groupChange => PropertyChangedEvent.Fire(groupChange.Key, groupChange.Value));
			PropertiesSetEvent.Fire();
		}
	}
}
