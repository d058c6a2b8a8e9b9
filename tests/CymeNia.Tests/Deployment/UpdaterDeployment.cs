/*
 * Sets up what the updater tests need. It creates a temporary application folder, starts a local
 * server with a files folder and points LOCALAPPDATA at a fresh folder. It copies updater.exe when
 * asked and writes an updater.ini whose URL, ApplicationVersion and DownloadsFolder lead to the
 * server and to this folder. The class also serves as the updater configuration that hands its
 * paths to AdvancedInstallerUpdater. It offers helpers to publish files, create an updater and
 * read the updater's call log. Dispose stops the server and leaves the folders as they are.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.SystemUtilities;
using CymeNia.Deployment.AdvancedInstaller.Configuration;
using CymeNia.Deployment.AdvancedInstaller.Updater;
using CymeNia.Tests.Support;
using ServerStandIn;

namespace CymeNia.Tests.Deployment
{
    /// <summary>
    /// An installed application's folder with the updater stand-in (updater.exe, updater.ini) and
    /// the server stand-in that holds the update configuration and installers.
    /// </summary>
    public sealed class UpdaterDeployment : IAdvancedInstallerUpdaterConfiguration, IDisposable
    {
        /// <summary>
        /// The folder the test assembly runs from, which is where AdvancedInstallerUpdater.exe and
        /// the utility executable are copied from.
        /// </summary>
        public static readonly string OutputFolder = AppDomain.CurrentDomain.BaseDirectory;

        public UpdaterDeployment(string installedVersion = "1.2.0.0", bool withUpdater = true)
        {
            Folder = TestEnvironment.CreateTemporaryFolder();
            Server = TestEnvironment.StartServer();
            Directory.CreateDirectory(Path.Combine(Server.DataFolder, "files"));
            // The download cache lives under %LOCALAPPDATA%.
            Environment.SetEnvironmentVariable("LOCALAPPDATA", TestEnvironment.CreateTemporaryFolder());
            if (withUpdater)
            {
                // Skipping this copy leaves updater.ini in place without updater.exe, which is the
                // setup CheckWithoutTheUpdaterIsUnsuccessful relies on.
                File.Copy(Path.Combine(OutputFolder, "AdvancedInstallerUpdater.exe"), UpdaterPath);
            }

            // BaseUri is joined as plain text here, so it must end with a slash for the URL to
            // read .../files/updates.txt.
            File.WriteAllText(UpdaterConfigPath,
                $"[General]\r\nURL={Server.BaseUri}files/updates.txt\r\nApplicationVersion={installedVersion}\r\nDownloadsFolder={DownloadsFolder}\r\n");
        }

        public string Folder { get; }

        public StandInServer Server { get; }

        public string DownloadsFolder => Path.Combine(Folder, "downloads");

        public string UpdaterPath => Path.Combine(Folder, "updater.exe");

        public string UpdaterConfigPath => Path.Combine(Folder, "updater.ini");

        public string UpdateInfoPath => Path.Combine(Folder, "updates.txt");

        public void PublishFile(string name, string content) => File.WriteAllText(Path.Combine(Server.DataFolder, "files", name), content);

        public Uri PublishInstaller(string name)
        {
            // The updater stand-in has product version 1.3.0.0, so it serves as that version's installer.
            File.Copy(Path.Combine(OutputFolder, "AdvancedInstallerUpdater.exe"), Path.Combine(Server.DataFolder, "files", name));
            // The Uri constructor resolves files/name against BaseUri. A base ending in a slash
            // keeps its own path in front of files.
            return new Uri(Server.BaseUri, "files/" + name);
        }

        public AdvancedInstallerUpdater CreateUpdater()
        {
            var fileManager = new FileManager();
            var downloadManager = TestEnvironment.CreateFileDownloadManager(Server);
            // Each call builds a new updater from this configuration, a real FileManager,
            // IniFileReader and Launcher, and a download manager tied to this server.
            return new AdvancedInstallerUpdater(this, new IniFileReader(), fileManager, downloadManager, new Launcher());
        }

        /// <summary>
        /// The command lines the updater stand-in was started with, waiting for the expected count.
        /// </summary>
        public string[] UpdaterCalls(int expectedCount)
        {
            // Polls updater.log up to 200 times, 50 ms apart, or about ten seconds, because the
            // updater runs as a separate process. Once the log has at least expectedCount lines
            // they are returned. Otherwise, whatever exists, possibly no lines, is returned for
            // the assertion to fail on.
            var log = Path.Combine(Folder, "updater.log");
            for (var i = 0; i < 200; i++)
            {
                var lines = File.Exists(log) ? File.ReadAllLines(log) : new string[0];
                if (lines.Length >= expectedCount)
                {
                    return lines;
                }

                Thread.Sleep(50);
            }

            return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
        }

        /// <summary>
        /// Only the server is released here.
        /// </summary>
        public void Dispose() => Server.Dispose();
    }
}
