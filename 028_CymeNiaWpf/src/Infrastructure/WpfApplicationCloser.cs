/*
 * Notifies OnApplicationClosing subscribers first and then closes the application. A normal close
 * calls Shutdown through the dispatcher. A forced close, or one with no WPF Application, exits the
 * process with code 0.
 */
using CymeNia.Common;
using CymeNia.Common.Annotations;
using System;
using System.Windows;
using CymeNia.Common.Extensions;

namespace CymeNia.Wpf.Infrastructure
{
    [UsedImplicitly]
    public class WpfApplicationCloser : IApplicationCloser
    {
        public event EventHandler OnApplicationClosing;

        public void Close(bool force = false)
        {
            OnApplicationClosing.RaiseEvent(this);

            if (Application.Current != null && !force)
            {
                // Regular close.
                Application.Current.Dispatcher.Invoke(() => { Application.Current.Shutdown(); });
            }
            else
            {
                // Force close.
                Environment.Exit(0);
            }
        }
    }
}
