namespace CymeNia.SharedCredentials
{
    using Common.Annotations;

    /// <summary>
    /// A basic object to hold Username and Password in the simplest useful way.
    /// </summary>
    public sealed class UserCredentials
    {
        /// <summary>
        /// The username for this credential
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// The password for this credential
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// A parameterless constructor
        /// </summary>
        [UsedImplicitly]
        public UserCredentials()
        {
        }

        /// <summary>
        /// A simple constructor with all values initialized
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        public UserCredentials(string username, string password)
        {
            // Both values are stored as given, with no null or empty check, so callers must
            // validate them; the parameterless constructor likewise leaves both properties null
            // until they are set.
            Username = username;
            Password = password;
        }
    }
}
