/*
 * Contract for objects that convert themselves to and from a string-keyed dictionary.
 */
using System.Collections.Generic;

namespace IXBERO.Storage
{
	public interface IStorable
	{
		IDictionary<string, object> ToStorage();

		void FromStorage(IDictionary<string, object> dict);
	}
}
