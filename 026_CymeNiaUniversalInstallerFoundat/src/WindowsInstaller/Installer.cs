/*
 * Declares a late-bound COM dispatch interface named Installer in the WindowsInstaller namespace.
 * It exposes a read-only string indexer keyed by product and attribute, and a Products list.
 * ComImport with TypeIdentifier and the Guid lets the runtime treat this local declaration as the
 * same COM type declared elsewhere. Calls go through IDispatch using the given DispId values.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace WindowsInstaller
{
    [ComImport]
    [TypeIdentifier]
    [Guid("000C1090-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Installer
    {
        /// <summary>
        /// IndexerName makes the indexer appear to COM and .NET callers as a ProductInfo property.
        /// Both arguments are marshalled as BSTR strings, and so is the returned value.
        /// </summary>
        [IndexerName("ProductInfo")]
        [DispId(18)]
        string this[[MarshalAs(UnmanagedType.BStr), In] string Product, [MarshalAs(UnmanagedType.BStr), In] string Attribute]
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(18)]
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Returns the products as a StringList COM interface pointer.
        /// </summary>
        [DispId(35)]
        StringList Products
        {
            [DispId(35)]
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
