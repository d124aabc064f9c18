/*
 * Counts stored metadata items and sums their sizes for each verdict among those matching a
 * filter, and returns one DetailedStatisticsItem per result row.
 */
using BackupServices.ClientFacade;
using Enterprise.Backup.MetadataStore;
using Enterprise.Common;
using Enterprise.Backup.MetadataStore.MetadataFiltering;
using System.Linq;

namespace QuarantineBackup.Adapters
{
    public static class MetadataRequests
    {
        public static DetailedStatisticsItem[] GetDetailedStatistics(IMetadataProvider metadataProvider, MetadataFilteringExpression metadataFilteringExpression)
        {
            // Both arguments are checked before any statistics request is sent.
            Guard.CheckNotNull(metadataProvider, "metadataProvider");
            Guard.CheckNotNull(metadataFilteringExpression, "metadataFilteringExpression");
            

            // Count over "*" counts rows, Sum over Size totals the sizes, and Verdict with no
            // function carries the verdict value of each row. "Verdict" is also passed as the
            // final argument of the request.
            var totalCountField = new StatisticsCalculationField("*", StatisticsFunctions.Count);
            var sizeField = new StatisticsCalculationField("Size", StatisticsFunctions.Sum);
            var verdictField = new StatisticsCalculationField("Verdict", StatisticsFunctions.None);

            StatisticsCalculationResult[] statisticsCalculationResult = metadataProvider.CalculateStatistics(new StatisticsCalculationParameters(
                new[] { totalCountField, sizeField, verdictField },
                 metadataFilteringExpression,             
                 new[] { "Verdict" }));

            // Each row's values are read back using the same field objects that were requested.
            // The count is read as int and the total size as long. For example, a row with verdict
            // V, count 2 and size sum 30 becomes item (V, 2, 30).
            return statisticsCalculationResult.Select(it => new DetailedStatisticsItem(
                   it.GetFieldResult<string>(verdictField),
                     it.GetFieldResult<int>(totalCountField),
                    it.GetFieldResult<long>(sizeField))).ToArray();
        }
    }
}
