/*
 * Creates the browser and cleaner adapters for quarantine backup.
 */
namespace QuarantineBackup.Adapters.LegacyInterop
{
	public interface IBackupServiceFactory
	{
		IBackupBrowser CreateBackupBrowser();

		IBackupCleaner CreateBackupCleaner();
	}
}
