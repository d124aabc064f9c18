/*
 * Age and size limits for quarantine storage, each with an on flag.
 */
namespace QuarantineBackup.Adapters.LegacyInterop
{
	public interface IBackupConfiguration
	{
		bool UseMaxDaysSpentInStorage { get;}
		
		int MaxDaysSpentInStorage { get; }

		bool UseMaxStorageSize{ get; }

		ulong MaxStorageSize { get;}
  }
}
