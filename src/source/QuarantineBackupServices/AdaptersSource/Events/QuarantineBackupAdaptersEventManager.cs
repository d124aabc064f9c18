/*
 * Extends the quarantine backup event manager with events for actions taken on backup objects,
 * each raised synchronously by its matching On method with the object's metadata.
 */
using System;
using Enterprise.Backup.Events;
using Enterprise.Backup.MetadataStore;

namespace QuarantineBackup.Adapters.Events
{
	public class QuarantineBackupAdaptersEventManager: QuarantineBackupEventManager, IQuarantineBackupAdaptersEventGenerator
	{
		/// <summary>
		/// Each event starts with an empty handler, so it is never null and the On methods can
		/// invoke it without a check even with no subscribers.
		/// </summary>
		public event Action<Metadata> ObjectSentToRecipients = _ => {};

		public event Action<Metadata> ObjectSentForAnalysis = _ => {};
		
		public event Action<Metadata, string> ObjectClaimedAsNotSpamSentForAnalysis = (_, __) => {};
		
		public event Action<Metadata, string> ObjectSentToCustomAddresses = (_, __) => {};
		
		public event Action<Metadata> ObjectSavingToDiskRequested = _ => {};
		
		/// <summary>
		/// A handler's exception reaches the caller of the On method.
		/// </summary>
		public void OnObjectSentToRecipients(Metadata backupObject)
		{
			ObjectSentToRecipients(backupObject);
		}

		public void OnObjectSentForAnalysis(Metadata backupObject)
		{
			ObjectSentForAnalysis(backupObject);
		}
		
		public void OnObjectClaimedAsNotSpamSentForAnalysis(Metadata backupObject, string replyToAddress)
		{
			ObjectClaimedAsNotSpamSentForAnalysis(backupObject, replyToAddress);
		}
		
		public void OnObjectSentToCustomAddresses(Metadata backupObject, string recipientAddresses)
		{
			ObjectSentToCustomAddresses(backupObject, recipientAddresses);
		}
		
		public void OnObjectSavingToDiskRequested(Metadata backupObject)
		{
			ObjectSavingToDiskRequested(backupObject);
		}
	}
}
