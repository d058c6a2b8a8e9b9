using System.Threading.Tasks;

namespace CymeNia.UniversalInstaller.Foundation.Interfaces
{
    /// <summary>
    /// Problem and crash reports sent from the installer's UI with the installation logs.
    /// </summary>
    public interface IUiReportingService
    {
        Task InitializeAsync();

        Task<bool> SendReportAsync(string name, string email, string phone, string building, string message);

        Task<bool> SendCrashReportAsync(string name, string email, string phone, string building, string message);
    }
}
