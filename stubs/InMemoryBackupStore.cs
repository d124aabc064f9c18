// Stand-in for the product's backup database: the metadata store and the quarantine backup
// facade over it, kept in memory. It stores each object's Xml and content, filters, sorts,
// pages, counts, sums and purges.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Transactions;
using System.Xml;
using System.Xml.Linq;
using BackupServices.ClientFacade;
using Enterprise.Backup.Events;

namespace Enterprise.Backup.MetadataStore
{
    public sealed class InMemoryBackupStore : IMetadataStoreFacade, IQuarantineBackupFacade, IQuarantineBackupMetadataProvider,
        IQuarantineBackupDataPurger, IMetadataInserter, IAsyncMetadataInserter, IMetadataCleaner, IMetadataUpdater
    {
        /// <summary>The field holding the time an object was stored; the store sets it when the object has none.</summary>
        public const string StoredAtField = "StoredAt";

        private readonly QuarantineBackupEventManager _eventManager;
        private readonly List<Metadata> _objects = new List<Metadata>();
        private readonly Dictionary<int, byte[]> _contents = new Dictionary<int, byte[]>();
        private int _lastId;

        public InMemoryBackupStore(QuarantineBackupEventManager eventManager)
        {
            _eventManager = eventManager;
        }

        public IAsyncMetadataInserter AsyncMetadataInserter { get { return this; } }

        public IMetadataInserter SyncMetadataInserter { get { return this; } }

        public IQuarantineBackupMetadataProvider MetadataProvider { get { return this; } }

        IMetadataProvider IMetadataStoreFacade.MetadataProvider { get { return this; } }

        public IMetadataCleaner MetadataCleaner { get { return this; } }

        public IMetadataUpdater MetadataUpdater { get { return this; } }

        public IQuarantineBackupDataPurger QuarantineBackupDataPurger { get { return this; } }

        public bool TryInsertMetadata(Func<Metadata> createMetadataInTransactionScope, Action<Metadata> onMetadataInserted, bool isUniqueConstraintViolationExpected)
        {
            var metadata = createMetadataInTransactionScope();
            if (_objects.Any(stored => stored.Field("MessageId") == metadata.Field("MessageId") && stored.Field("ServerHostName") == metadata.Field("ServerHostName")))
            {
                if (isUniqueConstraintViolationExpected)
                    return false;
                throw new InvalidOperationException("The backup holds message " + metadata.Field("MessageId") + " of " + metadata.Field("ServerHostName") + " already.");
            }

            if (metadata.Field(StoredAtField) == null)
            {
                var xml = XElement.Parse(metadata.Xml);
                xml.Add(new XElement(StoredAtField, DateTime.UtcNow));
                metadata.Xml = xml.ToString(SaveOptions.DisableFormatting);
            }
            metadata.Id = ++_lastId;
            var content = new MemoryStream();
            (metadata as StoreMetadata)?.Stream?.CopyTo(content);
            _objects.Add(new Metadata { Id = metadata.Id, Xml = metadata.Xml });
            _contents[metadata.Id] = content.ToArray();
            onMetadataInserted(metadata);
            return true;
        }

        public void InsertMetadata(Func<TransactionScope> createTransactionScope, Func<Metadata> createMetadataInTransactionScope,
            Action<Metadata> onMetadataInserted, Action onTransactionCompleted,
            Action onMetadataDropped, bool isUniqueConstraintViolationExpected = false)
        {
            using (var transactionScope = createTransactionScope())
            {
                if (!TryInsertMetadata(createMetadataInTransactionScope, onMetadataInserted, isUniqueConstraintViolationExpected))
                {
                    onMetadataDropped();
                    return;
                }
                transactionScope.Complete();
            }
            onTransactionCompleted();
        }

        public StoreMetadata GetStoreMetadataById(int id)
        {
            var metadata = _objects.SingleOrDefault(stored => stored.Id == id);
            if (metadata == null)
                throw new KeyNotFoundException("The backup holds no object " + id + ".");
            return new StoreMetadata { Id = id, Xml = metadata.Xml, Stream = new MemoryStream(_contents[id], false) };
        }

        public MetadataProvidingResult GetMetadata(MetadataProvidingCriteria criteria)
        {
            return new MetadataProvidingResult
            {
                FoundMetadata = _objects.Where(criteria.FilteringCriteria.Matches)
                    .OrderBy(metadata => metadata, Comparer<Metadata>.Create((left, right) => Compare(left, right, criteria.SortingRule)))
                    .Skip(criteria.PageIndex * criteria.PageSize)
                    .Take(criteria.PageSize * criteria.PagesCount)
                    .ToArray()
            };
        }

        public StatisticsCalculationResult[] CalculateStatistics(StatisticsCalculationParameters parameters)
        {
            var groupBy = parameters.GroupBy ?? new string[0];
            var matching = _objects.Where(parameters.Filter.Matches).ToList();
            IEnumerable<IEnumerable<Metadata>> groups = groupBy.Length == 0
                ? new[] { matching }
                : matching.GroupBy(metadata => string.Join("\n", groupBy.Select(metadata.Field)));
            return groups.Select(group => new StatisticsCalculationResult(parameters.Fields,
                parameters.Fields.Select(field => Calculate(field, group)).ToArray())).ToArray();
        }

        public void PurgeQuarantine(CleaningParameters cleaningParameters)
        {
            var expiry = DateTime.UtcNow.AddDays(-cleaningParameters.MaxDays);
            foreach (var metadata in _objects.Where(stored => cleaningParameters.UseMaxDays && StoredAt(stored) < expiry).ToList())
                Delete(metadata);

            var totalSize = (decimal)_objects.Sum(stored => Size(stored));
            if (!cleaningParameters.UseMaxSize || totalSize <= cleaningParameters.MaxSize)
                return;
            var sizeToKeep = (decimal)cleaningParameters.MaxSize * cleaningParameters.SizeToKeepPercent / 100;
            foreach (var metadata in _objects.OrderBy(StoredAt).ToList())
            {
                if (totalSize <= sizeToKeep)
                    break;
                totalSize -= Size(metadata);
                Delete(metadata);
            }
        }

        private void Delete(Metadata metadata)
        {
            _objects.Remove(metadata);
            _contents.Remove(metadata.Id);
            _eventManager.OnObjectDeletedByProduct(metadata);
        }

        private static DateTime StoredAt(Metadata metadata)
        {
            return XmlConvert.ToDateTime(metadata.Field(StoredAtField), XmlDateTimeSerializationMode.Utc);
        }

        private static long Size(Metadata metadata)
        {
            return Convert.ToInt64(metadata.Field("Size"));
        }

        private static object Calculate(StatisticsCalculationField field, IEnumerable<Metadata> group)
        {
            switch (field.Function)
            {
                case StatisticsFunctions.Count:
                    return group.Count();
                case StatisticsFunctions.Sum:
                    return group.Sum(metadata => Convert.ToInt64(metadata.Field(field.FieldName)));
                default:
                    return group.First().Field(field.FieldName);
            }
        }

        /// <summary>Orders by each rule in turn; numbers as numbers, other values as text.</summary>
        private static int Compare(Metadata left, Metadata right, MetadataSortingRule[] sortingRules)
        {
            foreach (var rule in sortingRules)
            {
                string leftValue = left.Field(rule.ColumnName), rightValue = right.Field(rule.ColumnName);
                var order = decimal.TryParse(leftValue, out var leftNumber) && decimal.TryParse(rightValue, out var rightNumber)
                    ? leftNumber.CompareTo(rightNumber)
                    : string.CompareOrdinal(leftValue, rightValue);
                if (order != 0)
                    return rule.SortDirection == SortDirection.Descending ? -order : order;
            }
            return 0;
        }
    }
}
