// Plays the caller: wires the adapters over the stand-ins as the product's service would,
// stores a few messages, then makes one call into each job and prints what it gives back.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Transactions;
using System.Xml.Linq;
using BackupServices.ClientFacade;
using BackupServices.ClientFacade.QuarantineBackupMetadata;
using Common.Configuration;
using Enterprise.Backup;
using Enterprise.Backup.MetadataStore;
using Enterprise.Backup.MetadataStore.Events;
using Enterprise.Backup.MetadataStore.MetadataFiltering;
using Enterprise.Common.Localizing;
using Enterprise.Common.Logging;
using Enterprise.Common.Logging.Reactive;
using Kse.Ksc.Integration.Interfaces;
using QuarantineBackup.Adapters;
using QuarantineBackup.Adapters.AdaptersImplementation;
using QuarantineBackup.Adapters.Events;
using QuarantineBackup.Adapters.LegacyInterop;

var eventManager = new QuarantineBackupAdaptersEventManager();
var store = new InMemoryBackupStore(eventManager);
var parser = new TypedMetadataParser();
var securityCenter = new KseProductSpecificKscEventsNotifier();
// The executer shares the event manager and parser with the store and presentation, and writes its
// log through a logger over Console.Out; the Security Center notifier passed here is the same
// object whose Events are printed at the end.
var executer = new BackupLoggingExecuter(eventManager, new TextWriterComponentLogger<BackupLogEventType>(Console.Out), parser,
    new ResourceProvider(), new ReactiveEventPublisher<BackupLogEventType>(), securityCenter, true);
// Inserts below go through this decorator, which wraps the store and receives the executer's
// LogMetadataInserted method as its callback.
var storeFacade = new MetadataStoreFacadeLoggingDecorator(store, executer.LogMetadataInserted);

StoreMetadata Message(int number, string server, string verdict, string content, int daysAgo) => new StoreMetadata
{
    Xml = new XElement("Metadata", new XElement("MessageId", number + "@example.com"), new XElement("ToAddresses", "admin@example.com"),
        new XElement("FromAddress", "sender" + number + "@example.org"), new XElement("Subject", "Message " + number),
        new XElement("Verdict", verdict), new XElement("Size", content.Length), new XElement("ServerHostName", server),
        new XElement(InMemoryBackupStore.StoredAtField, DateTime.UtcNow.AddDays(-daysAgo))).ToString(),
    Stream = new MemoryStream(Encoding.UTF8.GetBytes(content)),
};

Console.WriteLine("== 11 manual inserts");
storeFacade.SyncMetadataInserter.TryInsertMetadata(() => Message(1, "mail1.example.com", "Spam", "Buy now!", 40), _ => {}, false);
storeFacade.SyncMetadataInserter.TryInsertMetadata(() => Message(2, "mail1.example.com", "Virus", "An infected attachment", 10), _ => {}, false);
storeFacade.SyncMetadataInserter.TryInsertMetadata(() => Message(3, "mail2.example.com", "Spam", "Cheap watches, cheap!", 5), _ => {}, false);
// The async inserter also takes a TransactionScope factory and three no-op callbacks beside the
// message factory.
storeFacade.AsyncMetadataInserter.InsertMetadata(() => new TransactionScope(), () => Message(4, "mail3.example.com", "Phishing", "Confirm your password", 1),
    _ => {}, () => {}, () => {});
// Repeats message 1 with daysAgo 0 and the last argument true instead of false, printing what the
// inserter returns.
Console.WriteLine("second insert of message 1 accepted: " + storeFacade.SyncMetadataInserter.TryInsertMetadata(() => Message(1, "mail1.example.com", "Spam", "Buy now!", 0), _ => {}, true));

var presentation = new BackupPresentation(store.MetadataProvider, parser, eventManager);
// An expression with no conditions added, passed as the unrestricted filter.
var all = new MetadataFilteringExpression();
void Summary(string title, IBackupPresentation backup, MetadataFilteringExpression filter)
{
    var summary = backup.GetBriefCollectionSummary(filter);
    // Sorting by Size descending lists the subjects on the page largest first.
    var page = backup.FetchPage(10, 0, 1, filter, new SortingRule { ColumnName = "Size", SortDirection = SortDirection.Descending });
    // Each verdict prints as "Verdict Count/Size".
    var statistics = backup.GetDetailedStatisticsForObjects(filter).Select(item => item.Verdict + " " + item.Count + "/" + item.Size);
    Console.WriteLine(title + ": " + summary.ObjectCount + " objects, " + summary.TotalSize + " bytes; by size: "
        + string.Join(", ", page.Select(metadata => metadata.Payload.Subject)) + "; per verdict: " + string.Join(", ", statistics));
}
Console.WriteLine("== 4, 5, 6 summary, page, statistics; 8 profile; 9 server");
Summary("whole backup", presentation, all);
// The wrapper is given a settings provider naming two servers, while the filter itself stays
// unrestricted.
Summary("profile of mail1 and mail2", new ProfileBackupPresentation(presentation, new ServerProfileSettingsProvider("mail1.example.com", "mail2.example.com")), all);
// Combines the server wrapper's restriction with a predicate that accepts only the Verdict value
// "Spam".
Summary("server mail1, spam only", new ServerBackupPresentation(presentation, "mail1.example.com"), new EnumerationPredicate("Verdict", new object[] { "Spam" }));
Summary("filter on mail3", presentation, all.AddFilterByServerHostName("mail3.example.com"));

Console.WriteLine("== 7 save to disk (audited: 10)");
// The using disposes the reader together with the object stream it reads.
using (var reader = new StreamReader(presentation.GetObjectStream(2)))
    Console.WriteLine("content of object 2: " + reader.ReadToEnd());

Console.WriteLine("== 10 audit backup actions");
// These raise events on the manager directly, passing stored metadata for object 3 and then an
// exception.
eventManager.OnObjectSentToRecipients(store.GetStoreMetadataById(3));
eventManager.OnObjectClaimedAsNotSpamSentForAnalysis(store.GetStoreMetadataById(3), "reply@example.org");
eventManager.OnExceptionHappened(new IOException("backup disk is full"));

Console.WriteLine("== 1 browse");
var factory = new BackupServiceFactory(store);
// The browsed object is disposable, and its fields are read through a string indexer.
using (var quarantinedObject = factory.CreateBackupBrowser().GetObjectById(3))
    Console.WriteLine("object 3: " + quarantinedObject["Subject"] + " from " + quarantinedObject["FromAddress"] + ": " + Encoding.UTF8.GetString(quarantinedObject.GetBytes()));

Console.WriteLine("== 3 encrypt for export");
var encrypted = new RenviliaDataEncrypter { Status = (int)DataEncryptorStatus.Suspicious, Description = "Message 3", EngineBaseCreationTime = DateTime.UtcNow }
    .EncryptBuffer(Encoding.UTF8.GetBytes("Cheap watches, cheap!"));
// The first four bytes print as ASCII text, and bytes 4 to 7 print as an Int32 in the machine's
// byte order.
Console.WriteLine("encrypted: " + encrypted.Length + " bytes, starting " + Encoding.ASCII.GetString(encrypted, 0, 4) + " version " + BitConverter.ToInt32(encrypted, 4));

Console.WriteLine("== 2 clean: older than 30 days, then over 40 bytes");
// Both limits are switched on. Message 1 was stored 40 days ago, beyond 30. The contents of
// messages 1 to 4 measure 8, 22, 21 and 21, totalling 72, above the 40 set here.
factory.ConfigSettings = new BackupConfiguration { UseMaxDaysSpentInStorage = true, MaxDaysSpentInStorage = 30, UseMaxStorageSize = true, MaxStorageSize = 40 };
factory.CreateBackupCleaner().DeleteSuperfluousObjects();
// The same presentation is summarized again, so the cleaner's effect shows through it.
Summary("after cleaning", presentation, all);

Console.WriteLine("== Security Center events received");
// Lists every event the notifier collected during the run.
foreach (var kscEvent in securityCenter.Events)
    Console.WriteLine(kscEvent.EventType + ": " + kscEvent.Description);
