using Common.Event;
using UnityEngine;

namespace Common.Touch
{
    /// <summary>
    /// Turns mouse button 0 into touches (pressed, moved while held, released) and a turned wheel
    /// into a zoom; Update runs once a frame.
    /// </summary>
    public class TouchManager : EventDispatcher
    {
        private Vector3 mPosition;

        public static TouchManager Instance
        {
            get;
        } = new TouchManager();

        public void Update()
        {
            Vector3 position = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                Dispatch(TouchEvent.TouchStart, new TouchData { position = position });
            }
            else if (Input.GetMouseButton(0) && position != mPosition)
            {
                Dispatch(TouchEvent.TouchMove, new TouchMoveData { position = position });
            }
            else if (Input.GetMouseButtonUp(0))
            {
                Dispatch(TouchEvent.TouchEnd, new TouchEndData { position = position });
            }
            if (Input.mouseScrollDelta.y != 0)
            {
                Dispatch(TouchEvent.TouchZoom, null);
            }
            mPosition = position;
        }
    }
}
