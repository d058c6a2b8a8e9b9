/*
 * Decides which software-management page the installer should open, based on command-line switches
 * read at startup or passed with a later request. Each Check method reads
 * Environment.GetCommandLineArgs on its first call, caches the answer and sets a matching flag, so
 * later calls return the cached value. The Cancel methods and OnNewRequestReceived write to the
 * same cached fields and flags, so whatever they store is what later Check calls return.
 * OnNewRequestReceived records only the first request it finds and raises
 * SoftwareManagementPageRequested for that page. Each switch must equal a whole argument, and case
 * is ignored.
 */
using System;
using CymeNia.Common.Annotations;
using CymeNia.Common.Extensions;
using CymeNia.Installation.ThirdParty;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.Foundation.SoftwareManagement;

namespace CymeNia.UniversalInstaller.Foundation.DriverInstallation
{
    [UsedImplicitly]
    public sealed class InstallationRequestService : IInstallationRequestService, IInstallationRequestAware
    {
        /// <summary>
        /// These literals are compared against whole arguments with InvariantCultureIgnoreCase, so
        /// "-UNINSTALLDRIVERS" matches but "-uninstallDrivers=1" does not.
        /// </summary>
        private const string UninstallDriverPageRequestParameter = "-uninstallDrivers";
        private const string UninstallConnectorPageRequestParameter = "-uninstallConnector";

        /// <summary>
        /// Cached answers; they are meaningful only once the matching flag below is true.
        /// </summary>
        private bool _uninstallDriverPageRequested;
        private bool _uninstallConnectorPageRequested;
        private ThirdParties? _requestedDriver;

        /// <summary>
        /// Once true, the Check method stops reading the process arguments. The flag is set by the
        /// first Check call, by Cancel or by a matching new request.
        /// </summary>
        private bool _isUninstallDriverPageRequestValueGot;
        private bool _isUninstallConnectorPageRequestValueGot;
        private bool _isInstallDriverRequestValueGot;

        /// <summary>
        /// On the first call this reads the process's own startup arguments; every later call
        /// returns the cached value, even if the state has changed since.
        /// </summary>
        public bool CheckIfUninstallDriversPageRequested()
        {
            if(!_isUninstallDriverPageRequestValueGot)
            {
                var installerArgs = Environment.GetCommandLineArgs();
                _uninstallDriverPageRequested = CheckIfShouldShowUninstallDriversPage(installerArgs);
                _isUninstallDriverPageRequestValueGot = true;
            }

            return _uninstallDriverPageRequested;
        }

        public bool CheckIfUninstallConnectorPageRequested()
        {
            if(!_isUninstallConnectorPageRequestValueGot)
            {
                var installerArgs = Environment.GetCommandLineArgs();
                _uninstallConnectorPageRequested = CheckIfShouldShowUninstallConnectorPage(installerArgs);
                _isUninstallConnectorPageRequestValueGot = true;
            }

            return _uninstallConnectorPageRequested;
        }

        /// <summary>
        /// The flag is set as well as the value cleared, so a later Check does not re-read startup
        /// arguments that still contain the switch and bring the request back.
        /// </summary>
        public void CancelUninstallDriversPageRequest()
        {
            _uninstallDriverPageRequested = false;
            _isUninstallDriverPageRequestValueGot = true;
        }

        public void CancelUninstallConnectorPageRequest()
        {
            _uninstallConnectorPageRequested = false;
            _isUninstallConnectorPageRequestValueGot = true;
        }

        /// <summary>
        /// Returns the third party whose switch was found, or null when none was; the cache and its
        /// flag work like the two bool requests.
        /// </summary>
        public ThirdParties? CheckIfInstallDriversPageRequested()
        {
            if(!_isInstallDriverRequestValueGot)
            {
                var installerArgs = Environment.GetCommandLineArgs();
                _requestedDriver = CheckIfShouldShowInstallDriversPage(installerArgs);
                _isInstallDriverRequestValueGot = true;
            }
            return _requestedDriver;
        }

        public void CancelInstallDriversPageRequest()
        {
            _requestedDriver = null;
            _isInstallDriverRequestValueGot = true;
        }

        /// <summary>
        /// Checked in a fixed order: uninstall drivers, then uninstall connector, then install
        /// drivers. Only the first match is stored and raised, and the other cached requests are
        /// left as they were. Returns false and changes nothing when no switch matches.
        /// </summary>
        public bool OnNewRequestReceived(string[] args)
        {
            if(CheckIfShouldShowUninstallDriversPage(args))
            {
                // Chained assignment: sets both the cached request and its flag to true.
                _uninstallDriverPageRequested = _isUninstallDriverPageRequestValueGot = true;
                SoftwareManagementPageRequested.RaiseEvent(this,
                    new SoftwareManagementPageRequestedEventArgs(SoftwareManagementPage.UninstallDrivers));
                return true;
            }

            if(CheckIfShouldShowUninstallConnectorPage(args))
            {
                _uninstallConnectorPageRequested = _isUninstallConnectorPageRequestValueGot = true;
                SoftwareManagementPageRequested.RaiseEvent(this,
                    new SoftwareManagementPageRequestedEventArgs(SoftwareManagementPage.UninstallConnector));
                return true;
            }

            var requestedDriver = CheckIfShouldShowInstallDriversPage(args);
            if(requestedDriver.HasValue)
            {
                _requestedDriver = requestedDriver;
                _isInstallDriverRequestValueGot = true;
                SoftwareManagementPageRequested.RaiseEvent(this,
                    new SoftwareManagementPageRequestedEventArgs(SoftwareManagementPage.InstallDrivers));
                return true;
            }

            return false;
        }

        private static bool CheckIfShouldShowUninstallDriversPage(string[] arguments)
        {
            // Array.Exists returns true when any argument equals the switch ignoring case; an
            // empty array gives false.
            return Array.Exists(arguments,
                arg => string.Compare(arg, UninstallDriverPageRequestParameter, StringComparison.InvariantCultureIgnoreCase) == 0);
        }

        private static bool CheckIfShouldShowUninstallConnectorPage(string[] arguments)
        {
            return Array.Exists(arguments,
                arg => string.Compare(arg, UninstallConnectorPageRequestParameter, StringComparison.InvariantCultureIgnoreCase) == 0);
        }

        /// <summary>
        /// Builds a switch "-" plus the enum member name for each value, in the order
        /// Enum.GetValues returns them, and returns the first that matches. If the arguments hold
        /// two such switches, the member listed earlier wins. A member named Abc matches "-abc" as
        /// well as "-Abc".
        /// </summary>
        private static ThirdParties? CheckIfShouldShowInstallDriversPage(string[] arguments)
        {
            foreach(ThirdParties thirdParty in Enum.GetValues(typeof(ThirdParties)))
            {
                if(Array.Exists(arguments,
                    arg => string.Compare(arg, $"-{thirdParty}", StringComparison.InvariantCultureIgnoreCase) == 0))
                {
                    return thirdParty;
                }
            }
            return null;
        }

        /// <summary>
        /// Raised only from OnNewRequestReceived; the startup Check methods never raise it.
        /// </summary>
        public event EventHandler<SoftwareManagementPageRequestedEventArgs> SoftwareManagementPageRequested;
    }
}
