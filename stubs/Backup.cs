// Stand-in for the product's backup component (Enterprise.Backup, .Helpers, .Events):
// the stored object with its content, the purge's parameters, the standard requests and
// the backup's event manager.
using System;
using System.IO;
using System.Linq;
using Enterprise.Backup.MetadataStore;
using Enterprise.Backup.MetadataStore.MetadataFiltering;

namespace Enterprise.Backup
{
    /// <summary>A stored object with a stream over its content; Dispose closes the stream.</summary>
    public class StoreMetadata : Metadata, IDisposable
    {
        public Stream Stream { get; set; }

        public void Dispose()
        {
            Stream?.Dispose();
        }
    }

    public sealed class CleaningParameters
    {
        public CleaningParameters(bool useMaxDays, uint maxDays, bool useMaxSize, ulong maxSize, uint sizeToKeepPercent)
        {
            UseMaxDays = useMaxDays;
            MaxDays = maxDays;
            UseMaxSize = useMaxSize;
            MaxSize = maxSize;
            SizeToKeepPercent = sizeToKeepPercent;
        }

        public bool UseMaxDays { get; }

        public uint MaxDays { get; }

        public bool UseMaxSize { get; }

        public ulong MaxSize { get; }

        /// <summary>Once over MaxSize, the purge removes the oldest objects until this percentage of MaxSize is kept.</summary>
        public uint SizeToKeepPercent { get; }
    }

    public static class StandardMetedataRequests
    {
        public static (long ObjectCount, long TotalSize) GetBriefCollectionSummary(IMetadataProvider metadataProvider, MetadataFilteringExpression filter)
        {
            var countField = new StatisticsCalculationField("*", StatisticsFunctions.Count);
            var sizeField = new StatisticsCalculationField("Size", StatisticsFunctions.Sum);
            var result = metadataProvider.CalculateStatistics(new StatisticsCalculationParameters(new[] { countField, sizeField }, filter, null)).Single();
            return (result.GetFieldResult<long>(countField), result.GetFieldResult<long>(sizeField));
        }
    }
}

namespace Enterprise.Backup.Helpers
{
    public static class StringExtensions
    {
        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }
    }
}

namespace Enterprise.Backup.Events
{
    public class QuarantineBackupEventManager
    {
        public event Action<Exception> ExceptionHappened = _ => {};

        public event Action<Metadata> ObjectDeletedByProduct = _ => {};

        public event Action<Metadata> ObjectDeletedByUser = _ => {};

        public void OnExceptionHappened(Exception exception)
        {
            ExceptionHappened(exception);
        }

        public void OnObjectDeletedByProduct(Metadata backupObject)
        {
            ObjectDeletedByProduct(backupObject);
        }

        public void OnObjectDeletedByUser(Metadata backupObject)
        {
            ObjectDeletedByUser(backupObject);
        }
    }
}
