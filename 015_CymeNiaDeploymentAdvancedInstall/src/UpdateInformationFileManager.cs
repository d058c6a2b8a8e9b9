/*
 * Keeps one small text record per application name that holds the installed version and the UTC
 * time it was written, stored as "version|ticks" under the common application data directory.
 * Creating, reading and deleting the record all build its path through
 * GetUpdateInformationFileAbsolutePath, so they find the same file for the same name. Reading
 * returns ApplicationUpdateInformation.Empty when no file exists and otherwise parses the two
 * parts that CreateUpdateInformationFile wrote.
 */
using System;
using CymeNia.Common.Annotations;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.SystemUtilities;

namespace CymeNia.Deployment.AdvancedInstaller
{
    [UsedImplicitly]
    public class UpdateInformationFileManager : IUpdateInformationFileManager
    {
        /// <summary>
        /// All users share one record per application name under the common application data
        /// folder, e.g. "C:\ProgramData/CymeNia/App/updates/UpdateInformation.txt".
        /// </summary>
        private const string UpdateInformationFilePathFormat = @"{0}/CymeNia/{1}/updates/UpdateInformation.txt";
        /// <summary>
        /// A version string holds only digits and dots, and a tick count only digits, so splitting
        /// on this character gives back exactly the two written parts.
        /// </summary>
        private const char UpdateInformationPartsSeparator = '|';
        private readonly IEnvironmentInfoService _environmentInfoService;
        private readonly IFileManager _fileManager;

        public UpdateInformationFileManager(IEnvironmentInfoService environmentInfoService, IFileManager fileManager)
        {
            _environmentInfoService = environmentInfoService;
            _fileManager = fileManager;
        }

        public void CreateUpdateInformationFile(string applicationName, Version currentVersion)
        {
            string updateInformationFilePath = GetUpdateInformationFileAbsolutePath(applicationName);

            string updateInformationFileContent = string.Format("{0}{1}{2}",
                currentVersion,
                UpdateInformationPartsSeparator,
                _environmentInfoService.CurrentUtcDateTime.Ticks);

            _fileManager.WriteAllText(updateInformationFilePath, updateInformationFileContent);
        }

        public void DeleteUpdateInformationFile(string applicationName)
        {
            string updateInformationFilePath = GetUpdateInformationFileAbsolutePath(applicationName);
            // Because of this check, deleting a record that does not exist does nothing.
            if (_fileManager.FileExists(updateInformationFilePath))
            {
                _fileManager.DeleteFile(updateInformationFilePath);
            }
        }

        public ApplicationUpdateInformation GetApplicationUpdateInformation(string applicationName)
        {
            string updateInformationFilePath = GetUpdateInformationFileAbsolutePath(applicationName);
            // A missing record is not an error; callers get Empty and should treat it as no
            // recorded install.
            if (!_fileManager.FileExists(updateInformationFilePath))
            {
                return ApplicationUpdateInformation.Empty;
            }

            // The content is not validated. A missing separator makes the index below throw, and
            // text that is not a version or a number makes Version.Parse or long.Parse throw.
            string[] updateInformation = _fileManager.ReadAllText(updateInformationFilePath).Split(UpdateInformationPartsSeparator);
            
            // Application version, e.g. "1.3.0.36".
            Version applicationVersion = Version.Parse(updateInformation[0]);
            
            // The ticks are .NET serialized UTC datetime used for the installation
            // of the corresponding version, e.g. "DateTime.UtcNow.Ticks"
            long ticks = long.Parse(updateInformation[1]);
            // The ticks came from UTC time, but a DateTime built from ticks alone has Unspecified
            // kind.
            DateTime creationTime = new DateTime(ticks);

            ApplicationUpdateInformation applicationUpdateInformation = new ApplicationUpdateInformation(applicationVersion, creationTime);
            return applicationUpdateInformation;
        }

        private string GetUpdateInformationFileAbsolutePath(string applicationName)
        {
            // The application name goes into the path unchanged, so create, read and delete must
            // all be given exactly the same name.
            string updateInformationFilePath = string.Format(
                UpdateInformationFilePathFormat,
                _environmentInfoService.CommonApplicationDataDirectory,
                applicationName);

            return updateInformationFilePath;
        }
    }
}
