/*
 * Checks the read side of the backup over five preloaded messages: summaries, paging with sorting,
 * per-verdict statistics, content streaming, and the profile and server wrappers that narrow what
 * a presentation shows. Helpers turn a page into its subjects and statistics into a "Verdict
 * count/size" string, so each expectation can be traced by hand against the messages set up in
 * BackupWiring.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BackupServices.ClientFacade;
using Common.Configuration;
using Enterprise.Backup;
using Enterprise.Backup.MetadataStore;
using Enterprise.Backup.MetadataStore.MetadataFiltering;
using QuarantineBackup.Adapters.AdaptersImplementation;
using Xunit;

namespace QuarantineBackup.Adapters.Tests
{
    public class BackupPresentationTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test gets its own
        /// freshly loaded store.
        /// </summary>
        private readonly BackupPresentation _presentation = new BackupWiring().WithFiveMessages().Presentation;

        /// <summary>
        /// An expression with no predicates, used as the match-everything filter.
        /// </summary>
        private static readonly MetadataFilteringExpression All = new MetadataFilteringExpression();

        private static MetadataFilteringExpression Verdicts(params object[] verdicts)
        {
            return new EnumerationPredicate("Verdict", verdicts);
        }

        /// <summary>
        /// Page index counts from zero, so index 1 with size 2 gives the third and fourth matches;
        /// the third argument is always 1 and sorting is always descending.
        /// </summary>
        private static string[] Subjects(IBackupPresentation presentation, int pageSize, int pageIndex, MetadataFilteringExpression filter, string orderBy = "Size")
        {
            var page = presentation.FetchPage(pageSize, pageIndex, 1, filter, new SortingRule { ColumnName = orderBy, SortDirection = SortDirection.Descending });
            return page.Select(metadata => metadata.Payload.Subject).ToArray();
        }

        private static string Statistics(IBackupPresentation presentation, MetadataFilteringExpression filter)
        {
            return string.Join(", ", presentation.GetDetailedStatisticsForObjects(filter).Select(item => item.Verdict + " " + item.Count + "/" + item.Size));
        }

        [Fact]
        public void GetBriefCollectionSummary_CountsAndSizesWhatTheFilterMatches()
        {
            // Spam matches messages 1 and 3, sized 50 and 200, giving 2 objects and 250 bytes.
            var summary = _presentation.GetBriefCollectionSummary(Verdicts("Spam"));

            Assert.Equal((2, 250L), (summary.ObjectCount, summary.TotalSize));
        }

        [Fact]
        public void FetchPage_FiltersSortsBySizeAsNumbersAndPages_AndKeepsStoreOrderForBlankColumn()
        {
            var filter = Verdicts("Spam", "Virus");

            // Spam or Virus matches messages 1 to 4; by size descending they come as 4 (400), 2
            // (300), 3 (200), 1 (50), so the second page of two is 3 then 1. Compared as text, 50
            // would come first and the page would be 2 then 3.
            Assert.Equal(new[] { "Message 3", "Message 1" }, Subjects(_presentation, 2, 1, filter));
            // A blank column name leaves the matches in store order 1 to 4, so the second page is
            // 3 then 4.
            Assert.Equal(new[] { "Message 3", "Message 4" }, Subjects(_presentation, 2, 1, filter, " "));
        }

        [Fact]
        public void GetDetailedStatisticsForObjects_GivesCountAndSizePerVerdict_AndRefusesNullFilter()
        {
            // Virus totals 300 + 400 = 700 and Phishing is message 5 alone; the expected string
            // also fixes the order of the groups.
            Assert.Equal("Spam 2/250, Virus 2/700, Phishing 1/500", Statistics(_presentation, All));

            var exception = Assert.Throws<ArgumentNullException>(() => _presentation.GetDetailedStatisticsForObjects(null));
            Assert.Equal("metadataFilteringExpression", exception.ParamName);
        }

        [Fact]
        public void GetObjectStream_ReadsStoredContent_RaisesSavingToDiskOnce_AndReleasesObjectOnDispose()
        {
            var wiring = new BackupWiring().WithFiveMessages();
            var requested = new List<Metadata>();
            // The handler records each raise, so the single entry below shows the event fired once
            // for the whole read.
            wiring.EventManager.ObjectSavingToDiskRequested += requested.Add;

            using (var stream = wiring.Presentation.GetObjectStream(2))
            {
                var content = new MemoryStream();
                stream.CopyTo(content);
                Assert.Equal(Enumerable.Repeat((byte)2, 300), content.ToArray());
            }

            var saved = Assert.Single(requested);
            Assert.Equal(2, saved.Id);
            // Disposing the returned stream left the stored message's own stream unreadable.
            Assert.False(((StoreMetadata)saved).Stream.CanRead);
        }

        [Fact]
        public void ProfileBackupPresentation_LeavesOutServersOutsideTheProfile()
        {
            // Only mail1 and mail2 are in the profile, so message 5 on mail3 drops out of the
            // count, the page and the statistics.
            var profile = new ProfileBackupPresentation(_presentation, new ServerProfileSettingsProvider("mail1", "mail2"));

            Assert.Equal(4, profile.GetBriefCollectionSummary(All).ObjectCount);
            Assert.Equal(new[] { "Message 4", "Message 2", "Message 3", "Message 1" }, Subjects(profile, 10, 0, All));
            Assert.Equal("Spam 2/250, Virus 2/700", Statistics(profile, All));
        }

        [Fact]
        public void ServerBackupPresentation_AndAddFilterByServerHostName_KeepOnlyThoseServersWithinTheCallersFilter()
        {
            // Narrowed to mail2, only messages 3 and 4 remain; the Spam filter then leaves message
            // 3 with its 200 bytes.
            var server = new ServerBackupPresentation(_presentation, "mail2");
            var summary = server.GetBriefCollectionSummary(Verdicts("Spam"));

            Assert.Equal((1, 200L), (summary.ObjectCount, summary.TotalSize));
            Assert.Equal(new[] { "Message 4", "Message 3" }, Subjects(server, 10, 0, All));
            Assert.Equal("Spam 1/200, Virus 1/400", Statistics(server, All));
            // The server filter is added to the Spam filter rather than replacing it: Spam gives
            // messages 1 and 3, and of those only message 1 is on mail1 or mail3.
            Assert.Equal(new[] { "Message 1" }, Subjects(_presentation, 10, 0, Verdicts("Spam").AddFilterByServerHostName("mail1", "mail3")));
        }
    }
}
