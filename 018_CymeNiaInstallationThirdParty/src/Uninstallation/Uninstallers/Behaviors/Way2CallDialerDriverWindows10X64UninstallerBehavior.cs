/*
 * Removes a dialer driver by deleting its files and registry data directly, without launching any
 * uninstaller, and ignores the arguments parameter. On a background task it cleans the
 * system-directory files first and then the registry. It returns 0 on success, or -1 after logging
 * a failure that IsCatchableExceptionType accepts. The registry step removes each telephony
 * provider entry whose file name equals one of two provider files, lowers NumProviders, and
 * deletes the vendor keys under both software views. Two helpers list the system directories and
 * the driver file names; some names, such as drivers\ScIPTsa.sys, are subpaths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.Logger;
using CymeNia.Common.RegistryManagement;
using CymeNia.Common.SystemUtilities;
using CymeNia.Common.Extensions;

namespace CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers.Behaviors
{
    internal sealed partial class Way2CallDialerDriverWindows10X64UninstallerBehavior : IUninstallerBehavior
    {
        /// <summary>
        /// These two provider files appear in the driver file list and are also the values matched
        /// in the telephony Providers key.
        /// </summary>
        private const string Way2CallX32TelephonyServiceProviderFileName = "ScTspML.tsp";
        private const string Way2CallX64TelephonyServiceProviderFileName = "ScTsp64.tsp";

        private readonly IFileManager _fileManager;
        private readonly IRegistryEditor _registryEditor;
        private readonly IEnvironmentInfoService _environmentInfoService;

        public IReadOnlyCollection<int> SuccessfulExitCodes { get; }

        public Way2CallDialerDriverWindows10X64UninstallerBehavior(IFileManager fileManager,
            IRegistryEditor registryEditor, IEnvironmentInfoService environmentInfoService)
        {
            _fileManager = fileManager;
            _registryEditor = registryEditor;
            _environmentInfoService = environmentInfoService;
            // Only 0 counts as success; the -1 from the catch block is therefore always reported
            // as failure.
            SuccessfulExitCodes = new[] { 0 };
        }

        public async Task<int?> UninstallAsync(string arguments = null)
        {
            int exitCode = await Task.Run(() =>
            {
                try
                {
                    CleanUpWay2CallDialerDriverFilesInSystemDirectories();
                    // The registry is touched only if the file cleanup finished without throwing,
                    // and an exception in either step skips everything after it.
                    CleanUpWay2CallDialerDriverRegistryData();

                    return 0;
                }
                catch (Exception ex)
                {
                    LoggerContext.Current.LogError(
                        "An error occured while uninstalling Way2Call driver on Windows 10.", ex);

                    // Exceptions that IsCatchableExceptionType rejects are rethrown after logging,
                    // so they fault the returned task instead of producing -1.
                    if (!ex.IsCatchableExceptionType())
                    {
                        throw;
                    }
                    return -1;
                }
            });
            return exitCode;
        }

        private void CleanUpWay2CallDialerDriverRegistryData()
        {
            CleanUpWay2CallDialerDriverTelephonyRegistryData(Way2CallX32TelephonyServiceProviderFileName);
            CleanUpWay2CallDialerDriverTelephonyRegistryData(Way2CallX64TelephonyServiceProviderFileName);
            _registryEditor.DeleteRegistryKey(@"SOFTWARE\Wow6432Node\Way2Call");
            // Both the 32-bit view key under Wow6432Node and the native key are deleted after the
            // provider entries are removed.
            _registryEditor.DeleteRegistryKey(@"SOFTWARE\Way2Call");
        }

        private void CleanUpWay2CallDialerDriverTelephonyRegistryData(string telephonyServiceProvider)
        {
            // Collects every value under Providers whose name starts with ProviderFileName,
            // ignoring case, together with its string value, and keeps the one equal to the given
            // file name. SingleOrDefault throws if two entries hold that name, which lands in the
            // catch in UninstallAsync.
            var telephonyKeyMatch = _registryEditor.GetValueNames(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Telephony\Providers")
                .Where(vn => vn.StartsWith("ProviderFileName", StringComparison.InvariantCultureIgnoreCase))
                .Select(vn => new
                {
                    ProviderFileNameValueName = vn,
                    ProviderFileNameValue = _registryEditor.GetRegistryValue<string>
                        (@"SOFTWARE\Microsoft\Windows\CurrentVersion\Telephony\Providers", vn)
                }).SingleOrDefault(re => re.ProviderFileNameValue == telephonyServiceProvider);
            if (telephonyKeyMatch == null)
            {
                // A provider that is not registered is skipped, and NumProviders is left
                // unchanged.
                return;
            }

            string providerFileNameValueName = telephonyKeyMatch.ProviderFileNameValueName;
            // The numeric suffix is the provider index. For example, ProviderFileName3 gives 3 and
            // therefore the paired ProviderID3. A non-numeric suffix makes int.Parse throw.
            int providerId = int.Parse(providerFileNameValueName.Substring("ProviderFileName".Length));
            string providerIdValueName = $"{"ProviderID"}{providerId}";

            _registryEditor.DeleteRegistryValue(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Telephony\Providers",
                providerFileNameValueName);
            _registryEditor.DeleteRegistryValue(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Telephony\Providers",
                providerIdValueName);

            int providersCount = _registryEditor
                .GetRegistryValue<int>(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Telephony\Providers", "NumProviders");
            // The count drops by one for each removed provider, e.g. 5 becomes 4. With both
            // provider files registered, two calls lower it by two.
            --providersCount;
            _registryEditor.SetRegistryValue(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Telephony\Providers",
                "NumProviders", providersCount);
        }

        private IReadOnlyCollection<string> GetSystemDirectories()
        {
            string systemDirectory = _environmentInfoService.SystemDirectory;
            string systemX86Directory = _environmentInfoService.SystemX86Directory;
            // A 32-bit process on 64-bit Windows is redirected from System32 to SysWOW64, so the
            // path is rewritten to sysnative to reach the real 64-bit directory.
            if (!_environmentInfoService.Is64BitProcess && _environmentInfoService.Is64BitOperatingSystem)
            {
                int systemIndex = systemDirectory.IndexOf("System32", StringComparison.InvariantCultureIgnoreCase);
                if (systemIndex > 0)
                {
                    // Remove keeps only the text before System32, e.g. C:\Windows\system32 becomes
                    // C:\Windows\sysnative. An index of 0 or -1 leaves the path unchanged.
                    systemDirectory = systemDirectory.Remove(systemIndex) + "sysnative";
                }
            }
            // The native directory comes first, then the 32-bit one.
            return new[] { systemDirectory, systemX86Directory };
        }

        private static IReadOnlyCollection<string> GetWay2CallDialerDriverFiles()
        {
            // Names are relative to a system directory, so drivers\ScIPTsa.sys resolves under its
            // drivers subfolder.
            return new[]
            {
                "TestWiz.exe",
                "scwiz32.exe",
                @"drivers\ScIPTsa.sys",
                "ml_setup.exe",
                Way2CallX32TelephonyServiceProviderFileName,
                Way2CallX64TelephonyServiceProviderFileName
            };
        }
    }
}
