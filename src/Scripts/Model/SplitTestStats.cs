/*
 * Records a split-test user's choices as a map from property name to chosen value, and loads and
 * saves them as a nested dictionary under ChoicesKey.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MELROREN.Model
{
	public class SplitTestStats
	{
		public SplitTestStats(Dictionary<string, object> storage)
		{
			Deserialize(storage);
		}


		#region Dictionary keys

		const string ChoicesKey = "Choices";

		#endregion

		/// <summary>
		/// SplitUser's choices , property -> value of property
		/// </summary>
		Dictionary<string, string> _choices = new Dictionary<string, string>();

		void Deserialize(Dictionary<string, object> storage)
		{
			// If ChoicesKey is absent, an empty dictionary is used.
			_choices = StorageHelpers.SubDictionary.Get<string>(storage, new Dictionary<string, string>(), ChoicesKey);
		}

		public Dictionary<string, object> Serialize()
		{
			var result = new Dictionary<string, object>();
			StorageHelpers.SubDictionary.Set(result, ChoicesKey, _choices);
			return result;
		}

		public void SetChoice(string property, string choice)
		{
			// A repeated property overwrites its earlier choice.
			_choices[property] = choice;
		}

		public Dictionary<string, string> ToStringStringDictionary()
		{
			// Returns a copy, so callers cannot change the stored choices.
			return new Dictionary<string, string>(_choices);
		}
	}
}
