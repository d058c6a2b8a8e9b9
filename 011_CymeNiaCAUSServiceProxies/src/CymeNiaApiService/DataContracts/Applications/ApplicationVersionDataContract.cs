/*
 * Serializable application version whose release date and version number each exist in two
 * synchronized forms. ReleaseDate is not serialized; it travels only as the ReleaseDateYMD string,
 * and each setter rewrites the other field. The version travels as four separate strings plus
 * Number, and the Version property converts between them and System.Version. The constructors
 * start VersionDependencies as an empty list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using CymeNia.Common.Annotations;

namespace CymeNia.CAUS.ServiceProxies.CymeNiaApiService.DataContracts.Applications
{
	[DataContract]
	public sealed class ApplicationVersionDataContract
	{
		private const string ReleaseDateFormat = "yyyy-MM-dd";
		private DateTime _releaseDate;
		private string _releaseDateYmd;

		[DataMember]
		public int Id { get; set; }

		[DataMember]
		public int ApplicationId { get; set; }

		/// <summary>
		/// Setting the date also stores its yyyy-MM-dd text, so any time of day is lost on the
		/// wire: 2024-03-05 14:30 goes out as "2024-03-05".
		/// </summary>
		public DateTime ReleaseDate
		{
			get { return _releaseDate; }
			set
			{
				_releaseDate = value;
				_releaseDateYmd = _releaseDate.ToString(ReleaseDateFormat, CultureInfo.InvariantCulture);
			}
		}

		[DataMember(Name = "ReleaseDateYMD")]
		public string ReleaseDateYmd
		{
			get { return _releaseDateYmd; }
			set
			{
				_releaseDateYmd= value;
				// Parses with the invariant culture and the exact format; text such as
				// "05/03/2024" throws FormatException instead of being stored.
				_releaseDate = DateTime.ParseExact(_releaseDateYmd, ReleaseDateFormat, CultureInfo.InvariantCulture);
			}
		}
	    
        [DataMember(Name = "CreateDate")]
		public DateTime CreateDateUtc { get; set; }

		[DataMember]
		public string InstallUrl { get; set; }

		[DataMember]
		public string InstallConfigUrl { get; set; }

		[DataMember]
		public string Major { [UsedImplicitly] get; set; }

		[DataMember]
		public string Minor { [UsedImplicitly] get; set; }

		[DataMember]
		public string Revision { [UsedImplicitly] get; set; }

		[DataMember]
		public string BuildNumber { get; set; }

		[DataMember]
		public string Number { get; set; }

		[DataMember]
		public ICollection<ApplicationVersionDependencyDataContract> VersionDependencies { get; set; }

		/// <summary>
		/// Yields null unless Major, Minor, Revision and BuildNumber all parse as integers.
		/// System.Version takes build before revision, so BuildNumber "3" and Revision "4" give
		/// 1.2.3.4.
		/// </summary>
		public Version Version
		{
			get {
			  int major;
			  int minor;
			  int revision;
			  int build;

				if(!int.TryParse(Major, out major) || !int.TryParse(Minor, out minor) ||
					!int.TryParse(Revision, out revision) || !int.TryParse(BuildNumber, out build))
				{
					return null;
				}

				return new Version(major, minor, build, revision);
			}
			private set
			{
				Major = value.Major.ToString(CultureInfo.InvariantCulture);
				Minor = value.Minor.ToString(CultureInfo.InvariantCulture);
				Revision = value.Revision.ToString(CultureInfo.InvariantCulture);
				BuildNumber = value.Build.ToString(CultureInfo.InvariantCulture);
				Number = $"{value.Major}.{value.Minor}.{value.Revision}.{value.Build}";
			}
		}

		[UsedImplicitly]
		public ApplicationVersionDataContract()
		{
			VersionDependencies = new List<ApplicationVersionDependencyDataContract>();
		}

		public ApplicationVersionDataContract(int applicationId, Version version, string installUrl, string installConfigUrl, DateTime createDateUtc, DateTime releaseDate):this()
		{
			ApplicationId = applicationId;
			Version = version;
			InstallUrl = installUrl;
			InstallConfigUrl = installConfigUrl;
			CreateDateUtc = createDateUtc;
			ReleaseDate = releaseDate;
		}
	}
}
