/*
 * Contract for handing out shortcut keys through a try-pattern call, with Reset to restart.
 */
namespace CymeNia.Wpf.ShortCutKeyGenerator
{
    public interface IShortCutKeyGenegator
    {
        bool TryGetShortCutKey(out ShortCutKey shortCutKey);
        void Reset();
    }
}
