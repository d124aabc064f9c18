// Stand-in for the backup settings that the legacy native caller hands in through
// BackupServiceFactory.ConfigSettings. It implements an interface of src/, so it is compiled
// by the projects that play that caller (example/, tests/), not by Stubs.csproj.
namespace QuarantineBackup.Adapters.LegacyInterop
{
    public sealed class BackupConfiguration : IBackupConfiguration
    {
        public bool UseMaxDaysSpentInStorage { get; set; }

        public int MaxDaysSpentInStorage { get; set; }

        public bool UseMaxStorageSize { get; set; }

        public ulong MaxStorageSize { get; set; }
    }
}
