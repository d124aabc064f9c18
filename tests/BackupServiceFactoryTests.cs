/*
 * Checks the objects the service factory builds over the store. The browser returns a quarantined
 * object with its XML fields and stored bytes, and disposing that object releases its stream. The
 * cleaner deletes messages by age or by total size, as the configuration enables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BackupServices.ClientFacade;
using Enterprise.Backup.MetadataStore.MetadataFiltering;
using QuarantineBackup.Adapters.AdaptersImplementation;
using QuarantineBackup.Adapters.LegacyInterop;
using Xunit;

namespace QuarantineBackup.Adapters.Tests
{
    public class BackupServiceFactoryTests
    {
        /// <summary>
        /// A facade that offers no metadata provider, used to show the browser refuses to be built
        /// without one.
        /// </summary>
        private sealed class FacadeWithoutProvider : IQuarantineBackupFacade
        {
            public IQuarantineBackupMetadataProvider MetadataProvider { get { return null; } }

            public IQuarantineBackupDataPurger QuarantineBackupDataPurger { get { return null; } }
        }

        [Fact]
        public void BrowserGetObjectById_GivesXmlFieldsAndStoredBytes_DisposeReleasesIt_AndNullProviderIsRefused()
        {
            var factory = new BackupServiceFactory(new BackupWiring().WithFiveMessages().Store);

            var quarantinedObject = factory.CreateBackupBrowser().GetObjectById(3);

            // Message 3 was stored on mail2 with 200 bytes of value 3, as BackupWiring sets it up.
            Assert.Equal(("Message 3", "mail2"), (quarantinedObject["Subject"], quarantinedObject["ServerHostName"]));
            Assert.Equal(Enumerable.Repeat((byte)3, 200), quarantinedObject.GetBytes());
            quarantinedObject.Dispose();
            Assert.False(quarantinedObject.Metadata.Stream.CanRead);
            var exception = Assert.Throws<ArgumentNullException>(() => new BackupServiceFactory(new FacadeWithoutProvider()).CreateBackupBrowser());
            Assert.Equal("metadataProvider", exception.ParamName);
        }

        /// <summary>
        /// Messages 1 to 5 are 40, 20, 10, 5 and 1 days old, sized 50, 300, 200, 400 and 500. A
        /// 30-day limit removes only message 1. The 1000-byte limit starts from 1450 and removes
        /// the oldest first: 1400 without message 1, 1100 without message 2, 900 without message 3,
        /// leaving 4 and 5. With neither limit on, nothing goes.
        /// </summary>
        [Theory]
        [InlineData(true, false, "2 3 4 5")]
        [InlineData(false, true, "4 5")]
        [InlineData(false, false, "1 2 3 4 5")]
        public void CleanerDeleteSuperfluousObjects_RemovesObjectsPastTheDayLimitOrTheOldestPastTheSizeLimit(bool useMaxDays, bool useMaxSize, string kept)
        {
            var wiring = new BackupWiring().WithFiveMessages();
            var deleted = new List<string>();
            wiring.EventManager.ObjectDeletedByProduct += metadata => deleted.Add(metadata.Id.ToString());
            var factory = new BackupServiceFactory(wiring.Store)
            {
                ConfigSettings = new BackupConfiguration { UseMaxDaysSpentInStorage = useMaxDays, MaxDaysSpentInStorage = 30, UseMaxStorageSize = useMaxSize, MaxStorageSize = 1000 }
            };

            factory.CreateBackupCleaner().DeleteSuperfluousObjects();

            // An empty filter and a default sorting rule list what is left in store order.
            var remaining = wiring.Presentation.FetchPage(10, 0, 1, new MetadataFilteringExpression(), new SortingRule());
            Assert.Equal(kept, string.Join(" ", remaining.Select(metadata => metadata.Payload.Subject.Substring("Message ".Length))));
            // Deleted Ids joined with the kept ones must give each message exactly once, so every
            // removal raised ObjectDeletedByProduct and no kept message was reported deleted.
            Assert.Equal("1 2 3 4 5", string.Join(" ", deleted.Concat(kept.Split(' ')).OrderBy(id => id)));
        }
    }
}
