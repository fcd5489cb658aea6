/*
 * Spawns floating text prefabs by name. Each serialized entry pairs a name with a prefab and a
 * position. SpawnText finds the entry and starts a coroutine. The coroutine waits the given delay,
 * instantiates the prefab, sets its text and places it using the entry position and this
 * transform.
 */
using System.Collections;
using UnityEngine;
using MELROREN.ExtensionMethods;
using IXBERO.Localization;

namespace MELROREN.Effects
{
	public class FloatingTextSpawner : MonoBehaviour
	{
		[System.Serializable]
		private class FloatingTextItem
		{
			public string Name { get { return name; } }
			public Vector2 TextPosition { get { return textPosition; }}
			public GameObject Prefab { get { return prefab; } }

			[SerializeField]
			private GameObject prefab;

			[SerializeField]
			private string name = string.Empty;

			[SerializeField]
			private Vector2 textPosition = Vector2.zero;
		}

		public void SpawnText(string name, Localization.RawString text, float delay = 0f)
		{
			// Uses the first entry whose name matches, so later entries with the same name are
			// never used. With no match, it logs a warning and spawns nothing.
			var item = floatingTextItems.Find(x => x.Name == name);
			if (item != null)
			{
				StartCoroutine(spawnText(text, item.TextPosition, item.Prefab, delay));
			}
			else
			{
				Debug.LogWarningFormat("Can't find a floating text by the name of '{0}'.", name);
			}
		}

		[SerializeField]
		private FloatingTextItem[] floatingTextItems;

		protected IEnumerator spawnText(Localization.RawString text, Vector2 position, GameObject prefab, float delay = 0f)
		{
			// A zero or negative delay spawns in the same frame the coroutine starts.
			if (delay > 0f)
			{
				yield return new WaitForSeconds(delay);
			}
			// An entry with no prefab is skipped without a message.
			if (prefab != null)
			{
				var go = Instantiate(prefab);
				// The prefab must carry a FloatingText component for SetText and Place to work.
				var floatingText = go.GetComponent<FloatingText>();
				floatingText.SetText(text);

				var pos = new Vector3(position.x, position.y, 0f);
				floatingText.Place(pos, transform);
			}
		}

		protected void OnDrawGizmosSelected()
		{
			Gizmos.color = Color.white;
			foreach (var item in floatingTextItems)
			{
				// Draws each entry's position converted from this transform's local space.
				Gizmos.DrawSphere(transform.TransformPoint(item.TextPosition), 4f);
			}
		}
	}
}
