/*
 * Immutable holder of a process exit code, which may be null.
 */
namespace CymeNia.Common.SystemUtilities.FileExecution
{
    public sealed class FileExecutionResult
    {
        public int? ExitCode { get; }

        public FileExecutionResult(int? exitCode)
        {
            ExitCode = exitCode;
        }
    }
}
