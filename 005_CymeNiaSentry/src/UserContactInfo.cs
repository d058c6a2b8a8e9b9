/*
 * Immutable name and email of the user, applied to Sentry reports when not blank.
 */
namespace CymeNia.Sentry {
    public sealed class UserContactInfo {
        public string Name { get; }
        public string Email { get; }
        public UserContactInfo(string name, string email) {
            this.Name = name;
            this.Email = email;
        }
    }
}
