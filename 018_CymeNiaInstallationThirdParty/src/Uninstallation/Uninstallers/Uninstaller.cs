/*
 * Runs one uninstall in a fixed order. It reports Preparing and returns success at once if the
 * product is not installed. Otherwise it reports Uninstalling, runs the pre-actions in order, runs
 * the behavior, checks its exit code against the behavior's success list, runs the post-actions
 * and reports Completed or Failed. Catchable exceptions anywhere in that sequence are logged and
 * turned into Failed; other exceptions are rethrown.
 */
using CymeNia.Common.Extensions;
using CymeNia.Common.Logger;
using CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers.Behaviors;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers
{
    public sealed class Uninstaller : IUninstaller
    {
        private readonly ThirdParties _thirdParty;
        private readonly UninstallerConfig _uninstallerConfig;
        private readonly IUninstallerBehavior _uninstallerBehavior;

        public Uninstaller(ThirdParties thirdParty, UninstallerConfig uninstallerConfig, IUninstallerBehavior uninstallerBehavior)
        {
            _thirdParty = thirdParty;
            _uninstallerConfig = uninstallerConfig;
            _uninstallerBehavior = uninstallerBehavior;
        }

        public async Task<UninstallationStatus> UninstallAsync(IProgress<UninstallationProgress> progress)
        {
            // Reported outside the try block, so an exception from the progress handler here is
            // not converted into Failed.
            progress.Report(new UninstallationProgress(UninstallationState.Preparing));
            try
            {
                LoggerContext.Current.Log(string.Format("Start {0} uninstallation.", _thirdParty));

                // An already absent product counts as success, and neither pre- nor post-actions
                // run.
                if (!_uninstallerConfig.CheckInstalled())
                {
                    progress.Report(new UninstallationProgress(UninstallationState.Completed));
                    return UninstallationStatus.Succeeded;
                }

                progress.Report(new UninstallationProgress(UninstallationState.Uninstalling));


                // Runs after Uninstalling is reported, so a failing pre-action moves progress from
                // Uninstalling to Failed.
                var isPreUninstallSuccessful = await ExecutePreUninstallActionsAsync();

                if (!isPreUninstallSuccessful)
                {
                    LoggerContext.Current.LogWarning("--Failed to execute pre-uninstall actions.");

                    progress.Report(new UninstallationProgress(UninstallationState.Failed));
                    return UninstallationStatus.Failed;
                }

                // Arguments is never null, because UninstallerConfig replaces null with an empty
                // string.
                var exitCode = await _uninstallerBehavior.UninstallAsync(_uninstallerConfig.Arguments);

                // Example: an exit code of 3010 with the list {0, 3010} gives success, while a
                // null exit code always gives failure.
                var isSuccess = exitCode != null && _uninstallerBehavior.SuccessfulExitCodes.Contains(exitCode.Value);

                // Post-actions run whether or not the uninstall succeeded, and before the final
                // progress report. If one throws, no Completed or Failed state is reported and the
                // catch returns Failed.
                ExecutePostUninstallActions();

                progress.Report(new UninstallationProgress(isSuccess ? UninstallationState.Completed : UninstallationState.Failed));

                if (isSuccess)
                {
                    LoggerContext.Current.Log(string.Format("{0} uninstalled.", _thirdParty));
                }
                else
                {
                    LoggerContext.Current.LogWarning(string.Format("Failed to uninstall {0}. Exit code: {1}", _thirdParty,
                        exitCode));
                }

                return isSuccess ? UninstallationStatus.Succeeded : UninstallationStatus.Failed;
            }
            catch (Exception exception)
            {
                // Only exception types accepted by this extension become Failed. The catch path
                // reports no final progress state, and other exceptions are rethrown with their
                // stack intact.
                if (exception.IsCatchableExceptionType())
                {
                    LoggerContext.Current.LogWarning(string.Format("Failed to uninstall {0}.", _thirdParty), exception);
                    return UninstallationStatus.Failed;
                }
                else
                {
                    throw;
                }
            }
        }

        private async Task<bool> ExecutePreUninstallActionsAsync()
        {
            // An empty list skips the log lines and counts as success.
            if (_uninstallerConfig.PreUninstallActions.Count == 0)
            {
                return true;
            }

            LoggerContext.Current.Log("--Executing pre-uninstall actions...");

            foreach (var preUninstallAction in _uninstallerConfig.PreUninstallActions)
            {
                // Actions are awaited one at a time in list order; the first false result skips
                // every later action.
                var isActionSuccessful = await preUninstallAction();
                if (!isActionSuccessful)
                {
                    return false;
                }
            }

            LoggerContext.Current.Log("--Finish executing pre-uninstall actions...");

            return true;
        }

        private void ExecutePostUninstallActions()
        {
            if (_uninstallerConfig.PostUninstallActions.Count == 0)
            {
                return;
            }

            LoggerContext.Current.Log("--Executing post-uninstall actions...");

            foreach (var postUninstallAction in _uninstallerConfig.PostUninstallActions)
            {
                // Runs synchronously in list order; results are not checked, and an exception
                // stops the remaining actions.
                postUninstallAction();
            }

            LoggerContext.Current.Log("--Finish executing post-uninstall actions...");
        }
    }
}
