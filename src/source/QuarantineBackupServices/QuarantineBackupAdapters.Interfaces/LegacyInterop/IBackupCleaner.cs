/*
 * Deletes stored quarantine objects that exceed the configured limits.
 */
namespace QuarantineBackup.Adapters.LegacyInterop
{
	public interface IBackupCleaner
	{
		void DeleteSuperfluousObjects();
	}
}
