// Stand-in for the product's backup client facade (BackupServices.ClientFacade and
// .QuarantineBackupMetadata): the contracts the admin console calls, their data, and a
// typed-metadata parser that reads the payload from the object's Xml.
using System.IO;
using BackupServices.ClientFacade.QuarantineBackupMetadata;
using Enterprise.Backup;
using Enterprise.Backup.MetadataStore;
using Enterprise.Backup.MetadataStore.MetadataFiltering;

namespace BackupServices.ClientFacade
{
    public interface IQuarantineBackupMetadataProvider : IMetadataProvider
    {
        StoreMetadata GetStoreMetadataById(int id);
    }

    public interface IQuarantineBackupDataPurger
    {
        void PurgeQuarantine(CleaningParameters cleaningParameters);
    }

    public interface IQuarantineBackupFacade
    {
        IQuarantineBackupMetadataProvider MetadataProvider { get; }

        IQuarantineBackupDataPurger QuarantineBackupDataPurger { get; }
    }

    public interface IBackupPresentation
    {
        BriefCollectionSummary GetBriefCollectionSummary(MetadataFilteringExpression filteringExpression);

        TypedQuarantineMetadata[] FetchPage(int pageSize, int pageIndex, int pagesCount, MetadataFilteringExpression filteringExpression, SortingRule orderBy);

        DetailedStatisticsItem[] GetDetailedStatisticsForObjects(MetadataFilteringExpression filteringExpression);

        Stream GetObjectStream(long objectId);
    }

    public interface IProfileBackupPresentation : IBackupPresentation
    {
    }

    public interface IServerBackupPresentation : IBackupPresentation
    {
    }

    public sealed class BriefCollectionSummary
    {
        public int ObjectCount { get; set; }

        public long TotalSize { get; set; }
    }

    public sealed class DetailedStatisticsItem
    {
        public DetailedStatisticsItem(string verdict, int count, long size)
        {
            Verdict = verdict;
            Count = count;
            Size = size;
        }

        public string Verdict { get; }

        public int Count { get; }

        public long Size { get; }
    }

    public sealed class SortingRule
    {
        public string ColumnName { get; set; }

        public SortDirection SortDirection { get; set; }
    }
}

namespace BackupServices.ClientFacade.QuarantineBackupMetadata
{
    public sealed class QuarantineMetadataPayload
    {
        public string MessageId { get; set; }

        public string ToAddresses { get; set; }

        public string FromAddress { get; set; }

        public string Subject { get; set; }
    }

    public sealed class TypedQuarantineMetadata
    {
        public QuarantineMetadataPayload Payload { get; set; }
    }

    public interface ITypedMetadataParser
    {
        TypedQuarantineMetadata ParseTypedMetadata(Metadata metadata);
    }

    public sealed class TypedMetadataParser : ITypedMetadataParser
    {
        public TypedQuarantineMetadata ParseTypedMetadata(Metadata metadata)
        {
            return new TypedQuarantineMetadata
            {
                Payload = new QuarantineMetadataPayload
                {
                    MessageId = metadata.Field("MessageId"),
                    ToAddresses = metadata.Field("ToAddresses"),
                    FromAddress = metadata.Field("FromAddress"),
                    Subject = metadata.Field("Subject"),
                }
            };
        }
    }
}
