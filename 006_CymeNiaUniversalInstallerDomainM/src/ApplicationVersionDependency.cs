/*
 * Plain record tying an application version to another application, bounded by minimum and maximum
 * version ids that cannot be null.
 */
namespace CymeNia.UniversalInstaller.DomainModel.Entities {
    public class ApplicationVersionDependency {
        public int ApplicationVersionId { get; set; }

        public int DependsOnApplicationId { get; set; }

        public int MinDependsOnVersionId { get; set; }

        public int MaxDependsOnVersionId { get; set; }
    }
}
