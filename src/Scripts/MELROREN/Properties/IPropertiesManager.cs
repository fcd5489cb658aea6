using System.Collections.Generic;

namespace MELROREN.Properties
{
	/// <summary>
	/// An interface for classing to manage a bag of properties with a similar interface
	/// </summary>
	public interface IPropertiesManager
	{
		/// <summary>
		/// Retrieve a strongly typed property from the properties manager.
		/// </summary>
		/// <returns>The property.</returns>
		/// <param name="key">Key.</param>
		/// <param name="defaultvalue">Default value if property is not set.</param>
		T GetProperty<T>(string key, T defaultvalue);

		/// <summary>
		/// Retrieve a strongly typed optional property from the properties manager.
		/// Optional property that may or may not be present. There's no reason to
		/// call set on a non-existant property if it doesn't make any sense to
		/// have a default value for it, making HasProperty or Containsl redundant.
		/// </summary>
		/// <returns>The optional property.</returns>
		/// <param name="key">Key.</param>
		/// <param name="defaultvalue">Defaultvalue.</param>
		T GetOptionalProperty<T>(string key, T defaultvalue);

		/// <summary>
		/// Determines whether this properties manager has the property with the specified key.
		/// </summary>
		/// <returns><c>true</c> if this instance has property the specified key; otherwise, <c>false</c>.</returns>
		/// <param name="key">Key.</param>
		bool HasProperty(string key);

		/// <summary>
		/// Gets the keys.
		/// </summary>
		/// <value>The keys.</value>
		IEnumerable<string> Keys { get; } 

	}
}
