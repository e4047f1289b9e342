/*
 * Fourteen members take implicit values 0 to 13 in declared order, so inserting one renumbers
 * every member after it.
 */
namespace AnimationOrTween
{
    // Trigger condition used by the animations
    public enum Trigger
    {
        OnClick,
        OnHover,
        OnPress,
        OnHoverTrue,
        OnHoverFalse,
        OnPressTrue,
        OnPressFalse,
        OnActivate,
        OnActivateTrue,
        OnActivateFalse,
        OnDoubleClick,
        OnSelect,
        OnSelectTrue,
        OnSelectFalse,
    }
}
