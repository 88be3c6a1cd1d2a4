/*
 * Enum values follow the declared order: WAITING 0, WARNING 1, DROP 2.
 */
namespace Play.Scene.Impl.Battle
{
    public enum SceneState
    {
        WAITING,
        WARNING,
        DROP
    }
}
