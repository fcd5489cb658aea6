using UnityEngine.EventSystems;

namespace MELROREN.MultiTouch
{
	public interface IBeginPinchHandler : IEventSystemHandler
	{
		// functions that can be called via the messaging system
		void OnBeginPinch( PinchEventData pinchEvent);
	}

	public interface IEndPinchHandler : IEventSystemHandler
	{
		// functions that can be called via the messaging system
		void OnEndPinch( PinchEventData pinchEvent);
	}

	public interface IPinchHandler : IEventSystemHandler
	{
		// functions that can be called via the messaging system
		void OnPinch( PinchEventData pinchEvent);
	}
	
}
