/*
 * Changes that BattleModel announces; only AddBricks carries data, an AddBricksData.
 */
namespace Play.Scene.Impl.Battle
{
    public enum BattleModelEvent
    {
        AddBricks,
        TargetPositionUpdate,
        ShapeUpdate
    }
}
