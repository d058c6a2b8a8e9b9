/*
 * Raises asynchronous events by starting every subscriber at once and awaiting them together. The
 * returned task completes when all handlers have finished.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CymeNia.Common.Extensions
{
    public static class EventHandlerAsyncExtensions
    {
        public static async Task RaiseEventAsync(this EventHandlerAsync eventHandler, object sender)
        {
            var handler = Volatile.Read(ref eventHandler);

            if (handler == null)
            {
                return;
            }

            // Handlers are invoked in list order but not awaited one by one. WhenAll faults if any
            // handler task faults, and awaiting it rethrows the first exception.
            await Task.WhenAll(handler.GetInvocationList()
                .Cast<EventHandlerAsync>()
                .Select(callback => callback(sender, System.EventArgs.Empty)));
        }

        public static async Task RaiseEventAsync<T>(this EventHandlerAsync<T> eventHandler, object sender, T e) where T : System.EventArgs
        {
            var handler = Volatile.Read(ref eventHandler);

            if (handler == null)
            {
                return;
            }

            await Task.WhenAll(handler.GetInvocationList()
                .Cast<EventHandlerAsync<T>>()
                .Select(callback => callback(sender, e)));
        }
    }
}
