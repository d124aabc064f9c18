/*
 * Exposes the quarantine backup store to callers: summaries, paged lists of typed metadata,
 * per-object statistics and a stream for one object. Each call goes through the injected metadata
 * provider. Page results are turned into typed records by the parser. Opening an object's stream
 * first raises an event through the shared event manager. Filtering expressions are passed through
 * unchanged.
 */
using System.Linq;
using BackupServices.ClientFacade;
using BackupServices.ClientFacade.QuarantineBackupMetadata;
using Enterprise.Backup;
using Enterprise.Backup.Helpers;
using Enterprise.Backup.MetadataStore;
using Enterprise.Backup.MetadataStore.MetadataFiltering;
using Enterprise.Common;
using QuarantineBackup.Adapters.Events;

namespace QuarantineBackup.Adapters.AdaptersImplementation
{
	public class BackupPresentation : IBackupPresentation
	{
		private readonly IQuarantineBackupMetadataProvider _metadataProvider;
		private readonly ITypedMetadataParser _typedMetadataParser;
		private readonly QuarantineBackupAdaptersEventManager _backupEventsManager;

		public BackupPresentation(
			IQuarantineBackupMetadataProvider metadataProvider,
			ITypedMetadataParser typedMetadataParser,
			QuarantineBackupAdaptersEventManager backupEventsManager)
		{
			_metadataProvider = metadataProvider;
			_typedMetadataParser = typedMetadataParser;
			_backupEventsManager = backupEventsManager;
		}

		public BriefCollectionSummary GetBriefCollectionSummary(MetadataFilteringExpression filteringExpression)
		{
			// The provider's summary is copied into the client-facing type, and the object count
			// is narrowed to int on the way.
			var briefCollectionSummary = StandardMetedataRequests.GetBriefCollectionSummary(_metadataProvider, filteringExpression);

			return new BriefCollectionSummary
			{
				ObjectCount = (int) briefCollectionSummary.ObjectCount,
				TotalSize = briefCollectionSummary.TotalSize,
			};
		}

		public TypedQuarantineMetadata[] FetchPage(int pageSize, int pageIndex, int pagesCount, MetadataFilteringExpression filteringExpression, SortingRule orderBy)
		{
			// Page index, size and count go straight to the provider's criteria, so their range
			// and base are whatever the provider accepts.
			var providingCriteria = new MetadataProvidingCriteria(pageIndex, pageSize, pagesCount)
			{
				FilteringCriteria = filteringExpression,
			};
			// A sorting rule is set only when a column name is given, so a blank column leaves the
			// order to the provider.
			if (!orderBy.ColumnName.IsNullOrWhiteSpace())
			{
				providingCriteria.SortingRule = new[] { new MetadataSortingRule(orderBy.ColumnName, orderBy.SortDirection) };
			}

			var result = _metadataProvider.GetMetadata(providingCriteria);
			// Every metadata record found is parsed one by one, and the array keeps the provider's
			// order.
			return result.FoundMetadata.Select(metadata => _typedMetadataParser.ParseTypedMetadata(metadata)).ToArray();
		}
		
		public DetailedStatisticsItem[] GetDetailedStatisticsForObjects(MetadataFilteringExpression filteringExpression)
		{
			return MetadataRequests.GetDetailedStatistics(_metadataProvider, filteringExpression);
		}

		public System.IO.Stream GetObjectStream(long objectId)
		{
			// The id arrives as a long but the provider lookup takes an int, so it is narrowed
			// here.
			var storeMetadata = _metadataProvider.GetStoreMetadataById((int)objectId);
			// The saving-to-disk event is raised before the stream is built, so listeners are told
			// even if reading the stream later fails.
			_backupEventsManager.OnObjectSavingToDiskRequested(storeMetadata);
			return new StoreMetadataToStreamAdapter(storeMetadata);
		}
	}
}
