/*
 * Play direction with explicit values -1, 0 and 1, so reordering the members keeps each value.
 */
namespace AnimationOrTween
{
    public enum Direction
    {
        Reverse = -1,
        Toggle = 0,
        Forward = 1,
    }
}
