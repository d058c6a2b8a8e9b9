/*
 * Static helpers that tune WebBrowser controls through COM and WinINet. SetSilent reaches the
 * browser object by a COM service lookup on the document, SetZoom by reflection on a private
 * field, and both turn failures into a logged message and a false result.
 * SuppressCookiePersistence sets a WinINet option without any browser instance.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Windows.Controls;
using CymeNia.Common.Extensions;
using CymeNia.Common.Logger;

namespace CymeNia.Wpf.WebView
{
    public static class WebBrowserManager
    {
        private const int InternetOptionSuppressBehavior = 81;
        private const int InternetSuppressCookiePersist = 3;

        public static bool SetSilent(WebBrowser browser, bool silent)
        {
            if (browser == null)
            {
                throw new ArgumentNullException("browser");
            }

            // Get an IOleServiceProvider Interface from the WebBrowser component
            try
            {
                // The cast queries the document's COM object for IOleServiceProvider; a null
                // Document leads to an exception caught below.
                var serviceProvider = (IOleServiceProvider)browser.Document;
                var serviceGuid = new Guid("0002DF05-0000-0000-C000-000000000046");
                var iid = new Guid("D30C1661-CDAF-11d0-8A3E-00C04FC9E26E");
                object webBrowser;
                serviceProvider.QueryService(ref serviceGuid, ref iid, out webBrowser);
                // A late-bound property put through IDispatch sets Silent on the object that
                // QueryService returned.
                webBrowser.GetType().InvokeMember("Silent", BindingFlags.Instance | BindingFlags.Public | BindingFlags.PutDispProperty, null, webBrowser, new object[] { silent });
                return true;
            }
            catch (Exception e)
            {
                // Exceptions rejected by IsCatchableExceptionType are rethrown; the rest are
                // logged as errors and reported as false.
                if (!e.IsCatchableExceptionType())
                {
                    throw;
                }

                LoggerContext.Current.LogError("Failed to set Silent mode for WebBrowser.", e);
                return false;
            }
        }

        public static bool SetZoom(WebBrowser browser, int zoomPercentage)
        {
            const int OLECMDEXECOPT_DONTPROMPTUSER = 2;
            const int OLECMDID_OPTICAL_ZOOM = 63;

            // The inclusive range 10 to 1000 is checked before the try, so an out-of-range value
            // throws instead of returning false.
            if (zoomPercentage < 10 || zoomPercentage > 1000)
            {
                throw new ArgumentOutOfRangeException("zoomPercentage", zoomPercentage, "ZoomPercentage argument should be in range from 10 to 1000.");
            }

            try
            {
                // Reads the control's private _axIWebBrowser2 field and calls ExecWB on it
                // dynamically; a missing field or null browser throws inside the try and ends as a
                // logged warning.
                dynamic axWebBrowser = browser.GetType().GetField("_axIWebBrowser2", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(browser);
                axWebBrowser.ExecWB(OLECMDID_OPTICAL_ZOOM, OLECMDEXECOPT_DONTPROMPTUSER, zoomPercentage, ref zoomPercentage);
                return true;
            }
            catch (Exception e)
            {
                if (!e.IsCatchableExceptionType())
                {
                    throw;
                }

                LoggerContext.Current.LogWarning("Failed to set zoom for WebBrowser.", e);
                return false;
            }
        }

        public static void SuppressCookiePersistence()
        {
            // Four bytes of COM task memory hold the int option value, matching the length passed
            // below.
            var pointer = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(int)));
            Marshal.StructureToPtr(InternetSuppressCookiePersist, pointer, true);

            // A zero handle means the option is not tied to any one session handle.
            InternetSetOption(IntPtr.Zero, InternetOptionSuppressBehavior, pointer, 4);

            Marshal.FreeCoTaskMem(pointer);
        }

        [DllImport("wininet.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool InternetSetOption(IntPtr hInternet, int dwOption, IntPtr lpBuffer, int dwBufferLength);

        [ComImport]
        [Guid("6D5140C1-7436-11CE-8034-00AA006009FA")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IOleServiceProvider
        {
            /// <summary>
            /// PreserveSig returns the HRESULT as an int instead of throwing on failure.
            /// </summary>
            [PreserveSig]
            int QueryService([In] ref Guid guidService, [In] ref Guid riid, [MarshalAs(UnmanagedType.IDispatch)] out object ppvObject);
        }
    }
}
