/*
 * Raises an asynchronous event by invoking every subscribed handler with the same sender and
 * arguments and awaiting all returned tasks together, and does nothing when there are no
 * subscribers.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace CymeNia.Common.AsyncEvents
{
    public static class AsyncEventHandlerExtensions
    {
        public static async Task RaiseEventAsync<TEventArgs>(this AsyncEventHandler<TEventArgs> asyncEventHandler, object sender, TEventArgs eventArgs) where TEventArgs : EventArgs
        {
            if (asyncEventHandler == null)
                return;
            await Task.WhenAll(asyncEventHandler.GetInvocationList().Cast<AsyncEventHandler<TEventArgs>>().Select(callback => callback(sender, eventArgs)));
        }
    }
}
