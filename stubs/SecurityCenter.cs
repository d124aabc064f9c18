// Plain stand-in for Security Center, the administration server that receives the product's
// events (Enterprise.Ksc.Integration.Interfaces, Kse.Ksc.Integration.Interfaces): it is not
// rebuilt; the notifier keeps the events it is given, in order, for its caller to read.
using System.Collections.Generic;
using Enterprise.Ksc.Integration.Interfaces;

namespace Enterprise.Ksc.Integration.Interfaces
{
    public sealed class KscEvent
    {
        public KscEvent(string eventType, string description)
        {
            EventType = eventType;
            Description = description;
        }

        public string EventType { get; }

        public string Description { get; }
    }

    public sealed class KscEventSettings
    {
        public KscEventSettings(string eventType)
        {
            EventType = eventType;
        }

        public string EventType { get; }

        public KscEvent ToKscEventWithDescription(string description)
        {
            return new KscEvent(EventType, description);
        }
    }
}

namespace Kse.Ksc.Integration.Interfaces
{
    public sealed class KseKscEventSettingsFactory
    {
        public KscEventSettings CreateObjectDeletedFromBackupEventSettings() { return new KscEventSettings("ObjectDeletedFromBackup"); }

        public KscEventSettings CreateObjectRestoredEventSettings() { return new KscEventSettings("ObjectRestored"); }

        public KscEventSettings CreateObjectSentForAnalysisEventSettings() { return new KscEventSettings("ObjectSentForAnalysis"); }

        public KscEventSettings CreateObjectClaimedAsNotSpamSentForAnalysisEventSettings() { return new KscEventSettings("ObjectClaimedAsNotSpamSentForAnalysis"); }

        public KscEventSettings CreateObjectSendToCustomAddressesEventSettings() { return new KscEventSettings("ObjectSendToCustomAddresses"); }

        public KscEventSettings CreateObjectSavingToDiskRequestedEventSettings() { return new KscEventSettings("ObjectSavingToDiskRequested"); }
    }

    public interface IKseProductSpecificKscEventsNotifier
    {
        KseKscEventSettingsFactory KscEventSettingsFactory { get; }

        void NotifyEvent(KscEvent kscEvent);
    }

    public sealed class KseProductSpecificKscEventsNotifier : IKseProductSpecificKscEventsNotifier
    {
        public KseKscEventSettingsFactory KscEventSettingsFactory { get; } = new KseKscEventSettingsFactory();

        public List<KscEvent> Events { get; } = new List<KscEvent>();

        public void NotifyEvent(KscEvent kscEvent)
        {
            Events.Add(kscEvent);
        }
    }
}
