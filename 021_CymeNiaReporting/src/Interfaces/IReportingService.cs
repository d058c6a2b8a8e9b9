/*
 * Initializes the reporting channel and sends reports, returning whether sending succeeded.
 */
using System.Threading.Tasks;

namespace CymeNia.Reporting.Interfaces
{
    public interface IReportingService
    {
        Task InitializeAsync();

        Task<bool> SendReportAsync(Report report);
    }
}
