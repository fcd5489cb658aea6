using UnityEngine;
using UnityEngine.EventSystems;

namespace MELROREN.MultiTouch
{
	/// <summary>
	/// A pinch of two touches: its center on the screen, how far the center moved and how much the pinch scaled since the last event.
	/// </summary>
	public class PinchEventData : BaseEventData
	{
		public PinchEventData( EventSystem eventSystem ) : base( eventSystem )
		{
		}

		public Vector2 Center { get; set; }

		public Vector2 Delta { get; set; }

		public float ScaleDelta { get; set; }
	}
}
