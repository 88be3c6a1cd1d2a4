/*
 * Data for TouchEnd, carrying the position where the button was released.
 */
namespace Common.Touch
{
    public class TouchEndData : TouchData
    {
    }
}
