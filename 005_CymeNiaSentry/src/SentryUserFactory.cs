/*
 * Builds the Sentry user for reports by taking SharpRaven's default user and overlaying the latest
 * contact details set through UpdateUserContactInfo.
 */
using CymeNia.Sentry.Interfaces;
using SharpRaven.Data;

namespace CymeNia.Sentry {
    internal class SentryUserFactory : Interfaces.ISentryUserFactory {
        private readonly SharpRaven.Data.ISentryUserFactory _defaultSentryUserFactory;

        private UserContactInfo _userContactInfo;

        public SentryUserFactory() {
            _defaultSentryUserFactory = new SharpRaven.Data.SentryUserFactory();
        }

        public SentryUser Create() {
            SentryUser sentryUser = _defaultSentryUserFactory.Create();

            // Without contact info the default user is returned as is, and a blank name or email
            // leaves the matching default field in place rather than clearing it.
            if (_userContactInfo == null) {
                return sentryUser;
            }

            if (!string.IsNullOrWhiteSpace(_userContactInfo.Name)) {
                sentryUser.Username = _userContactInfo.Name;
            }

            if (!string.IsNullOrWhiteSpace(_userContactInfo.Email)) {
                sentryUser.Email = _userContactInfo.Email;
            }

            return sentryUser;
        }

        /// <summary>
        /// Passing null reverts to the default user.
        /// </summary>
        public void UpdateUserContactInfo(UserContactInfo userContactInfo) {
            _userContactInfo = userContactInfo;
        }
    }
}
