namespace CymeNia.Common.SystemUtilities.FileExecution
{
    public sealed class FileExecutionOptions
    {
        public string Arguments { get; set; }

        public bool RunAsAdmin { get; set; }

        /// <summary>
        /// When false, the path is taken relative to the application's folder.
        /// </summary>
        public bool IsAbsolutePath { get; set; }
    }
}
