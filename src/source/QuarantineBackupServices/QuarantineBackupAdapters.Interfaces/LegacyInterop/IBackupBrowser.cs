/*
 * Looks up a single quarantined object by its numeric id.
 */
namespace QuarantineBackup.Adapters.LegacyInterop
{
	public interface IBackupBrowser
	{
		IQuarantinedObject GetObjectById(long objectId);
	}
}
