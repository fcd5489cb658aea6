using UnityEngine;

namespace IXBERO.Core
{
	/// <summary>
	/// Shows the frames per second, measured over half a second, in the top left corner.
	/// </summary>
	public class FPSCounter : MonoBehaviour
	{
		private const float MeasureSeconds = 0.5f;

		protected GUIStyle _style;

		private int _frames;
		private float _elapsed;
		private float _fps;

		private void Update ()
		{
			_frames++;
			_elapsed += Time.deltaTime;
			if (_elapsed >= MeasureSeconds) {
				_fps = _frames / _elapsed;
				_frames = 0;
				_elapsed = 0f;
			}
		}

		protected virtual void OnGUI ()
		{
			if (_style == null) {
				_style = new GUIStyle ();
			}
			GUI.Label (new Rect (10f, 10f, 250f, 30f), _fps.ToString ("F1") + " FPS", _style);
		}
	}
}
