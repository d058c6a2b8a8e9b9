/*
 * Gives focus to the HTML document inside a WPF WebBrowser each time the control is loaded,
 * navigates, or finishes loading a page. All three events call one method. That method casts the
 * Document to a COM dispatch interface and invokes its focus member, skipping about:blank.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace CymeNia.Wpf.Behaviors
{
    public sealed class WebBrowserScrollBehavior : Behavior<WebBrowser>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Loaded += WebBrowserOnLoaded;
            AssociatedObject.Navigated += WebBrowserOnNavigated;
            AssociatedObject.LoadCompleted += WebBrowserOnLoadCompleted;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.Loaded -= WebBrowserOnLoaded;
            AssociatedObject.Navigated -= WebBrowserOnNavigated;
            AssociatedObject.LoadCompleted -= WebBrowserOnLoadCompleted;
        }

        private void WebBrowserOnLoaded(object sender, EventArgs e)
        {
            BringDocumentToFocus();
        }

        private void WebBrowserOnNavigated(object sender, EventArgs e)
        {
            BringDocumentToFocus();
        }

        private void WebBrowserOnLoadCompleted(object sender, EventArgs e)
        {
            BringDocumentToFocus();
        }

        private void BringDocumentToFocus()
        {
            if (AssociatedObject.Document != null)
            {
                // Focus is skipped only for the about:blank page; a null Source still proceeds to
                // the focus call.
                if (AssociatedObject.Source == null || AssociatedObject.Source.AbsoluteUri != "about:blank")
                {
                    ((DispHTMLDocument) AssociatedObject.Document).focus();
                }
            }
        }

        /// <summary>
        /// Declares just the one member that is needed. Calls go through IDispatch late binding by
        /// DispId, so the interface does not have to match the document's full vtable.
        /// </summary>
        [ComImport]
        [Guid("3050F55F-98B5-11CF-BB82-00AA00BDCE0B")]
        [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
        private interface DispHTMLDocument
        {
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [DispId(1089)]
            void focus();
        }
    }
}
