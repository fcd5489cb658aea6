/*
 * Draws the base FPS counter and, when _usesOverriddenProperties is set, adds a red boxed label
 * inside a 250 by 30 group placed at (10, 50).
 */
using IXBERO.Core;
using UnityEngine;

namespace MELROREN.UI
{
	public class MelrorenFpsCounter : FPSCounter
	{
		static MelrorenFpsCounter _instance;

		bool _usesOverriddenProperties;

		public static void Create( bool usesOverriddenProperties )
		{
		}

		protected override void OnGUI()
		{
			base.OnGUI();

			if( _usesOverriddenProperties )
			{
				GUI.contentColor = Color.red;

				GUI.BeginGroup( Rect.MinMaxRect( 10f, 50f, 260f, 80f ) );
				GUI.Box( Rect.MinMaxRect( 0f, 0f, 250f, 30f ), string.Empty );
				GUI.Label( Rect.MinMaxRect( 10f, 0f, 240f, 20f ), "using local properties file", _style );
				GUI.EndGroup();
			}
		}
	}
}
