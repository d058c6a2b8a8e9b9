/*
 * Names the updater's interface levels: none at all, or reduced.
 */
namespace CymeNia.Deployment.AdvancedInstaller.Updater
{
	public enum GuiMode
	{
		NoGui = 0,
		ReducedGui = 1
	}
}
