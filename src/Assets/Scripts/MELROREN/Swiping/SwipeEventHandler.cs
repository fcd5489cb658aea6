/*
 * Carries one swipe's start and end positions, velocity and pointer id through Unity's event
 * system as BaseEventData.
 */
using UnityEngine.EventSystems;

namespace  MELROREN.Swiping
{
    public class SwipeEventData : BaseEventData
    {
        public SwipeEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }


        public UnityEngine.Vector2 start;
        public UnityEngine.Vector2 end;
        public float velocity;
        public int pointerId;
    }

}
