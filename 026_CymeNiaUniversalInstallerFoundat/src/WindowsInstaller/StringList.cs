using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace WindowsInstaller
{
    /// <summary>
    /// COM type for the Windows Installer string list that Installer.Products returns; no member is
    /// called.
    /// </summary>
    [ComImport]
    [TypeIdentifier]
    [Guid("000C1095-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface StringList
    {
    }
}
