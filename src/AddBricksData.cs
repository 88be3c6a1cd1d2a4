/*
 * Carries the list of tiles that an AddBricks event has just raised.
 */
using System.Collections.Generic;

namespace Play.Scene.Impl.Battle
{
    public class AddBricksData
    {
        public List<int> positions;
    }
}
