/*
 * Checks that backup events raised through the adapters' event manager reach three sinks at once.
 * The sinks are a text log line tagged with the event type, a published payload carrying the
 * message id, and a security-center event whose description matches the log text. A second test
 * covers the switch that silences deletions, and checks that exceptions are logged. A third drives
 * the sync and async inserters through the logging decorator, including inserts that are refused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Transactions;
using Enterprise.Backup.MetadataStore.Events;
using Enterprise.Common;
using Xunit;

namespace QuarantineBackup.Adapters.Tests
{
    public class BackupLoggingExecuterTests
    {
        [Fact]
        public void EachBackupAction_GivesLogLinePublishedPayloadAndSecurityCenterEvent()
        {
            // Message 3 is the one every action is raised for, so its message id is what each log
            // line and payload must carry.
            var wiring = new BackupWiring().WithFiveMessages();
            var events = wiring.EventManager;
            var metadata = wiring.Store.GetStoreMetadataById(3);
            // Actions a user starts must name this login in their log line; product deletion lists
            // no names, so its line is only checked for the message id.
            var user = UserLoginExtractor.GetWcfUserLogin();
            // Each case pairs a raising call with the expected log event type, the security-center
            // event type string and the values its log line must contain; both deletion calls map
            // to the same ObjectDeleted type and the same security-center event.
            var cases = new (Action Raise, BackupLogEventType EventType, string KscEventType, string[] Named)[]
            {
                (() => events.OnObjectSentToRecipients(metadata), BackupLogEventType.ObjectSentToRecipients, "ObjectRestored", new[] { user }),
                (() => events.OnObjectSentForAnalysis(metadata), BackupLogEventType.ObjectSentForAnalysis, "ObjectSentForAnalysis", new[] { user }),
                (() => events.OnObjectClaimedAsNotSpamSentForAnalysis(metadata, "reply@example.org"), BackupLogEventType.ObjectClaimedAsNotSpamSentForAnalysis, "ObjectClaimedAsNotSpamSentForAnalysis", new[] { "reply@example.org", user }),
                (() => events.OnObjectSentToCustomAddresses(metadata, "custom@example.net"), BackupLogEventType.ObjectSentToCustomAddresses, "ObjectSendToCustomAddresses", new[] { "custom@example.net", user }),
                (() => events.OnObjectSavingToDiskRequested(metadata), BackupLogEventType.ObjectSavingToDiskRequested, "ObjectSavingToDiskRequested", new[] { user }),
                (() => events.OnObjectDeletedByProduct(metadata), BackupLogEventType.ObjectDeleted, "ObjectDeletedFromBackup", new string[0]),
                (() => events.OnObjectDeletedByUser(metadata), BackupLogEventType.ObjectDeleted, "ObjectDeletedFromBackup", new[] { user }),
            };

            // All actions are raised before any check, so case i lines up with log line i,
            // published entry 5 + i and security-center event i.
            foreach (var action in cases)
                action.Raise();

            // The five inserts made by WithFiveMessages already wrote five log lines and five
            // published entries, hence Skip(5) here and the offset 5 + i below; security-center
            // events start at zero because, as the count check shows, inserts send none there.
            var lines = wiring.LogLines.Skip(5).ToArray();
            Assert.Equal(cases.Length, lines.Length);
            Assert.Equal(cases.Length, wiring.SecurityCenter.Events.Count);
            for (var i = 0; i < cases.Length; i++)
            {
                Assert.All(cases[i].Named.Append("3@example.com"), name => Assert.Contains(name, lines[i]));
                Assert.Equal((cases[i].EventType, "3@example.com"), (wiring.Published[5 + i].EventType, wiring.Published[5 + i].Payload.MessageId));
                Assert.Equal(cases[i].KscEventType, wiring.SecurityCenter.Events[i].EventType);
                // The log line must be exactly the bracketed event type, a space and the
                // security-center description, so both outputs carry the same text.
                Assert.Equal(lines[i], "[" + cases[i].EventType + "] " + wiring.SecurityCenter.Events[i].Description);
            }
        }

        [Fact]
        public void DeletedObjectsGiveNothingWhenNotToBeLogged_AndExceptionsAreLoggedAsBackupError()
        {
            // With logObjectDeletedEvent false, both deletion calls must leave no trace in any of
            // the three sinks.
            var wiring = new BackupWiring(logObjectDeletedEvent: false).WithFiveMessages();
            var metadata = wiring.Store.GetStoreMetadataById(3);

            wiring.EventManager.OnObjectDeletedByProduct(metadata);
            wiring.EventManager.OnObjectDeletedByUser(metadata);
            wiring.EventManager.OnExceptionHappened(new IOException("backup disk is full"));

            // The single new line is the BackupError tag followed by the exception text, which
            // begins with the type name and message as Exception.ToString gives them; the
            // published count stays at the five inserts.
            Assert.StartsWith("[BackupError] System.IO.IOException: backup disk is full", Assert.Single(wiring.LogLines.Skip(5)));
            Assert.Equal(5, wiring.Published.Count);
            Assert.Empty(wiring.SecurityCenter.Events);
        }

        [Fact]
        public void InsertsThroughSyncAndAsyncInserters_AreStoredAndLoggedAsManual_ButRefusedOnesAreNot()
        {
            // No messages are preloaded here, so every log line and published entry comes from the
            // inserts below, and the first Ids handed out are 1 and 2.
            var wiring = new BackupWiring();
            var inserted = new List<int>();
            int completed = 0, dropped = 0;
            // Both helpers build a fresh message on each call and collect the Id the store
            // assigned through the inserted callback; the async one also counts its completion and
            // drop callbacks separately.
            void InsertAsync(int number) => wiring.StoreFacade.AsyncMetadataInserter.InsertMetadata(() => new TransactionScope(),
                () => BackupWiring.Message(number, "mail1", "Spam", 10), metadata => inserted.Add(metadata.Id), () => completed++, () => dropped++, true);
            bool InsertSync(int number) => wiring.StoreFacade.SyncMetadataInserter.TryInsertMetadata(
                () => BackupWiring.Message(number, "mail1", "Spam", 10), metadata => inserted.Add(metadata.Id), true);

            // Trace: sync 1 is stored, async 2 is stored and completes, then sync 2 returns false
            // and async 1 is dropped, since both repeat message numbers already stored; that
            // leaves Ids 1 and 2, one completion and one drop.
            Assert.True(InsertSync(1));
            InsertAsync(2);
            Assert.False(InsertSync(2));
            InsertAsync(1);

            Assert.Equal(new[] { 1, 2 }, inserted);
            Assert.Equal((1, 1), (completed, dropped));
            // Refused inserts publish and log nothing, so exactly two entries appear, both tagged
            // as manual inserts.
            Assert.Equal(new[] { "1@example.com", "2@example.com" }, wiring.Published.Select(published => published.Payload.MessageId));
            Assert.All(wiring.Published, published => Assert.Equal(BackupLogEventType.ObjectInsertedManually, published.EventType));
            Assert.Collection(wiring.LogLines, line => Assert.Contains("1@example.com", line), line => Assert.Contains("2@example.com", line));
            Assert.All(wiring.LogLines, line => Assert.StartsWith("[ObjectInsertedManually] ", line));
        }
    }
}
