/*
 * Wraps an application version entity, turning its version and install URL strings into typed
 * values and attaching the supplied dependency controllers.
 */
using CymeNia.UniversalInstaller.DomainModel.Entities;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using System;
using System.Collections.Generic;

namespace CymeNia.UniversalInstaller.Foundation.Applications
{
    internal class ApplicationVersionsController : IApplicationVersionController
    {
        private readonly ApplicationVersion _applicationVersion;

        public Version Version { get; }

        public Uri InstallUri { get; }

        public DateTime ReleaseDate => _applicationVersion.ReleaseDate;

        public IReadOnlyCollection<IApplicationVersionDependencyController> Dependencies { get; }

        public ApplicationVersionsController(ApplicationVersion applicationVersion, IReadOnlyCollection<IApplicationVersionDependencyController> dependencies)
        {
            _applicationVersion = applicationVersion;
            Dependencies = dependencies;
            // Parsing happens once, here. For example, "2.1.0" becomes a Version with Major 2,
            // Minor 1 and Build 0. A malformed or null string makes the constructor throw.
            Version = Version.Parse(_applicationVersion.Version);
            // A relative or malformed URL makes the Uri constructor throw. ReleaseDate, by
            // contrast, is read from the entity on each access.
            InstallUri = new Uri(applicationVersion.InstallUrl);
        }
    }
}
