/*
 * Wraps an inspector-filled sprite array in an asset so it can be counted, indexed and iterated
 * with foreach, all reading straight from sprites.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MELROREN
{
	[CreateAssetMenu(menuName = "ScriptableObjects/SpriteArray")]
	public class SpriteArray : ScriptableObject, IEnumerable<Sprite>
	{
		public Sprite[] sprites;

		public int Length => sprites.Length;

		/// <summary>
		/// An index outside 0 to Length - 1 throws IndexOutOfRangeException from the array.
		/// </summary>
		public Sprite this[int i] => sprites[i];

		public IEnumerator<Sprite> GetEnumerator() => ((IEnumerable<Sprite>)sprites).GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => ((IEnumerable<Sprite>)sprites).GetEnumerator();
	}
}
