/*
 * Runs a quarantine purge whose age and total size limits are read from the injected configuration
 * on each call, so configuration changes apply to the next purge.
 */
using BackupServices.ClientFacade;
using QuarantineBackup.Adapters.LegacyInterop;

namespace QuarantineBackup.Adapters.AdaptersImplementation
{
	using Enterprise.Backup;

	sealed internal class BackupCleaner : IBackupCleaner
	{
		private readonly IQuarantineBackupDataPurger _purger;
		private readonly IBackupConfiguration _backupConfiguration;

		public BackupCleaner(
			IQuarantineBackupDataPurger purger,
			IBackupConfiguration backupConfiguration)
		{
			_purger = purger;
			_backupConfiguration = backupConfiguration;
		}

		public void DeleteSuperfluousObjects()
		{
			// The last argument is a fixed 100, not taken from configuration.
			_purger.PurgeQuarantine(new CleaningParameters(_backupConfiguration.UseMaxDaysSpentInStorage,
				(uint)_backupConfiguration.MaxDaysSpentInStorage,
				_backupConfiguration.UseMaxStorageSize,
				_backupConfiguration.MaxStorageSize,
				100u));
		}
	}
}
