/*
 * Runs each manager operation inside a second application domain whose entry assembly is a
 * generated Program.exe, with a shell script standing in for the utility beside it. Run passes the
 * operation, argument and wanted exit code in, and RunInProgram makes the call over there. The
 * outcome comes back as a string through the domain's data. The script writes its arguments one
 * per line to the args file and exits with the number stored in the code file.
 */
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using CymeNia.Tests.Support;
using CymeNia.WindowsServiceManagement;
using Xunit;

namespace CymeNia.Tests.WindowsServiceManagement
{
    /// <summary>
    /// The manager runs its utility from beside the program's entry assembly. The test gives it a
    /// program (an empty exe run in its own application domain) and, beside it, a utility that
    /// records its arguments and exits with the code the test chooses.
    /// </summary>
    public class AdminPrivilegeWindowsServiceManagerTests : IDisposable
    {
        private readonly string _folder = TestEnvironment.CreateTemporaryFolder();
        private readonly AppDomain _program;

        public AdminPrivilegeWindowsServiceManagerTests()
        {
            var utilityFolder = Directory.CreateDirectory(Path.Combine(_folder, "WindowsServiceManagementUtility")).FullName;
            var utility = Path.Combine(utilityFolder, "CymeNia.WindowsServiceManagement.Utility.exe");
            // The script exits with whatever Run last wrote to the code file, and printf with "$@"
            // puts each argument on its own line, so an argument split in two would show up as
            // extra lines.
            File.WriteAllText(utility, $"#!/bin/sh\nprintf '%s\\n' \"$@\" > '{_folder}/args'\nexit $(cat '{_folder}/code')\n");
            System.Diagnostics.Process.Start("chmod", $"+x \"{utility}\"").WaitForExit();

            var name = new AssemblyName("Program");
            var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Save, _folder);
            var type = assembly.DefineDynamicModule("Program.exe", "Program.exe").DefineType("Program");
            var main = type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), new[] { typeof(string[]) });
            main.GetILGenerator().Emit(OpCodes.Ret);
            type.CreateType();
            assembly.SetEntryPoint(main, PEFileKinds.ConsoleApplication);
            assembly.Save("Program.exe");

            _program = AppDomain.CreateDomain("Program", null, AppDomain.CurrentDomain.SetupInformation);
            // Main only returns, so executing the saved program just makes Program.exe in the
            // temporary folder the entry assembly of the new domain, where every later callback
            // runs.
            _program.ExecuteAssembly(Path.Combine(_folder, "Program.exe"));
        }

        public void Dispose()
        {
            AppDomain.Unload(_program);
        }

        [Theory]
        [InlineData("install", @"C:\Program Files\My Service\service.exe", "-i")]
        [InlineData("uninstall", @"C:\svc.exe", "-u")]
        [InlineData("start", "My Service", "-start")]
        [InlineData("stop", "My Service", "-stop")]
        public void GivesTheUtilityTheOperationAndItsQuotedArgument(string operation, string argument, string option)
        {
            Run(operation, argument, 1);

            // Exit code 1 is a success code for every operation in the second theory, so nothing
            // throws here; the install path holds spaces and must still arrive as a single line,
            // which needs the manager to quote it.
            Assert.Equal(new[] { option, argument }, File.ReadAllLines(Path.Combine(_folder, "args")));
        }

        [Theory]
        [InlineData("install", 0, nameof(WindowsServiceInstallationStatus.Failed))]
        [InlineData("install", 1, nameof(WindowsServiceInstallationStatus.SuccessfullyInstalled))]
        [InlineData("install", 2, nameof(WindowsServiceInstallationStatus.AlreadyInstalled))]
        [InlineData("install", 3, nameof(ArgumentOutOfRangeException))]
        [InlineData("uninstall", 0, "False")]
        [InlineData("uninstall", 1, "True")]
        [InlineData("uninstall", 2, nameof(ArgumentOutOfRangeException))]
        [InlineData("start", 0, "False")]
        [InlineData("start", 1, "True")]
        [InlineData("stop", 0, "False")]
        [InlineData("stop", 1, "True")]
        [InlineData("stop", 5, nameof(ArgumentOutOfRangeException))]
        public void ReadsTheUtilitysExitCode(string operation, int exitCode, string expected)
        {
            // Results are compared as strings: enum names for install, "True" or "False" for the
            // others, or the type name of any exception the call throws.
            Assert.Equal(expected, Run(operation, "service", exitCode));
        }

        private string Run(string operation, string argument, int exitCode)
        {
            File.WriteAllText(Path.Combine(_folder, "code"), exitCode.ToString());
            _program.SetData("operation", operation);
            _program.SetData("argument", argument);
            // RunInProgram is static, so the delegate carries no test instance into the other
            // domain; it reports through that domain's data instead of a return value.
            _program.DoCallBack(RunInProgram);
            return (string)_program.GetData("result");
        }

        private static void RunInProgram()
        {
            var domain = AppDomain.CurrentDomain;
            var argument = (string)domain.GetData("argument");
            var manager = new AdminPrivilegeWindowsServiceManager();
            try
            {
                switch ((string)domain.GetData("operation"))
                {
                    case "install":
                        // GetAwaiter().GetResult() blocks and rethrows the task's own exception
                        // instead of an AggregateException, so the catch below records names such
                        // as ArgumentOutOfRangeException.
                        domain.SetData("result", manager.InstallServiceAsync(argument).GetAwaiter().GetResult().ToString());
                        break;
                    case "uninstall":
                        domain.SetData("result", manager.UninstallServiceAsync(argument).GetAwaiter().GetResult().ToString());
                        break;
                    case "start":
                        domain.SetData("result", manager.StartServiceAsync(argument).GetAwaiter().GetResult().ToString());
                        break;
                    default:
                        // Any operation name other than the three above, including "stop", reaches
                        // StopServiceAsync.
                        domain.SetData("result", manager.StopServiceAsync(argument).GetAwaiter().GetResult().ToString());
                        break;
                }
            }
            catch (Exception e)
            {
                domain.SetData("result", e.GetType().Name);
            }
        }
    }
}
