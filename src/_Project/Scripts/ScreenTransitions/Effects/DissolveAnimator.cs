/*
 * Swaps a UI Graphic's material between its original and a private copy of a dissolve material. It
 * writes the serialized dissolveAmount to the copy whenever the amount changes. The amount is
 * checked every frame and on inspector edits, but written only while the target actually uses the
 * copy.
 */
using BeautifulDissolves;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.Effects
{
	public class DissolveAnimator : MonoBehaviour
	{
		public Material DissolveMaterial
		{
			get { return _dissolveMaterial; }
		}

		[SerializeField]
		private Graphic target;

		[SerializeField]
		private Material dissolveMaterial;

		[SerializeField]
		[Range(0, 1)]
		private float dissolveAmount;

		private float _prevDissolveAmount;

		private Material _dissolveMaterial;
		private Material _originalMaterial;

		private void Awake()
		{
			// NaN never equals any value, so the first check always counts as a change.
			_prevDissolveAmount = float.NaN;
			EnsureMaterials();
		}

		private void Update()
		{
			TriggerDissolveAmountUpdate();
		}

		private void OnValidate()
		{
			EnsureMaterials();
			TriggerDissolveAmountUpdate();
		}

		public void SetDissolveMaterial()
		{
			EnsureMaterials();

			// Records whatever the target uses now, so SetOriginalMaterial can restore it later.
			_originalMaterial = target.material;
			target.material = _dissolveMaterial;

			// Pushes the current amount right away so the first frame with the dissolve material
			// is already correct.
			OnDissolveAmountChanged();
		}

		public void SetOriginalMaterial()
		{
			EnsureMaterials();

			target.material = _originalMaterial;
		}

		public bool TriggerDissolveAmountUpdate()
		{
			if (_prevDissolveAmount != dissolveAmount)
			{
				OnDissolveAmountChanged();
				return true;
			}

			return false;
		}

		private void EnsureMaterials()
		{
			if (_dissolveMaterial == null)
			{
				// Works on a copy so amount changes never touch the shared material asset.
				_dissolveMaterial = new Material(dissolveMaterial);
			}

			if (_originalMaterial == null && target != null)
			{
				_originalMaterial = target.material;
			}
		}

		private void OnDissolveAmountChanged()
		{
			// The amount is marked as applied even when it is skipped below. A change made while
			// the target is not using the copy therefore reaches the material only through
			// SetDissolveMaterial.
			_prevDissolveAmount = dissolveAmount;

			if (target != null && _dissolveMaterial != null && target.material == _dissolveMaterial)
			{
				DissolveHelper.SetDissolveAmount(_dissolveMaterial, dissolveAmount);
			}
		}
	}
}
