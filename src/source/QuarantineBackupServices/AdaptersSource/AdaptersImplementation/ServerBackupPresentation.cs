/*
 * Wraps another backup presentation and narrows every listing and statistics query to one server
 * host, fixed when this wrapper is built, before delegating. Paging and sorting arguments pass
 * through unchanged, while fetching an object stream by id is delegated without the host filter.
 */
using BackupServices.ClientFacade;
using Enterprise.Backup.MetadataStore.MetadataFiltering;
using System.IO;
using BackupServices.ClientFacade.QuarantineBackupMetadata;
using QuarantineBackup.Adapters.LegacyInterop;

namespace QuarantineBackup.Adapters.AdaptersImplementation
{
	public sealed class ServerBackupPresentation: IServerBackupPresentation, IBackupPresentation
	{
		private readonly IBackupPresentation _backupPresentation;
		/// <summary>
		/// Host name used as the filter for every query of this instance; it does not change after
		/// construction.
		/// </summary>
		private readonly string _serverIdentifier;

		public ServerBackupPresentation(
			IBackupPresentation backupPresentation,
			string serverIdentifier)
		{
			_backupPresentation = backupPresentation;
			_serverIdentifier = serverIdentifier;
		}

		public DetailedStatisticsItem[] GetDetailedStatisticsForObjects(MetadataFilteringExpression filteringExpression)
		{
			return _backupPresentation.GetDetailedStatisticsForObjects(AddCriteriaForCurrentService(filteringExpression));
		}

		public BriefCollectionSummary GetBriefCollectionSummary(MetadataFilteringExpression filteringExpression)
		{
			return _backupPresentation.GetBriefCollectionSummary(AddCriteriaForCurrentService(filteringExpression));
		}

		private MetadataFilteringExpression AddCriteriaForCurrentService(MetadataFilteringExpression filteringExpression)
		{
			// Extends the caller's expression with the host condition rather than replacing it, so
			// the caller's own criteria still apply.
			return filteringExpression.AddFilterByServerHostName(_serverIdentifier);
		}

		public TypedQuarantineMetadata[] FetchPage(int pageSize, int pageIndex, int pagesCount, MetadataFilteringExpression filteringExpression, SortingRule orderBy)
		{
			var filteringExpressionToUse = AddCriteriaForCurrentService(filteringExpression);
			return _backupPresentation.FetchPage(pageSize, pageIndex, pagesCount, filteringExpressionToUse, orderBy);
		}

		public Stream GetObjectStream(long objectId)
		{
			return _backupPresentation.GetObjectStream(objectId);
		}
	}
}
