// Stand-in for the product's metadata store component (Enterprise.Backup.MetadataStore):
// the types that the adapters call. The store itself is InMemoryBackupStore.cs.
using System;
using System.Linq;
using System.Xml.Linq;
using Enterprise.Backup.MetadataStore.MetadataFiltering;

namespace Enterprise.Backup.MetadataStore
{
    /// <summary>One stored object: the Id the store gives it and its Xml, whose child elements are its fields.</summary>
    public class Metadata
    {
        public int Id { get; set; }

        public string Xml { get; set; }

        public string Field(string name)
        {
            return XElement.Parse(Xml).Element(name)?.Value;
        }
    }

    public enum SortDirection
    {
        Ascending,
        Descending
    }

    public sealed class MetadataSortingRule
    {
        public MetadataSortingRule(string columnName, SortDirection sortDirection)
        {
            ColumnName = columnName;
            SortDirection = sortDirection;
        }

        public string ColumnName { get; }

        public SortDirection SortDirection { get; }
    }

    public sealed class MetadataProvidingCriteria
    {
        public MetadataProvidingCriteria(int pageIndex, int pageSize, int pagesCount)
        {
            PageIndex = pageIndex;
            PageSize = pageSize;
            PagesCount = pagesCount;
        }

        public int PageIndex { get; }

        public int PageSize { get; }

        public int PagesCount { get; }

        public MetadataFilteringExpression FilteringCriteria { get; set; } = new MetadataFilteringExpression();

        public MetadataSortingRule[] SortingRule { get; set; } = new MetadataSortingRule[0];
    }

    public sealed class MetadataProvidingResult
    {
        public Metadata[] FoundMetadata { get; set; }
    }

    public enum StatisticsFunctions
    {
        None,
        Count,
        Sum
    }

    public sealed class StatisticsCalculationField
    {
        public StatisticsCalculationField(string fieldName, StatisticsFunctions function)
        {
            FieldName = fieldName;
            Function = function;
        }

        public string FieldName { get; }

        public StatisticsFunctions Function { get; }
    }

    public sealed class StatisticsCalculationParameters
    {
        public StatisticsCalculationParameters(StatisticsCalculationField[] fields, MetadataFilteringExpression filter, string[] groupBy)
        {
            Fields = fields;
            Filter = filter;
            GroupBy = groupBy;
        }

        public StatisticsCalculationField[] Fields { get; }

        public MetadataFilteringExpression Filter { get; }

        public string[] GroupBy { get; }
    }

    /// <summary>The values of one group's fields.</summary>
    public sealed class StatisticsCalculationResult
    {
        private readonly StatisticsCalculationField[] _fields;
        private readonly object[] _values;

        public StatisticsCalculationResult(StatisticsCalculationField[] fields, object[] values)
        {
            _fields = fields;
            _values = values;
        }

        public T GetFieldResult<T>(StatisticsCalculationField field)
        {
            return (T)Convert.ChangeType(_values[Array.IndexOf(_fields, field)], typeof(T));
        }
    }

    public interface IMetadataProvider
    {
        MetadataProvidingResult GetMetadata(MetadataProvidingCriteria criteria);

        StatisticsCalculationResult[] CalculateStatistics(StatisticsCalculationParameters parameters);
    }

    public interface IMetadataInserter
    {
        bool TryInsertMetadata(Func<Metadata> createMetadataInTransactionScope, Action<Metadata> onMetadataInserted, bool isUniqueConstraintViolationExpected);
    }

    public interface IAsyncMetadataInserter
    {
        void InsertMetadata(Func<System.Transactions.TransactionScope> createTransactionScope,
            Func<Metadata> createMetadataInTransactionScope,
            Action<Metadata> onMetadataInserted, Action onTransactionCompleted,
            Action onMetadataDropped, bool isUniqueConstraintViolationExpected = false);
    }

    public interface IMetadataCleaner
    {
    }

    public interface IMetadataUpdater
    {
    }

    public interface IMetadataStoreFacade
    {
        IAsyncMetadataInserter AsyncMetadataInserter { get; }

        IMetadataInserter SyncMetadataInserter { get; }

        IMetadataProvider MetadataProvider { get; }

        IMetadataCleaner MetadataCleaner { get; }

        IMetadataUpdater MetadataUpdater { get; }
    }
}

namespace Enterprise.Backup.MetadataStore.MetadataFiltering
{
    /// <summary>A filter over stored objects; a new one matches every object.</summary>
    public class MetadataFilteringExpression
    {
        private readonly Func<Metadata, bool> _predicate;

        public MetadataFilteringExpression() : this(_ => true)
        {
        }

        protected MetadataFilteringExpression(Func<Metadata, bool> predicate)
        {
            _predicate = predicate;
        }

        public bool Matches(Metadata metadata)
        {
            return _predicate(metadata);
        }

        public MetadataFilteringExpression And(MetadataFilteringExpression other)
        {
            return new MetadataFilteringExpression(metadata => Matches(metadata) && other.Matches(metadata));
        }
    }

    /// <summary>Matches the objects whose field is one of the values.</summary>
    public sealed class EnumerationPredicate : MetadataFilteringExpression
    {
        public EnumerationPredicate(string fieldName, object[] values)
            : base(metadata => values.Any(value => Convert.ToString(value) == metadata.Field(fieldName)))
        {
        }
    }
}

namespace Enterprise.Backup.MetadataStore.Events
{
    public enum BackupLogEventType
    {
        ObjectInsertedManually,
        ObjectDeleted,
        ObjectSentToRecipients,
        ObjectSentForAnalysis,
        ObjectClaimedAsNotSpamSentForAnalysis,
        ObjectSentToCustomAddresses,
        ObjectSavingToDiskRequested,
        BackupError
    }
}
