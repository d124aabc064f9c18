/*
 * Turns backup-store events into audit records. The constructor subscribes handlers to the event
 * manager. Each handler parses the metadata payload, builds a localized message, publishes the
 * event type with the payload to the reactive publisher, writes the message to the component
 * logger, and sends a KSC event whose description is that same message. Deletions by the product
 * or by a user are recorded only when logObjectDeletedEvent is true, while the other actions are
 * recorded on every event. Manual inserts go through LogMetadataInserted, which publishes and logs
 * but sends no KSC event. Exceptions raised by the event manager are written as BackupError
 * entries.
 */
using System;
using BackupServices.ClientFacade;
using BackupServices.ClientFacade.QuarantineBackupMetadata;
using Enterprise.Backup.MetadataStore;
using Enterprise.Backup.MetadataStore.Events;
using Enterprise.Common.Localizing;
using Enterprise.Common.Logging;
using Enterprise.Common.Logging.Reactive;
using Enterprise.Ksc.Integration.Interfaces;
using Enterprise.Common;
using Kse.Ksc.Integration.Interfaces;
using QuarantineBackup.Adapters.Events;

namespace QuarantineBackup.Adapters
{
    public class BackupLoggingExecuter
    {
        private readonly IReactiveEventPublisher<BackupLogEventType> _backupReactiveEventPublisher;
        private readonly IComponentLogger<BackupLogEventType> _logger;
        private readonly ITypedMetadataParser _metadataParser;
        private readonly IResourceProvider _resourceProvider;
        private readonly IKseProductSpecificKscEventsNotifier _kscEventsNotifier;

        public BackupLoggingExecuter(QuarantineBackupAdaptersEventManager eventManager,
            IComponentLogger<BackupLogEventType> logger,
            ITypedMetadataParser metadataParser,
            IResourceProvider resourceProvider,
            IReactiveEventPublisher<BackupLogEventType> backupReactiveEventPublisher,
            IKseProductSpecificKscEventsNotifier kscEventsNotifier, bool logObjectDeletedEvent)
        {
            _logger = logger;
            _metadataParser = metadataParser;
            _backupReactiveEventPublisher = backupReactiveEventPublisher;
            _resourceProvider = resourceProvider;
            _kscEventsNotifier = kscEventsNotifier;
            // The factory is read once, here, and captured by every handler below, so all handlers
            // use the instance returned at construction time.
            var kseKscEventsFactory = _kscEventsNotifier.KscEventSettingsFactory;

            // No handler is ever detached in this class, so this object stays reachable for as
            // long as eventManager holds its subscriptions.
            eventManager.ExceptionHappened += LogException;

            // The flag is captured and checked each time the event fires, so both deletion
            // handlers stay subscribed even when it is false. The product-deletion message carries
            // no user login, unlike the user-deletion one.
            eventManager.ObjectDeletedByProduct += metadata => DoIfNeeded(logObjectDeletedEvent, () => LogObjectAction(
                  metadata,
                  BackupLogEventType.ObjectDeleted,
                  description => kseKscEventsFactory.CreateObjectDeletedFromBackupEventSettings().ToKscEventWithDescription(description),
                  payload => resourceProvider.GetString_Backup_Audit_ObjectDeletedByProduct(payload.MessageId, payload.ToAddresses, payload.FromAddress, payload.Subject)));

            eventManager.ObjectDeletedByUser += metadata => DoIfNeeded(logObjectDeletedEvent, () => LogObjectAction(
                  metadata,
                  BackupLogEventType.ObjectDeleted,
                  description => kseKscEventsFactory.CreateObjectDeletedFromBackupEventSettings().ToKscEventWithDescription(description),
                  payload => resourceProvider.GetString_Backup_Audit_ObjectDeleted(payload.MessageId, payload.ToAddresses, payload.FromAddress, payload.Subject, UserLoginExtractor.GetWcfUserLogin())));

            // This action is reported to KSC with the restored-event settings. From here on, each
            // message includes the login from UserLoginExtractor.GetWcfUserLogin(), read when the
            // event fires rather than at subscription.
            eventManager.ObjectSentToRecipients += metadata => LogObjectAction(
                    metadata,
                    BackupLogEventType.ObjectSentToRecipients,
                    description => kseKscEventsFactory.CreateObjectRestoredEventSettings().ToKscEventWithDescription(description),
                    payload => resourceProvider.GetString_Backup_Audit_ObjectSentToRecipient(payload.MessageId, payload.ToAddresses, payload.FromAddress, payload.Subject, UserLoginExtractor.GetWcfUserLogin()));

            eventManager.ObjectSentForAnalysis += metadata => LogObjectAction(
                    metadata,
                    BackupLogEventType.ObjectSentForAnalysis,
                    description => kseKscEventsFactory.CreateObjectSentForAnalysisEventSettings().ToKscEventWithDescription(description),
                    payload => resourceProvider.GetString_Backup_Audit_ObjectSentToAnalysis(payload.MessageId, payload.ToAddresses, payload.FromAddress, payload.Subject, UserLoginExtractor.GetWcfUserLogin()));

            // The reply-to address supplied with the event goes into the message between the
            // recipients and the sender.
            eventManager.ObjectClaimedAsNotSpamSentForAnalysis += (metadata, replyToAddress) => LogObjectAction(
                    metadata,
                    BackupLogEventType.ObjectClaimedAsNotSpamSentForAnalysis,
                    description => kseKscEventsFactory.CreateObjectClaimedAsNotSpamSentForAnalysisEventSettings().ToKscEventWithDescription(description),
                    payload => resourceProvider.GetString_Backup_Audit_ObjectClaimedAsNotSpamSentForAnalysis(payload.MessageId, payload.ToAddresses, replyToAddress, payload.FromAddress, payload.Subject, UserLoginExtractor.GetWcfUserLogin()));

            // The event's recipientAddresses replace payload.ToAddresses in the message, so the
            // logged recipients are the custom ones rather than the stored ones.
            eventManager.ObjectSentToCustomAddresses += (metadata, recipientAddresses) => LogObjectAction(
                    metadata,
                    BackupLogEventType.ObjectSentToCustomAddresses,
                    description => kseKscEventsFactory.CreateObjectSendToCustomAddressesEventSettings().ToKscEventWithDescription(description),
                    payload => resourceProvider.GetString_Backup_Audit_ObjectSentToCustomAddresses(payload.MessageId, recipientAddresses, payload.FromAddress, payload.Subject, UserLoginExtractor.GetWcfUserLogin()));

            eventManager.ObjectSavingToDiskRequested += metadata => LogObjectAction(
                    metadata,
                    BackupLogEventType.ObjectSavingToDiskRequested,
                    description => kseKscEventsFactory.CreateObjectSavingToDiskRequestedEventSettings().ToKscEventWithDescription(description),
                    payload => resourceProvider.GetString_Backup_Audit_ObjectSavingToDiskRequested(payload.MessageId, payload.ToAddresses, payload.FromAddress, payload.Subject, UserLoginExtractor.GetWcfUserLogin()));
        }

        /// <summary>
        /// Follows the same order as LogObjectAction but sends no KSC notification. The message is
        /// built before publishing, so a resource lookup failure stops both the publish and the log
        /// write.
        /// </summary>
        public void LogMetadataInserted(Metadata metadata)
        {
            var payload = _metadataParser.ParseTypedMetadata(metadata).Payload;
            var logMessage = _resourceProvider.GetString_Backup_ObjectInserted(payload.MessageId, payload.ToAddresses, payload.FromAddress, payload.Subject);
            _backupReactiveEventPublisher.Publish(BackupLogEventType.ObjectInsertedManually, payload);
            _logger.Write(logMessage, BackupLogEventType.ObjectInsertedManually);
        }

        /// <summary>
        /// The metadata is parsed once, and the same payload feeds the publisher and the message
        /// builder. The built message is also the KSC event's description, so the log and KSC show
        /// identical text. The steps run in sequence, so an exception in one step skips the rest:
        /// if publishing throws, nothing is logged and KSC is not notified.
        /// </summary>
        private void LogObjectAction(Metadata metadata, BackupLogEventType logEventType, Func<string, KscEvent> createKscEvent,
            Func<QuarantineMetadataPayload, string> createLoggerMessage)
        {
            var payload = _metadataParser.ParseTypedMetadata(metadata).Payload;
            var logMessage = createLoggerMessage(payload);
            _backupReactiveEventPublisher.Publish(logEventType, payload);
            _logger.Write(logMessage, logEventType);
            _kscEventsNotifier.NotifyEvent(createKscEvent(logMessage));
        }

        /// <summary>
        /// Runs the action only when needToDo is true; otherwise the event is silently ignored.
        /// </summary>
        private void DoIfNeeded(bool needToDo, Action action)
        {
            if (needToDo)
            {
                action();
            }
        }

        private void LogException(Exception exception)
        {
            // Exception.ToString() includes the type, the message, inner exceptions and the stack
            // trace, so the whole trace lands in a single log entry.
            _logger.Write(exception.ToString(), BackupLogEventType.BackupError);
        }
    }
}
