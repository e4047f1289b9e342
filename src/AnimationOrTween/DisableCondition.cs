/*
 * Disable rule after play; -1 and 1 line up with Reverse and Forward in Direction.
 */
namespace AnimationOrTween
{
    public enum DisableCondition
    {
        DisableAfterReverse = -1,
        DoNotDisable = 0,
        DisableAfterForward = 1,
    }
}
