/*
 * Builds the backup adapters over an in-memory store and exposes every output a test checks: the
 * text log, the published payloads and the security-center notifier. Inserts go through the
 * logging decorator, which hands each stored message to the executer for logging. The static
 * Message builder gives each test message predictable fields and content, and WithFiveMessages
 * yields five stored messages with Ids 1 to 5.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BackupServices.ClientFacade.QuarantineBackupMetadata;
using Enterprise.Backup;
using Enterprise.Backup.MetadataStore;
using Enterprise.Backup.MetadataStore.Events;
using Enterprise.Common.Localizing;
using Enterprise.Common.Logging;
using Enterprise.Common.Logging.Reactive;
using Kse.Ksc.Integration.Interfaces;
using QuarantineBackup.Adapters.AdaptersImplementation;
using QuarantineBackup.Adapters.Events;

namespace QuarantineBackup.Adapters.Tests
{
    /// <summary>The adapters joined over the stand-ins as the product's service joins them.</summary>
    internal sealed class BackupWiring
    {
        /// <summary>
        /// Every log line the executer writes lands here, and LogLines reads it back.
        /// </summary>
        private readonly StringWriter _log = new StringWriter();

        public BackupWiring(bool logObjectDeletedEvent = true)
        {
            // EventManager is already set when this runs, because property initializers run before
            // the constructor body, so the store, executer and presentation all share one event
            // manager.
            Store = new InMemoryBackupStore(EventManager);
            var publisher = new ReactiveEventPublisher<BackupLogEventType>();
            // Each publication is appended in order, which is how tests index published entries by
            // position.
            publisher.Published += (eventType, payload) => Published.Add((eventType, (QuarantineMetadataPayload)payload));
            var executer = new BackupLoggingExecuter(EventManager, new TextWriterComponentLogger<BackupLogEventType>(_log), Parser,
                new ResourceProvider(), publisher, SecurityCenter, logObjectDeletedEvent);
            // Inserts made through StoreFacade are passed to LogMetadataInserted, which is how
            // they reach the log and the publisher.
            StoreFacade = new MetadataStoreFacadeLoggingDecorator(Store, executer.LogMetadataInserted);
            Presentation = new BackupPresentation(Store.MetadataProvider, Parser, EventManager);
        }

        public QuarantineBackupAdaptersEventManager EventManager { get; } = new QuarantineBackupAdaptersEventManager();

        public TypedMetadataParser Parser { get; } = new TypedMetadataParser();

        public KseProductSpecificKscEventsNotifier SecurityCenter { get; } = new KseProductSpecificKscEventsNotifier();

        public List<(BackupLogEventType EventType, QuarantineMetadataPayload Payload)> Published { get; } = new List<(BackupLogEventType, QuarantineMetadataPayload)>();

        public InMemoryBackupStore Store { get; }

        public MetadataStoreFacadeLoggingDecorator StoreFacade { get; }

        public BackupPresentation Presentation { get; }

        public string[] LogLines
        {
            // Removing empty entries drops the empty piece after the final newline, so the count
            // equals the number of lines written.
            get { return _log.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries); }
        }

        /// <summary>Message number: its subject is "Message number"; its content, size bytes of value number.</summary>
        public static StoreMetadata Message(int number, string server, string verdict, int size, int daysAgo = 0)
        {
            // The XML carries the fields that filters, sorting and statistics read, plus the
            // storage time under the store's own field name; daysAgo backdates that time from now,
            // which the cleaner's day limit measures against.
            return new StoreMetadata
            {
                Xml = new XElement("Metadata", new XElement("MessageId", number + "@example.com"), new XElement("ToAddresses", "to" + number + "@example.com"),
                    new XElement("FromAddress", "from" + number + "@example.org"), new XElement("Subject", "Message " + number),
                    new XElement("Verdict", verdict), new XElement("Size", size), new XElement("ServerHostName", server),
                    new XElement(InMemoryBackupStore.StoredAtField, DateTime.UtcNow.AddDays(-daysAgo))).ToString(),
                Stream = new MemoryStream(Enumerable.Repeat((byte)number, size).ToArray()),
            };
        }

        public int Insert(int number, string server, string verdict, int size, int daysAgo = 0)
        {
            var metadata = Message(number, server, verdict, size, daysAgo);
            // The factory returns this same instance, so the Id set during insertion can be read
            // back; the inserted callback and the result are ignored.
            StoreFacade.SyncMetadataInserter.TryInsertMetadata(() => metadata, _ => {}, false);
            return metadata.Id;
        }

        /// <summary>Five messages on three servers, stored 40, 20, 10, 5 and 1 days ago; Ids 1 to 5.</summary>
        public BackupWiring WithFiveMessages()
        {
            // Sizes total 1450 bytes; mail1 holds messages 1 and 2, mail2 holds 3 and 4, and mail3
            // holds 5.
            Insert(1, "mail1", "Spam", 50, 40);
            Insert(2, "mail1", "Virus", 300, 20);
            Insert(3, "mail2", "Spam", 200, 10);
            Insert(4, "mail2", "Virus", 400, 5);
            Insert(5, "mail3", "Phishing", 500, 1);
            return this;
        }
    }
}
