namespace CymeNia.Reporting
{
    /// <summary>
    /// Encapsulates user contact info.
    /// </summary>
    public class UserContactInfo
    {
        /// <summary>
        /// Gets user name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets email.
        /// </summary>
        public string Email { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserContactInfo"/> class.
        /// </summary>
        public UserContactInfo(string name, string email)
        {
            // Values are kept as given; null is not rejected.
            Name = name;
            Email = email;
        }
    }
}
