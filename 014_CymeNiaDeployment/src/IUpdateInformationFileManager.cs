/*
 * Declares per-application operations, keyed by application name, to create, delete and read an
 * update record, with reads returning ApplicationUpdateInformation.
 */
namespace CymeNia.Deployment
{
    using System;

    public interface IUpdateInformationFileManager
    {
        void CreateUpdateInformationFile(string applicationName, Version currentVersion);

        void DeleteUpdateInformationFile(string applicationName);

        ApplicationUpdateInformation GetApplicationUpdateInformation(string applicationName);
    }
}
