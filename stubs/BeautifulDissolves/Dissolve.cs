// Stand-in for the Beautiful Dissolves asset (Dissolve, DissolveHelper): a renderer is not rebuilt; a dissolve sets the
// dissolve amount of the object's material, which the material keeps.
using UnityEngine;

namespace BeautifulDissolves
{
	public class Dissolve : MonoBehaviour
	{
		public void TriggerDissolve()
		{
			Renderer dissolvingRenderer = GetComponent<Renderer>();
			if (dissolvingRenderer != null && dissolvingRenderer.material != null)
				DissolveHelper.SetDissolveAmount(dissolvingRenderer.material, 1f);
		}
	}

	public static class DissolveHelper
	{
		public static bool IsInLayerMask(GameObject obj, LayerMask mask)
		{
			return (mask.value & (1 << obj.layer)) != 0;
		}

		public static void SetDissolveAmount(Material material, float amount)
		{
			material.SetFloat("_DissolveAmount", amount);
		}
	}
}
