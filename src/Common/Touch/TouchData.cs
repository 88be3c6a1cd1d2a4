/*
 * Screen position of the mouse when a touch event was raised.
 */
using UnityEngine;

namespace Common.Touch
{
    public class TouchData
    {
        public Vector2 position;
    }
}
