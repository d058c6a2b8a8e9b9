/*
 * Tracks whether the user is active by combining activity events from several detectors with a
 * periodic check. Each detector event marks the user active and restarts a stopwatch. A timer
 * every 15 seconds marks the user inactive once the stopwatch reaches InactivityDetectionInterval,
 * which is 30 minutes by default. ActivityDetected and InactivityDetected fire only when the state
 * actually changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using CymeNia.Common.Annotations;
using CymeNia.Common.Extensions;

namespace CymeNia.Common.UserActivityTracking
{
    [UsedImplicitly]
    public class UserInactivityDetector : IUserInactivityDetector, IDisposable
    {
        private static readonly TimeSpan DefaultInactivityDetectionInterval = TimeSpan.FromMinutes(30);
        private static readonly TimeSpan InactivityCheckingInterval = TimeSpan.FromSeconds(15);

        private readonly Stopwatch _lastActivityStopwatch;
        /// <summary>
        /// Ticks on a thread-pool thread, first 15 seconds after construction; detector events
        /// arrive on whichever thread raises them.
        /// </summary>
        private readonly Timer _inactivityCheckingTimer;

        /// <summary>
        /// Starts false, so the first timer tick inside the interval raises ActivityDetected even
        /// when no detector has fired.
        /// </summary>
        private bool _isUserActive;

        /// <summary>
        /// A change takes effect at the next tick, so detection can lag the interval by up to 15
        /// seconds.
        /// </summary>
        public TimeSpan InactivityDetectionInterval { get; set; }

        public bool IsUserActive
        {
            get => _isUserActive;
            private set => SetUserActiveState(value);
        }

        public event EventHandler ActivityDetected;

        public event EventHandler InactivityDetected;

        public UserInactivityDetector(IReadOnlyCollection<IUserActivityDetector> userActivityDetectors)
        {
            InactivityDetectionInterval = DefaultInactivityDetectionInterval;

            _lastActivityStopwatch = Stopwatch.StartNew();

            foreach (var userActivityDetector in userActivityDetectors)
            {
                userActivityDetector.UserActivityDetected += UserActivityDetectorOnUserActivityDetected;
            }

            _inactivityCheckingTimer = new Timer(OnInactivityCheckingTimerElapsed, null, InactivityCheckingInterval, InactivityCheckingInterval);
        }

        public void Dispose()
        {
            _inactivityCheckingTimer.Dispose();
        }

        protected virtual bool CheckIfUserIsActive()
        {
            // Derived classes can replace this test; with the defaults, 29 minutes since the last
            // activity counts as active and 30 minutes does not.
            return _lastActivityStopwatch.Elapsed < InactivityDetectionInterval;
        }

        private void UserActivityDetectorOnUserActivityDetected(object sender, EventArgs e)
        {
            IsUserActive = true;
            _lastActivityStopwatch.Restart();
        }

        private void OnInactivityCheckingTimerElapsed(object state)
        {
            IsUserActive = CheckIfUserIsActive();
        }

        private void SetUserActiveState(bool value)
        {
            if (_isUserActive != value)
            {
                _isUserActive = value;

                if (value)
                {
                    ActivityDetected.RaiseEvent(this);
                }
                else
                {
                    InactivityDetected.RaiseEvent(this);
                }
            }
        }
    }
}
