/*
 * Test doubles for the installation tests. SetupLauncher records every launch or execution as
 * "path arguments". It runs nothing itself: ExecuteFile answers at once through the replaceable
 * Run function, and LaunchFile only stores the exit callback so a test can call OnExited later.
 * InstalledMsiProducts answers product and upgrade-code queries from one dictionary.
 * ApplicationSettings writes into another assembly's generated settings through reflection.
 */
using System;
using System.Collections.Generic;
using System.Net;
using CymeNia.Common.SystemUtilities;
using CymeNia.Common.SystemUtilities.FileExecution;
using CymeNia.Common.InternetUtilities;

namespace CymeNia.Tests.Installation
{
    /// <summary>
    /// Replaces the Windows process start: each call is recorded, then Run plays the setup or
    /// uninstaller and gives its exit code.
    /// </summary>
    internal sealed class SetupLauncher : ILauncher
    {
        public readonly List<string> Calls = new List<string>();

        /// <summary>
        /// By default every executed file reports exit code 0.
        /// </summary>
        public Func<string, string, int?> Run = (path, arguments) => 0;

        public Action<int> OnExited;

        /// <summary>
        /// This overload passes a null callback, which clears any OnExited kept from an earlier
        /// launch.
        /// </summary>
        public bool LaunchFile(string path, string arguments, bool runAsAdmin, bool useShellExecute) => LaunchFile(path, null, arguments, runAsAdmin, useShellExecute);

        public bool LaunchFile(string path, Action<int> onExited, string arguments, bool runAsAdmin, bool useShellExecute)
        {
            Calls.Add(path + " " + arguments);
            // Only the most recent callback is kept; each launch overwrites it.
            OnExited = onExited;
            return true;
        }

        public bool LaunchAsNonAdmin(string path) => throw new NotSupportedException();

        public void LaunchUri(Uri uri) => throw new NotSupportedException();

        public int? ExecuteFile(string path, string args, bool isAsynchronously, bool shouldWaitForExit, bool inheritConsole)
        {
            Calls.Add(path + " " + args);
            return Run(path, args);
        }

        public FileExecutionResult ExecuteFile(string path, FileExecutionOptions fileExecutionOptions) =>
            new FileExecutionResult(ExecuteFile(path, fileExecutionOptions.Arguments, false, true, false));

        /// <summary>
        /// Always reports the process as not running.
        /// </summary>
        public bool CheckIfLaunched(string processName) => false;
    }

    /// <summary>
    /// Replaces the Windows Installer API behind the Common viewers with a list of installed
    /// products.
    /// </summary>
    internal sealed class InstalledMsiProducts : IProductCodeInfoViewer, IUpgradeCodeInfoViewer
    {
        public readonly Dictionary<string, string> VersionsByNameOrUpgradeCode = new Dictionary<string, string>();

        /// <summary>
        /// The product name is the lookup key, and the product code is built from it. A name "Foo"
        /// with version "1.2" gives ("{Foo}", 1.2); an unknown name gives nulls for both. A stored
        /// version that is not a valid version string throws here.
        /// </summary>
        public ProductInfo GetProductInfo(string productName, string productVersion = null) =>
            VersionsByNameOrUpgradeCode.TryGetValue(productName, out var version) ? new ProductInfo("{" + productName + "}", new Version(version)) : new ProductInfo(null, null);

        /// <summary>
        /// The same dictionary is read, keyed by upgrade code this time.
        /// </summary>
        public string GetProductVersion(string upgradeCode) =>
            VersionsByNameOrUpgradeCode.TryGetValue(upgradeCode, out var version) ? version : null;
    }

    internal static class ApplicationSettings
    {
        /// <summary>
        /// Sets a value of the Properties.Settings class of the assembly that holds the given type.
        /// </summary>
        public static void Set(Type typeInAssembly, string name, object value)
        {
            var assembly = typeInAssembly.Assembly;
            // The type name is built from the assembly's simple name, so for CymeNia.MantisBT it
            // looks for CymeNia.MantisBT.Properties.Settings.
            var settingsType = assembly.GetType(assembly.GetName().Name + ".Properties.Settings");
            var settings = settingsType.GetProperty("Default").GetValue(null);
            // Sets the value through the settings indexer on the shared Default instance, by
            // setting name.
            settingsType.GetProperty("Item", new[] { typeof(string) }).SetValue(settings, value, new object[] { name });
        }
    }
}
