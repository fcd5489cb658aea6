using UnityEngine;

namespace BeautifulDissolves
{
	/// <summary>
	/// Example script that performs a dissolve on a 2D object when it collides with another 2D object that is in the collision layer
	/// </summary>
	public class DissolveOnTrigger2D : Dissolve
	{
		public LayerMask collisionLayer = -1;

		void OnTriggerEnter2D (Collider2D col)
		{
			// if the colliding object is in the collision layer, dissolve this object
			if (DissolveHelper.IsInLayerMask (col.gameObject, collisionLayer))
			{
				TriggerDissolve ();
			}
		}
	}
}
