using System;
using System.Threading.Tasks;

namespace CymeNia.Common.InternetUtilities
{
    public interface IWebSiteAvailabilityChecker
    {
        Task<bool> CheckWebSiteIsAvailableAsync(Uri webSiteUri);
    }
}
