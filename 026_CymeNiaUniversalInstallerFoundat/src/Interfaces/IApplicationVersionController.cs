/*
 * One application version: its number, install location, release date and its dependencies on
 * other applications.
 */
using System;
using System.Collections.Generic;

namespace CymeNia.UniversalInstaller.Foundation.Interfaces
{
    public interface IApplicationVersionController
    {
        Version Version { get; }

        Uri InstallUri { get; }

        DateTime ReleaseDate { get; }

        IReadOnlyCollection<IApplicationVersionDependencyController> Dependencies { get; }
    }
}
