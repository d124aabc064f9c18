/*
 * Turns a numeric object id into a quarantined object by looking up its store metadata through the
 * injected provider and wrapping it; the id is narrowed to int for that lookup.
 */
using BackupServices.ClientFacade;
using Enterprise.Backup.MetadataStore;
using Enterprise.Common;
using QuarantineBackup.Adapters.LegacyInterop;

namespace QuarantineBackup.Adapters.AdaptersImplementation
{
	internal class BackupBrowser : IBackupBrowser
	{
		private readonly IQuarantineBackupMetadataProvider _metadataProvider;

		public BackupBrowser(IQuarantineBackupMetadataProvider metadataProvider)
		{
			AdvancedGuard.CheckValuesNotNull(new { metadataProvider });
			_metadataProvider = metadataProvider;
		}

		public IQuarantinedObject GetObjectById(long objectId)
		{
			var storeMetadata = _metadataProvider.GetStoreMetadataById((int) objectId);
			return new QuarantinedObject(storeMetadata);
		}
	}
}
