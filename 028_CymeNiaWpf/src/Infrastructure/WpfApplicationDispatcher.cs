/*
 * Runs actions on the WPF application's UI thread at Normal priority. Invoke waits for the action
 * to finish, and BeginInvoke queues it without waiting.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using CymeNia.Common;
using CymeNia.Common.Annotations;

namespace CymeNia.Wpf.Infrastructure
{
    [UsedImplicitly]
    public class WpfApplicationDispatcher : IApplicationDispatcher
    {
        public void Invoke(Action method)
        {
            // Application.Current must exist, otherwise this throws.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, method);
        }

        public void BeginInvoke(Action method)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, method);
        }
    }
}
