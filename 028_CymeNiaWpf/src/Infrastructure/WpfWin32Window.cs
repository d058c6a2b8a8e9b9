/*
 * Wraps a WPF window's HwndSource to expose its native handle and to add or remove Win32 message
 * hooks. Each WinMessageHook is adapted into an HwndSourceHook, and the pair is kept in a
 * dictionary. Removal can then find the exact wrapper that was registered, and adding the same
 * hook twice is ignored.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using CymeNia.Common.Win32;

namespace CymeNia.Wpf.Infrastructure
{
    public class WpfWin32Window : IWin32Window
    {
        private readonly IDictionary<WinMessageHook, HwndSourceHook> _winMessageHooks;
        private readonly HwndSource _hwndSource;

        /// <summary>
        /// When the window had no presentation source at construction, Handle is zero.
        /// </summary>
        public nint Handle => _hwndSource?.Handle ?? IntPtr.Zero;

        public WpfWin32Window(Window window)
        {
            // The window must already have its native handle at this point. Before that,
            // FromVisual returns null and the hook methods cannot use the source.
            var source = PresentationSource.FromVisual(window);
            _hwndSource = (HwndSource)source;

            _winMessageHooks = new Dictionary<WinMessageHook, HwndSourceHook>();
        }

        public void AddWinMessageHook(WinMessageHook hook)
        {
            if (_winMessageHooks.ContainsKey(hook))
            {
                return;
            }

            // The lambda only adapts one delegate signature to the other, passing handled by
            // reference so the hook can mark a message as processed.
            var hookCallback = new HwndSourceHook((IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) => hook(hwnd, msg, wParam, lParam, ref handled));
            _winMessageHooks.Add(hook, hookCallback);
            _hwndSource.AddHook(hookCallback);
        }

        public void RemoveWinMessageHook(WinMessageHook hook)
        {
            if (!_winMessageHooks.TryGetValue(hook, out var hookCallback))
            {
                return;
            }

            // The stored wrapper is removed, because a newly built wrapper would not match the
            // registered one.
            _hwndSource.RemoveHook(hookCallback);
            _winMessageHooks.Remove(hook);
        }
    }
}
