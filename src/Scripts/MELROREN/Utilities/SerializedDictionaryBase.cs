using System;
using System.Collections.Generic;

namespace MELROREN.Utilities
{
	/// <summary>A dictionary that a component can hold as a serialized field (filled in the inspector).</summary>
	[Serializable]
	public class SerializedDictionaryBase<TKey, TValue> : Dictionary<TKey, TValue>
	{
	}
}
