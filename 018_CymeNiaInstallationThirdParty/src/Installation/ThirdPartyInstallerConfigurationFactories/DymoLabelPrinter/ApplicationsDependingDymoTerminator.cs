/*
 * Closes every running process that has DYMOPrintingSupport.dll loaded, so setup can replace it.
 * GetProcessesUsingDll scans all processes and matches loaded module file names
 * case-insensitively. When there are matches, Terminate shows a modal message listing them and
 * waits for the user to dismiss it. It then kills each process; the user cannot cancel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CymeNia.Common.Annotations;

namespace CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories.DymoLabelPrinter
{
    [UsedImplicitly]
    public class ApplicationsDependingDymoTerminator : IApplicationsDependingDymoTerminator
    {
        private const string DymoDllName = "DYMOPrintingSupport.dll";

        public void Terminate()
        {
            var processes = GetProcessesUsingDll(DymoDllName);

            if (processes.Count == 0)
                return;

            // Numbers the entries from 1, so the second match reads "2. " followed by its main
            // module's file description.
            var processNames = processes
                .Select((p, i) => string.Format("{0}. {1}", i + 1, p.MainModule.FileVersionInfo.FileDescription))
                .ToList();

            var messageText = string.Format(
                "The following applications are using files that need " +
                "to be updated by this setup:\r\n" +
                "{0}\r\n" +
                "They will be closed automatically.", string.Join(Environment.NewLine, processNames));
            MessageBox.Show(messageText, "Connector by CymeNia Setup");

            foreach (var process in processes)
            {
                try
                {
                    // A failed kill, such as for a process that has already exited, is ignored and
                    // the loop goes on.
                    process.Kill();
                }
                catch (Exception)
                {
                }
            }
        }

        private static IReadOnlyCollection<Process> GetProcessesUsingDll(string dllName)
        {
            var processes = Process.GetProcesses();

            return processes.Where(p => CheckIfProcessUsingDll(p, dllName)).ToList();
        }

        private static bool CheckIfProcessUsingDll(Process process, string dllName)
        {
            if (process.Threads.Count == 0)
                return false;

            // Reading another process's modules can throw, for example without access rights, and
            // such a process is treated as not using the DLL.
            try
            {
                foreach (ProcessModule module in process.Modules)
                {
                    if (Path.GetFileName(module.FileName).Equals(dllName, StringComparison.OrdinalIgnoreCase))
                        return true;
                }
            }
            catch (Exception)
            {
            }

            return false;
        }
    }
}
