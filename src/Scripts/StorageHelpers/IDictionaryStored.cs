/*
 * Contract for objects that convert to and from a string-keyed Dictionary.
 */
using System.Collections.Generic;

namespace StorageHelpers
{
	public interface IDictionaryStored
	{
		Dictionary<string, object> Serialize();
		void Deserialize(Dictionary<string, object> storage);
	}
}
