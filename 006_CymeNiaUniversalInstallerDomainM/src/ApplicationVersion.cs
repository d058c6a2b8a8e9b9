/*
 * Plain mutable entity for one release of an application, with a release date, two URLs and its
 * dependency records.
 */
using System;
using System.Collections.Generic;

namespace CymeNia.UniversalInstaller.DomainModel.Entities {
    public class ApplicationVersion {
        public int Id { get; set; }

        public int ApplicationId { get; set; }

        public DateTime ReleaseDate { get; set; }

        public string InstallUrl { get; set; }

        public string InstallConfigUrl { get; set; }
        
        /// <summary>
        /// Held as a plain string, and nothing here parses or orders it.
        /// </summary>
        public string Version { get; set; }

        public ICollection<ApplicationVersionDependency> Dependencies { get; set; }
    }
}
