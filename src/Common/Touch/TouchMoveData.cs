/*
 * Data for TouchMove, sent while the button is held and the position has changed.
 */
namespace Common.Touch
{
    public class TouchMoveData : TouchData
    {
    }
}
