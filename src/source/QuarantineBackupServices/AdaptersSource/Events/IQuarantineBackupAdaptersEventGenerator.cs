/*
 * Lets adapters report what was done with a backup object: sent to recipients, sent for analysis,
 * or sent to custom addresses.
 */
using Enterprise.Backup.MetadataStore;

namespace QuarantineBackup.Adapters.Events
{
	public interface IQuarantineBackupAdaptersEventGenerator
	{
		void OnObjectSentToRecipients(Metadata backupObject);
		
		void OnObjectSentForAnalysis(Metadata backupObject);
		
		void OnObjectClaimedAsNotSpamSentForAnalysis(Metadata backupObject, string replyToAddress);
		
		void OnObjectSentToCustomAddresses(Metadata backupObject, string recipientAddresses);
	}
}
