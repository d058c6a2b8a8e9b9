namespace CymeNia.Installation.ThirdParty.Installation
{
    /// <summary>
    /// How much installer UI the user sees; the numeric values are explicit and must stay as they
    /// are.
    /// </summary>
    public enum InstallationUiMode
    {
        /// <summary>
        /// Shows all dialogs and progress.
        /// </summary>
        Full = 0,

        /// <summary>
        /// Doesn't show any dialog or progress.
        /// </summary>
        Silent = 1,

        /// <summary>
        /// Shows simple dialogs and progress bar without any additional information.
        /// </summary>
        QuietSimple = 2
    }
}
