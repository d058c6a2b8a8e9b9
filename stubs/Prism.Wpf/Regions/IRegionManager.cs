// Small stand-in for the Prism.Wpf package, written from its callers in this repo.
namespace Prism.Regions
{
    public interface IRegionManager
    {
        IRegionCollection Regions { get; }
    }
}
