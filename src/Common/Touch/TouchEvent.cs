/*
 * Event types TouchManager dispatches; TouchZoom is sent with null data.
 */
namespace Common.Touch
{
    public enum TouchEvent
    {
        TouchStart,
        TouchMove,
        TouchEnd,
        TouchZoom
    }
}
