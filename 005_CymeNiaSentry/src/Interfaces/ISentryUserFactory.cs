/*
 * Extends SharpRaven's user factory so the signed-in user's contact details can be swapped in.
 */
using SharpRaven.Data;

namespace CymeNia.Sentry.Interfaces {
    internal interface ISentryUserFactory : SharpRaven.Data.ISentryUserFactory {
        void UpdateUserContactInfo(UserContactInfo userContactInfo);
    }
}
