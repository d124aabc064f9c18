/*
 * Builds the browser and cleaner adapters over the parts exposed by the injected quarantine backup
 * facade.
 */
using BackupServices.ClientFacade;
using QuarantineBackup.Adapters.LegacyInterop;

namespace QuarantineBackup.Adapters.AdaptersImplementation
{
	public sealed class BackupServiceFactory: IBackupServiceFactory
	{
		private readonly IQuarantineBackupFacade _quarantineBackupFacade;

		public BackupServiceFactory(IQuarantineBackupFacade quarantineBackupFacade)
		{
			_quarantineBackupFacade = quarantineBackupFacade;
		}

		/// <summary>
		/// Must be assigned before CreateBackupCleaner: the cleaner keeps this reference and reads
		/// it on every purge, so a null here fails there.
		/// </summary>
		public IBackupConfiguration ConfigSettings { get; set; }

		public IBackupBrowser CreateBackupBrowser()
		{
			return new BackupBrowser(_quarantineBackupFacade.MetadataProvider);
		}

		public IBackupCleaner CreateBackupCleaner()
		{
			return new BackupCleaner(_quarantineBackupFacade.QuarantineBackupDataPurger, ConfigSettings);
		}
	}
}
