// Stand-in for the Advanced Installer updater (updater.exe), the outside program part 015 runs. It reads the
// updater.ini beside it ([General] URL, ApplicationVersion). "/justcheck [-url U]" downloads the update
// configuration from U (else URL) to updates.txt beside it and exits 0 when a [Update] or [Critical Update]
// Version there is newer than ApplicationVersion, else 1. Every call is recorded in updater.log beside it.
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;

namespace AdvancedInstallerUpdaterStandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            File.AppendAllText(Path.Combine(folder, "updater.log"), string.Join(" ", args) + Environment.NewLine);
            if (Array.IndexOf(args, "/justcheck") < 0)
            {
                return 0;
            }

            var config = File.ReadAllText(Path.Combine(folder, "updater.ini"));
            var urlIndex = Array.IndexOf(args, "-url");
            var url = urlIndex >= 0 ? args[urlIndex + 1] : Value(config, "General", "URL");
            var updates = new WebClient().DownloadString(url);
            File.WriteAllText(Path.Combine(folder, "updates.txt"), updates);

            var installed = Version.Parse(Value(config, "General", "ApplicationVersion"));
            foreach (var section in new[] { "Update", "Critical Update" })
            {
                var version = Value(updates, section, "Version");
                if (version != null && Version.Parse(version) > installed)
                {
                    return 0;
                }
            }

            return 1;
        }

        private static string Value(string ini, string section, string key)
        {
            var match = Regex.Match(ini, $@"^\[{Regex.Escape(section)}\][^\[]*?^\s*{key}\s*=\s*(.*?)\s*$", RegexOptions.Multiline);
            return match.Success ? match.Groups[1].Value : null;
        }
    }
}
