/*
 * Queues analytics view and action tracking calls and forwards them to a wrapped IAnalyticsService
 * in arrival order, without making callers wait. Each public Track method packs its arguments into
 * a private request object, enqueues it and then tries to start a drain loop. Only the caller that
 * obtains the locker's access runs that loop. The loop awaits each request before dequeuing the
 * next, so one drain never has two calls to the wrapped service in flight at once.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using CymeNia.Common.Threading;

namespace CymeNia.Analytics
{
    public class BufferingAnalyticsService
    {
        private readonly IAnalyticsService _analyticsService;
        /// <summary>
        /// Shared between any number of calling threads and the single draining loop.
        /// </summary>
        private readonly ConcurrentQueue<TrackRequest> _trackRequests;
        /// <summary>
        /// Keeps a second drain loop from starting while one is already running.
        /// </summary>
        private readonly IResourceLocker _trackRequestsLocker;

        public BufferingAnalyticsService(IAnalyticsService analyticsService)
        {
            _analyticsService = analyticsService;
            _trackRequests = new ConcurrentQueue<TrackRequest>();
            _trackRequestsLocker = new ResourceLocker();
        }

        public void TrackView(string path, string name)
        {
            var trackRequest = new TrackViewRequest(path, name);
            EnqueueTrackRequest(trackRequest);
        }

        public void TrackAction(string category, string action, string label = null, int value = 0)
        {
            // Null view path and name route the short overload to the wrapped service's
            // six-argument TrackActionAsync.
            TrackAction(category, action, null, null, label, value);
        }

        public void TrackAction(string category, string action, string viewPath, string viewName,
            string label = null, int value = 0)
        {
            var trackRequest = new TrackActionRequest(category, action, viewPath, viewName, label, value);
            EnqueueTrackRequest(trackRequest);
        }

        private void EnqueueTrackRequest(TrackRequest trackRequest)
        {
            // The request is enqueued before the drain attempt, so a loop already running in
            // another caller can still dequeue it.
            _trackRequests.Enqueue(trackRequest);
            TryStartProcessTrackRequests();
        }

        /// <summary>
        /// Fire-and-forget so callers never wait; an exception thrown by a tracking call is caught
        /// and that request dropped, so it does not escape this async void method.
        /// </summary>
        private async void TryStartProcessTrackRequests()
        {
            bool hasLock;
            // The using block releases the access only after the while loop ends, so the lock is
            // held across every await in the drain.
            using (_trackRequestsLocker.TryGetAccess(out hasLock))
            {
                // A caller that cannot get access returns at once and leaves its queued request to
                // the running loop.
                if (!hasLock)
                    return;

                // The loop stops as soon as TryDequeue finds the queue empty.
                while (_trackRequests.TryDequeue(out var trackRequest))
                {
                    try
                    {
                        // The bool result is not inspected.
                        await trackRequest.ExecuteRequestAsync(_analyticsService);
                    }
                    catch (Exception)
                    {
                        // A request that throws is dropped so the remaining requests still go out.
                    }
                }
            }
        }

        /// <summary>
        /// The common base lets one queue hold both view and action requests, each replaying its
        /// own call on the service.
        /// </summary>
        private abstract class TrackRequest
        {
            public abstract Task<bool> ExecuteRequestAsync(IAnalyticsService analyticsService);
        }

        private sealed class TrackViewRequest : TrackRequest
        {
            private readonly string _path;
            private readonly string _name;

            public TrackViewRequest(string path, string name)
            {
                _path = path;
                _name = name;
            }

            public override Task<bool> ExecuteRequestAsync(IAnalyticsService analyticsService)
            {
                return analyticsService.TrackViewAsync(_path, _name);
            }
        }

        private sealed class TrackActionRequest : TrackRequest
        {
            private readonly string _category;
            private readonly string _action;
            private readonly string _viewPath;
            private readonly string _viewName;
            private readonly string _label;
            private readonly int _value;

            public TrackActionRequest(string category, string action, string viewPath, string viewName, string label,
                int value)
            {
                _viewPath = viewPath;
                _viewName = viewName;
                _category = category;
                _action = action;
                _label = label;
                _value = value;
            }

            public override Task<bool> ExecuteRequestAsync(IAnalyticsService analyticsService)
            {
                return analyticsService.TrackActionAsync(_category, _action, _viewPath,
                    _viewName, _label, _value);
            }
        }
    }
}
