/*
 * Hosts one table card and signals glow or highlight on the slot. Awake instantiates the card
 * prefab as a child and exposes its BattleCardPresenter. Glow and highlight are independent flags;
 * one shared coroutine animates the slot color while either is set and resets it to beginGlow once
 * both are cleared.
 */
using System.Collections;
using UnityEngine;

namespace MELROREN.Battle.Card {
	public class BattleCardSlot : MonoBehaviour {
		[SerializeField] private GameObject cardPrefab;
		[SerializeField] private MeshRenderer slotRenderer;
		[SerializeField] private Color beginGlow;
		[SerializeField] private Color endGlow;
		[SerializeField] private AnimationCurve glowCurve;

		public BattleCardPresenter Card { get; private set; }
		public bool IsLocked { get; private set; }

		private bool _glowing;
		private bool _highlighting;
		private Coroutine _glowRoutine;

		private void Awake() {
			GameObject cardGameObject = Instantiate(cardPrefab);
			cardGameObject.transform.SetParent(transform, false);
			Card = cardGameObject.GetComponent<BattleCardPresenter>();
			// The slot renderer is optional; without one no material is prepared.
			if (slotRenderer != null) {
				Material copyMaterial = new Material(slotRenderer.sharedMaterial);
				slotRenderer.materials[0] = copyMaterial;
				slotRenderer.materials[0].color = beginGlow;
			}
		}

		public void SetGlow(bool glow) {
			_glowing = glow;
			if (_glowing || _highlighting) {
				// The null check keeps a single glow coroutine. Clearing a flag doesn't stop it
				// directly; the routine sees both flags off on its next frame.
				if (_glowRoutine == null) {
					_glowRoutine = StartCoroutine(GlowRoutine());
				}
			}
		}

		public void SetHighlight(bool highlight) {
			_highlighting = highlight;
			if (_glowing || _highlighting) {
				if (_glowRoutine == null) {
					_glowRoutine = StartCoroutine(GlowRoutine());
				}
			}
		}

		public void SetLocked(bool locked) {
			IsLocked = locked;
			// Locking clears glow and highlight, which ends a running glow routine on its next
			// frame.
			SetGlow(false);
			SetHighlight(false);
		}

		private IEnumerator GlowRoutine() {
			slotRenderer.materials[0].color = beginGlow;
			float t = 0;
			// The first frame shows plain beginGlow, and blending starts on the next.
			yield return null;
			while ((_glowing || _highlighting) && slotRenderer != null) {
				t += Time.deltaTime;
				// The curve's value at the elapsed time blends the color: 0 gives beginGlow, 1
				// gives endGlow.
				slotRenderer.materials[0].color = Color.Lerp(beginGlow, endGlow, glowCurve.Evaluate(t));
				yield return null;
			}

			slotRenderer.materials[0].color = beginGlow;
			_glowRoutine = null;
		}
	}
}
