/*
 * Kind of single downloaded installer file: MSI package or executable.
 */
namespace CymeNia.Installation.ThirdParty.Installation.Installers.Behaviors
{
    internal enum SingleFileType
    {
        Msi,
        Exe
    }
}
