/*
 * Tracks whether the internet is reachable and raises AvailabilityChanged whenever the known state
 * flips, starting with the first result. Checks come from explicit calls, the system's
 * address-change event and a 20-second timer that runs only while offline. Every trigger goes
 * through RefreshAvailabilityAsync, which shares one running check among concurrent callers. It
 * uses version counters so an older result never overwrites a newer one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Timers;
using CymeNia.Common.Annotations;
using CymeNia.Common.Extensions;

namespace CymeNia.Common.InternetUtilities
{
    [UsedImplicitly]
    public class NetworkManager : INetworkManager
    {
        #region Constants

        private const int AttemptsCount = 3;
        private const int CheckInternetAvailabilityIntervalMs = 20000;

        #endregion

        #region Events

        public event EventHandler<NetworkAvailabilityChangedEventArgs> AvailabilityChanged;

        #endregion

        #region Fields

        private readonly IWebSiteAvailabilityChecker _webSiteAvailabilityChecker;
        private readonly IpAddressAvailabilityChecker _ipAddressAvailabilityChecker;
        private readonly INetworkManagerSettings _networkManagerSettings;
        private readonly Timer _checkInternetAvailabilityTimer;
        private readonly object _refreshInternetAvailabilityLocker;

        /// <summary>
        /// Null until the first check completes, so the first result always raises
        /// AvailabilityChanged.
        /// </summary>
        private bool? _isNetworkAvailable;
        private bool _isRefreshingAvailability;
        /// <summary>
        /// The check now running, shared by every caller that arrives before it finishes; null when
        /// no check is running.
        /// </summary>
        private Task<bool> _checkIfAnyAddressAvailableTask;
        /// <summary>
        /// _checkVersion numbers each started check, and _appliedCheckVersion holds the newest
        /// number whose result was applied.
        /// </summary>
        private int _checkVersion;
        private int _appliedCheckVersion;

        #endregion

        #region Constructors

        public NetworkManager(
            IWebSiteAvailabilityChecker webSiteAvailabilityChecker, 
            IpAddressAvailabilityChecker ipAddressAvailabilityChecker,
            INetworkManagerSettings networkManagerSettings)
        {
            _webSiteAvailabilityChecker = webSiteAvailabilityChecker;
            _ipAddressAvailabilityChecker = ipAddressAvailabilityChecker;
            _networkManagerSettings = networkManagerSettings;

            _checkInternetAvailabilityTimer = new Timer(CheckInternetAvailabilityIntervalMs);
            _checkInternetAvailabilityTimer.Elapsed += CheckInternetAvailabilityTimerOnElapsed;

            _refreshInternetAvailabilityLocker = new object();

            // NetworkAddressChanged is a static event, so this subscription keeps the instance
            // reachable.
            NetworkChange.NetworkAddressChanged += OnAvailabilityChanged;
        }

        #endregion

        #region Implementation of INetworkManager

        public async Task<bool> CheckForInternetAvailabilityAsync()
        {
            return await RefreshAvailabilityAsync();
        }

        public async void RecheckInternetAvailability()
        {
            // Drops calls made while an earlier call to this method is still refreshing, and
            // returns nothing to the caller.
            if (_isRefreshingAvailability) return;
            _isRefreshingAvailability = true;
            await RefreshAvailabilityAsync();
            _isRefreshingAvailability = false;
        }

        #endregion

        #region Event Handling

        private async void OnAvailabilityChanged (object sender, EventArgs e)
        {
            await RefreshAvailabilityAsync();
        }

        private async void CheckInternetAvailabilityTimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            await RefreshAvailabilityAsync();
        }

        #endregion

        #region Private Methods

        private async Task<bool> RefreshAvailabilityAsync ()
        {
            Task<bool> checkTask;
            int checkVersion;
            lock (_refreshInternetAvailabilityLocker)
            {
                // Example: caller A finds no task and starts check 1. Caller B arrives before it
                // ends and awaits the same task, also with version 1.
                if (_checkIfAnyAddressAvailableTask == null)
                {
                    _checkIfAnyAddressAvailableTask = CheckIfAnyAddressAvailableAsync();
                    _checkVersion++;
                }

                checkTask = _checkIfAnyAddressAvailableTask;
                checkVersion = _checkVersion;
            }

            var isAvailable = await checkTask;

            lock (_refreshInternetAvailabilityLocker)
            {
                // Only a caller still holding the current task clears it, so a newer check started
                // meanwhile stays shared.
                if (_checkIfAnyAddressAvailableTask == checkTask)
                {
                    _checkIfAnyAddressAvailableTask = null;
                }

                // A result older than one already applied is returned but not applied.
                if (checkVersion < _appliedCheckVersion)
                {
                    return isAvailable;
                }

                // Callers that shared one task carry the same version. The second one passes the
                // test above but finds the state unchanged and raises nothing.
                _appliedCheckVersion = checkVersion;

                if (_isNetworkAvailable == null || _isNetworkAvailable != isAvailable)
                {
                    // Polling runs only while offline: an online result stops the timer and an
                    // offline one starts it.
                    if (isAvailable)
                    {
                        _checkInternetAvailabilityTimer.Stop();
                    }
                    else
                    {
                        _checkInternetAvailabilityTimer.Start();
                    }

                    _isNetworkAvailable = isAvailable;

                    // The event is raised inside the lock, so handlers run while it is held and
                    // other refreshes wait for them.
                    AvailabilityChanged.RaiseEvent(this,
                        new NetworkAvailabilityChangedEventArgs(isAvailable));
                }
            }

            return isAvailable;
        }

        private async Task<bool> CheckIfAnyAddressAvailableAsync()
        {
            // IP pings go first, and the web sites are tried only when no address answers.
            var isSuccessful = await CheckIfAnyAddressAvailableAsync(_networkManagerSettings.AvailabilityCheckIpAddresses, _ipAddressAvailabilityChecker.CheckIpAddressIsAvailableAsync);
            if (isSuccessful)
            {
                return true;
            }

            return await CheckIfAnyAddressAvailableAsync(_networkManagerSettings.AvailabilityCheckSites, _webSiteAvailabilityChecker.CheckWebSiteIsAvailableAsync);
        }

        private static async Task<bool> CheckIfAnyAddressAvailableAsync<TAddress>(IReadOnlyCollection<TAddress> addresses, Func<TAddress, Task<bool>> availabilityChecker)
        {
            if (addresses.Count == 0) return false;

            for (var i = 0; i < AttemptsCount; i++)
            {
                // Each round starts a check for every address in parallel. There are at most
                // AttemptsCount rounds, so two failing sites cost six requests.
                var checkAddressIsAvailableTasks = addresses.Select(availabilityChecker).ToList();

                // WhenAny returns a finished task, so reading Result does not block. A first
                // success returns at once and leaves the other checks running.
                if ((await Task.WhenAny(checkAddressIsAvailableTasks)).Result)
                {
                    return true;
                }

                // The first check to finish failed, so this waits for the rest and accepts any
                // success before trying another round.
                if ((await Task.WhenAll(checkAddressIsAvailableTasks)).Any(availabilityResult => availabilityResult))
                {
                    return true;
                }
            }

            return false;
        }

        #endregion
    }
}
