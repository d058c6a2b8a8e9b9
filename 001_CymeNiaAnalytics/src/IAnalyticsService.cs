/*
 * Defines the analytics backend the buffering service forwards to: session configuration plus view
 * and action tracking, where each tracking call returns a Task of bool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CymeNia.Analytics
{
    public interface IAnalyticsService
    {
        void ConfigureSession(string clientId, string userId = null, IReadOnlyDictionary<string, string> additionalParameters = null);

        Task<bool> TrackViewAsync(string path, string name);

        Task<bool> TrackActionAsync(string category, string action, string label = null, int value = 0);
        Task<bool> TrackActionAsync(string category, string action,
            string viewPath, string viewName, string label = null, int value = 0);
    }
}
