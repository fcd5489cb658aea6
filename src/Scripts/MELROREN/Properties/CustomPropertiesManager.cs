using System;
using System.Collections.Generic;

namespace MELROREN.Properties
{
	/// <summary>
	/// A named layer of properties that override the balance file (e.g. values sent by a server), kept in the save.
	/// Created and combined by <see cref="CombinedPropertiesManager"/>.
	/// </summary>
	public class CustomPropertiesManager : BasePropertiesManager
	{
		private readonly Dictionary<string, string> _properties = new Dictionary<string, string>();
		private readonly Action<ICollection<string>, Action> _change;

		/// <param name="change">Applies a change to the given keys (the action) and reports what it changed.</param>
		internal CustomPropertiesManager(string name, Action<ICollection<string>, Action> change)
		{
			Name = name;
			_change = change;
		}

		public string Name { get; private set; }

		public override IEnumerable<string> Keys
		{
			get { return _properties.Keys; }
		}

		public override bool TryGetValue(string key, out string value)
		{
			return _properties.TryGetValue(key, out value);
		}

		public void SetProperties(Dictionary<string, string> properties)
		{
			_change(properties.Keys, () => {
				foreach (var pair in properties) {
					_properties[pair.Key] = pair.Value;
				}
			});
		}

		public void RemoveProperties(IEnumerable<string> keys)
		{
			var removed = new List<string>(keys);
			_change(removed, () => removed.ForEach(key => _properties.Remove(key)));
		}

		public Dictionary<string, object> Serialize()
		{
			var storage = new Dictionary<string, object>();
			foreach (var pair in _properties) {
				storage[pair.Key] = pair.Value;
			}
			return storage;
		}

		public void Deserialize(Dictionary<string, object> storage)
		{
			_properties.Clear();
			foreach (var pair in storage) {
				_properties[pair.Key] = Convert.ToString(pair.Value, System.Globalization.CultureInfo.InvariantCulture);
			}
		}
	}
}
