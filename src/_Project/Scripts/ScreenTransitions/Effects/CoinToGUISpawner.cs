/*
 * While enabled, clones a disabled template Tweener object about `rate` times per second. Each
 * clone is placed at a random point within radius of this transform and parented under the target.
 * Each clone is destroyed when its tween reports it has finished.
 */
using UnityEngine;
using MELROREN.Tweening;

namespace MELROREN.Effects
{
	public class CoinToGUISpawner : MonoBehaviour
	{
		[SerializeField]
		private Tweener prefabInScene;

		[SerializeField]
		private Transform parent;

		[SerializeField]
		private float radius = 32;

		[SerializeField]
		private float rate = 10;

		private float _timeBetweenSpawns;
		private float _lastSpawnTime;

		protected void Start()
		{
			// Hides the template so only activated clones are seen.
			prefabInScene.gameObject.SetActive(false);
		}

		protected void OnEnable()
		{
			_lastSpawnTime = Time.time;
			// For example, a rate of 10 gives one spawn every 0.1 s. At most one spawn happens per
			// frame.
			_timeBetweenSpawns = 1f / rate;
		}

		protected void Update()
		{
			if (Time.time - _lastSpawnTime >= _timeBetweenSpawns)
			{
				_lastSpawnTime = Time.time;
				Spawn();
			}
		}

		public void SetTargetParent(RectTransform target)
		{
			parent = target;
		}

		public void Spawn()
		{
			var instance = GameObject.Instantiate(prefabInScene.gameObject);
			instance.SetActive(true);
			// The parent is set without keeping the world position, and the position is assigned
			// explicitly on the next line.
			instance.transform.SetParent(parent, false);
			// The cast to Vector2 drops z, and the random offset is in world units.
			instance.transform.position = (Vector2)transform.position + Random.insideUnitCircle * radius;

			var tweenerInst = instance.GetComponent<Tweener>();
			tweenerInst.FinishedPlaying += OnFinishedPlaying;
		}

		private void OnFinishedPlaying(Tweener tweener)
		{
			// Unsubscribes before destroying so the handler holds no reference to the dead
			// tweener.
			tweener.FinishedPlaying -= OnFinishedPlaying;
			GameObject.Destroy(tweener.gameObject);
		}

		protected void OnDrawGizmosSelected()
		{
			Gizmos.DrawWireSphere(transform.position, radius);
		}
	}
}
