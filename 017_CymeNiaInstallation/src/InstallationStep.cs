/*
 * Base type for one unit of work requested from the installation utility. Each subclass supplies
 * its own command-line tokens, and Installer concatenates them across all steps.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace CymeNia.Installation
{
    [SuppressMessage("Sonar", "MissingDeclarationOrdering", Justification = "Convention in this file is to place the initializer methods and constructors after the constructors")]
    [SuppressMessage("Sonar", "VariableDeclaredAndAssignedOnDifferentLines")]
    [SuppressMessage("Sonar", "HiddenField")]
    public abstract class InstallationStep
    {
        #region Constructors

        protected InstallationStep()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Order matters: Installer appends these tokens unchanged and in this order to the shared
        /// argument string.
        /// </summary>
        internal abstract IReadOnlyCollection<string> GetArguments();

        #endregion
    }
}
