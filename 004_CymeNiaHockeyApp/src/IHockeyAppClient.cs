/*
 * Contract for a client that initializes asynchronously, stores user contact details, and sends
 * feedback with a subject, message and attachments, yielding a boolean result.
 */
namespace CymeNia.HockeyApp
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using CymeNia.MantisBT;
    using CymeNia.Sentry;


    public interface IHockeyAppClient
    {
        Task InitializeAsync();

        void UpdateUserContractInfo(UserContactInfo userContactInfo);

        Task<bool> SendFeedbackAsync(string subject, string message, UserContactInfo userContactInfo, IReadOnlyCollection<FeedbackAttachment> attachments);
    }
}
