/*
 * Feeds UserInactivityDetector a source whose event the test fires by hand. The detector is
 * expected to start inactive and turn active on the first report. It raises ActivityDetected only
 * once for two reports in a row, because it reports a change of state, not each event.
 */
using System;
using CymeNia.Common.UserActivityTracking;
using Xunit;

namespace CymeNia.Tests.Common
{
    public class UserActivityTests
    {
        [Fact]
        public void ReportsActivityOnceUntilTheStateFlips()
        {
            var activitySource = new ActivitySource();
            var activityCount = 0;
            using (var detector = new UserInactivityDetector(new[] { activitySource }))
            {
                detector.ActivityDetected += (sender, args) => activityCount++;
                Assert.False(detector.IsUserActive);

                activitySource.Report();
                activitySource.Report();

                Assert.True(detector.IsUserActive);
                Assert.Equal(1, activityCount);
            }
        }

        /// <summary>
        /// What the program's window reports (028's WPF detector) stands here as a plain event.
        /// </summary>
        private sealed class ActivitySource : IUserActivityDetector
        {
            public event EventHandler UserActivityDetected;

            /// <summary>
            /// The event is raised synchronously, so the detector has handled both reports before
            /// the assertions run.
            /// </summary>
            public void Report()
            {
                UserActivityDetected?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
