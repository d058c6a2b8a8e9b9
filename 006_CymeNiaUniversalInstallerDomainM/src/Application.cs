/*
 * Plain mutable entity for an application, holding its identity, an active flag and collections of
 * its versions and device cross-references.
 */
using System.Collections.Generic;

namespace CymeNia.UniversalInstaller.DomainModel.Entities {
    public class Application {
        public int Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Nullable, so both version ids can be left unset.
        /// </summary>
        public int? MinVersionId { get; set; }

        public int? CurrentVersionId { get; set; }

        public bool IsActive { get; set; }

        public ICollection<ApplicationVersion> Versions { get; set; }

        public ICollection<DeviceApplicationXref> DeviceXrefs { get; set; }
    }
}
