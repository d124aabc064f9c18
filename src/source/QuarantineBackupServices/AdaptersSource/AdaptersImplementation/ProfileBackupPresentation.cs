/*
 * Wraps another backup presentation and narrows every listing and statistics query to the server
 * host names of the current profile, or of the standalone server, before delegating. The caller's
 * filtering expression is extended rather than replaced, and paging and sorting arguments pass
 * through unchanged. Fetching an object stream by id is delegated without any host filter.
 */
using BackupServices.ClientFacade;
using Enterprise.Backup.MetadataStore.MetadataFiltering;
using Common.Configuration;
using System.IO;
using BackupServices.ClientFacade.QuarantineBackupMetadata;
using QuarantineBackup.Adapters.LegacyInterop;

namespace QuarantineBackup.Adapters.AdaptersImplementation
{
	public sealed class ProfileBackupPresentation: IProfileBackupPresentation, IBackupPresentation
	{
		private readonly IServerProfileSettingsProvider _serverProfileSettingsProvider;
		private readonly IBackupPresentation _backupPresentation;

		public ProfileBackupPresentation(
			IBackupPresentation backupPresentation,
			IServerProfileSettingsProvider serverProfileSettingsProvider)
		{
			_backupPresentation = backupPresentation;
			_serverProfileSettingsProvider = serverProfileSettingsProvider;
		}

		public DetailedStatisticsItem[] GetDetailedStatisticsForObjects(MetadataFilteringExpression filteringExpression)
		{
			return _backupPresentation.GetDetailedStatisticsForObjects(AddCriteriaForCurrentProfile(filteringExpression));
		}

		public BriefCollectionSummary GetBriefCollectionSummary(MetadataFilteringExpression filteringExpression)
		{
			return _backupPresentation.GetBriefCollectionSummary(AddCriteriaForCurrentProfile(filteringExpression));
		}

		private MetadataFilteringExpression AddCriteriaForCurrentProfile(MetadataFilteringExpression filteringExpression)
		{
			// Host names are read on each query, so a profile switch shows up in the next call
			// without rebuilding this wrapper.
			var serversHostNames = _serverProfileSettingsProvider.GetCurrentProfileOrStandaloneServerFqdns();
			return filteringExpression.AddFilterByServerHostName(serversHostNames);
		}

		public TypedQuarantineMetadata[] FetchPage(int pageSize, int pageIndex, int pagesCount, MetadataFilteringExpression filteringExpression, SortingRule orderBy)
		{
			var filteringExpressionToUse = AddCriteriaForCurrentProfile(filteringExpression);
			return _backupPresentation.FetchPage(pageSize, pageIndex, pagesCount, filteringExpressionToUse, orderBy);
		}

		/// <summary>
		/// Only the id is passed on; the profile filter plays no part here.
		/// </summary>
		public Stream GetObjectStream(long objectId)
		{
			return _backupPresentation.GetObjectStream(objectId);
		}
	}
}
