/*
 * Treats two ApplicationVersion objects as equal when their Id values match, and uses Id itself as
 * the hash, so hashing collections group entries by Id.
 */
using System.Collections.Generic;
using CymeNia.UniversalInstaller.DomainModel.Entities;

namespace CymeNia.UniversalInstaller.Foundation.Applications
{
    public class ApplicationVersionEqualityComparer : IEqualityComparer<ApplicationVersion>
    {
        public bool Equals(ApplicationVersion x, ApplicationVersion y)
        {
            return x.Id == y.Id;
        }

        public int GetHashCode(ApplicationVersion obj)
        {
            return obj.Id;
        }
    }
}
