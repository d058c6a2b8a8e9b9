/*
 * A ShowVirtualKeyboardOnFocusedBaseBehavior variant whose ShouldShowVirtualKeyboard condition is
 * always true.
 */
namespace CymeNia.Wpf.Behaviors
{
    public sealed class ShowVirtualKeyboardOnFocusedBehavior : ShowVirtualKeyboardOnFocusedBaseBehavior
    {
        protected override bool ShouldShowVirtualKeyboard
        {
            get { return true; }
        }
    }
}
