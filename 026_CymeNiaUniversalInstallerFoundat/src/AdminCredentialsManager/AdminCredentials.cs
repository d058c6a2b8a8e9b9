/*
 * Holds a username, password and credentials type as mutable properties, set either through the
 * parameterless constructor and the setters or all at once through the three-argument constructor.
 */
using CymeNia.Common.Annotations;

namespace CymeNia.UniversalInstaller.Foundation.AdminCredentialsManager
{
    public sealed class AdminCredentials
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public AdminCredentialsType Type { get; set; }

        [UsedImplicitly]
        public AdminCredentials()
        {
        }

        public AdminCredentials(string username, string password, AdminCredentialsType type)
        {
            Username = username;
            Password = password;
            Type = type;
        }
    }
}
