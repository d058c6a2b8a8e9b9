/*
 * Null-safe raise helpers. An event with no subscribers is a null delegate, and calling these
 * extensions on it does nothing instead of throwing.
 */
using System;
using System.Threading;

namespace CymeNia.Common.Extensions
{
    public static class EventHandlerExtensions
    {
        public static void RaiseEvent(this EventHandler eventHandler, object sender)
        {
            var handler = Volatile.Read(ref eventHandler);
            if (handler != null)
            {
                handler(sender, EventArgs.Empty);
            }
        }

        public static void RaiseEvent<T>(this EventHandler<T> eventHandler, object sender, T e) where T : EventArgs
        {
            var handler = Volatile.Read(ref eventHandler);
            if (handler != null)
            {
                // Handlers run synchronously on the caller's thread, in subscription order.
                handler(sender, e);
            }                
        }
    }
}
