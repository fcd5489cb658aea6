using MELROREN.Controller;

namespace MELROREN.Properties
{
	/// <summary>
	/// A group of balance properties: the keys <c>&lt;BaseKey&gt;.&lt;key&gt;</c> of the game's properties manager,
	/// read as typed values.
	/// </summary>
	public abstract class BaseProperties
	{
		protected BaseProperties(string baseKey)
		{
			BaseKey = baseKey;
		}

		public string BaseKey { get; private set; }

		private static IPropertiesManager Manager
		{
			get { return RootController.Instance.PropertiesManager; }
		}

		protected T GetProperty<T>(string key, T defaultValue)
		{
			return Manager.GetProperty(FullKey(key), defaultValue);
		}

		protected T GetOptionalProperty<T>(string key, T defaultValue)
		{
			return Manager.GetOptionalProperty(FullKey(key), defaultValue);
		}

		protected bool HasProperty(string key)
		{
			return Manager.HasProperty(FullKey(key));
		}

		private string FullKey(string key)
		{
			return BaseKey + "." + key;
		}
	}
}
