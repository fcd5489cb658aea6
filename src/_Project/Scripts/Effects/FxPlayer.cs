/*
 * Spawns particle effect prefabs under this object and removes the spawned instances when they
 * finish. Play spawns a one-shot instance that is destroyed once its particle system stops.
 * PlayForDuration spawns a looping instance whose lifetime is a countdown kept per prefab name in
 * _fxDurations, and repeat calls only lengthen that countdown. Every spawned instance is tracked
 * in _fxInstances, so disabling the component destroys them all and resets both collections.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MELROREN.Effects
{
	public class FxPlayer : MonoBehaviour 
	{
		private readonly HashSet<GameObject> _fxInstances = new HashSet<GameObject>();
		/// <summary>
		/// Remaining seconds for each duration-based effect, keyed by instance name, which
		/// PlayInternal sets equal to the prefab name.
		/// </summary>
		private readonly Dictionary<string, float> _fxDurations = new Dictionary<string, float>();

		private void OnDestroy()
		{
			foreach (var instance in _fxInstances)
			{
				Destroy(instance);
			}
		}

		private void OnDisable()
		{
			foreach (var instance in _fxInstances)
			{
				Destroy(instance);
			}
			_fxInstances.Clear();
			_fxDurations.Clear();
		}
		
		protected void Play(GameObject effectPrefab, bool noParent = false)
		{
			if (effectPrefab == null)
			{
				Debug.LogError("Cannot play effect with null prefab!");
				return;
			}

			PlayInternal(effectPrefab, noParent, looping: false);
		}

		protected GameObject PlayForDuration(GameObject effectPrefab, float duration, bool noParent = false)
		{
			if (effectPrefab == null)
			{
				Debug.LogError("Cannot play effect with null prefab!");
				return null;
			}

			var wasAlreadyPlayed = _fxDurations.ContainsKey(effectPrefab.name);
			// A repeat call keeps the longer time: with 0.5 s left, a call for 2 s sets 2; with 3
			// s left, a call for 1 s keeps 3.
			_fxDurations[effectPrefab.name] = wasAlreadyPlayed ? Mathf.Max(duration, _fxDurations[effectPrefab.name]) : duration;

			if (!wasAlreadyPlayed)
			{
				return PlayInternal(effectPrefab, noParent, looping: true);
			}

			// Already playing; only its remaining duration was updated above.
			return null;
		}

		protected void DestroyFxInstance(GameObject instance)
		{
			if (instance != null)
			{
				_fxInstances.Remove(instance);
				// Removing the name entry lets the next PlayForDuration with this prefab spawn a
				// fresh instance.
				_fxDurations.Remove(instance.name);
				Destroy(instance);
			}
		}

		protected GameObject PlayInternal(GameObject effect, bool noParent, bool looping)
		{
			var instance = Instantiate(effect);
			instance.name = effect.name;
			// Parenting with worldPositionStays false places the instance at this object's
			// position. Unparenting afterwards keeps that world position, but the instance no
			// longer follows this object.
			instance.transform.SetParent(transform, false);

			if (noParent)
			{
				instance.transform.SetParent(null, true);
			}

			_fxInstances.Add(instance);

			var particles = instance.GetComponent<ParticleSystem>();
			StartCoroutine(looping ? DestroyAfterDuration(instance, particles) : DestroyAfterParticles(instance, particles));
			return instance;
		}
		
		private IEnumerator DestroyAfterParticles(GameObject instance, ParticleSystem particles)
		{
			// This only acts when the particle system does not loop. It polls once per frame until
			// playback stops.
			if (!particles.main.loop)
			{
				while (particles.isPlaying)
				{
					yield return null;
				}

				DestroyFxInstance(instance);
			}
		}
		
		private IEnumerator DestroyAfterDuration(GameObject instance, ParticleSystem particles)
		{
			if (particles.main.loop)
			{
				// The countdown ends early if the instance is gone or its entry was removed, for
				// example by OnDisable or DestroyFxInstance.
				while (instance != null && _fxDurations.ContainsKey(instance.name) && _fxDurations[instance.name] > 0)
				{
					_fxDurations[instance.name] -= Time.deltaTime;
					yield return null;
				}

				DestroyFxInstance(instance);
			}
		}
	}
}
