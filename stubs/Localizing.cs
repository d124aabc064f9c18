// Stand-in for the product's localized resources (Enterprise.Common.Localizing): English
// audit sentences with their arguments in them.
namespace Enterprise.Common.Localizing
{
    public interface IResourceProvider
    {
        string GetString_Backup_ObjectInserted(string messageId, string recipients, string sender, string subject);

        string GetString_Backup_Audit_ObjectDeletedByProduct(string messageId, string recipients, string sender, string subject);

        string GetString_Backup_Audit_ObjectDeleted(string messageId, string recipients, string sender, string subject, string user);

        string GetString_Backup_Audit_ObjectSentToRecipient(string messageId, string recipients, string sender, string subject, string user);

        string GetString_Backup_Audit_ObjectSentToAnalysis(string messageId, string recipients, string sender, string subject, string user);

        string GetString_Backup_Audit_ObjectClaimedAsNotSpamSentForAnalysis(string messageId, string recipients, string replyToAddress, string sender, string subject, string user);

        string GetString_Backup_Audit_ObjectSentToCustomAddresses(string messageId, string recipients, string sender, string subject, string user);

        string GetString_Backup_Audit_ObjectSavingToDiskRequested(string messageId, string recipients, string sender, string subject, string user);
    }

    public sealed class ResourceProvider : IResourceProvider
    {
        public string GetString_Backup_ObjectInserted(string messageId, string recipients, string sender, string subject)
        {
            return string.Format("Message {0} from {2} to {1} \"{3}\" was placed in backup manually.", messageId, recipients, sender, subject);
        }

        public string GetString_Backup_Audit_ObjectDeletedByProduct(string messageId, string recipients, string sender, string subject)
        {
            return string.Format("Message {0} from {2} to {1} \"{3}\" was deleted from backup by the application.", messageId, recipients, sender, subject);
        }

        public string GetString_Backup_Audit_ObjectDeleted(string messageId, string recipients, string sender, string subject, string user)
        {
            return string.Format("Message {0} from {2} to {1} \"{3}\" was deleted from backup by user {4}.", messageId, recipients, sender, subject, user);
        }

        public string GetString_Backup_Audit_ObjectSentToRecipient(string messageId, string recipients, string sender, string subject, string user)
        {
            return string.Format("Message {0} from {2} \"{3}\" was sent from backup to its recipients {1} by user {4}.", messageId, recipients, sender, subject, user);
        }

        public string GetString_Backup_Audit_ObjectSentToAnalysis(string messageId, string recipients, string sender, string subject, string user)
        {
            return string.Format("Message {0} from {2} to {1} \"{3}\" was sent from backup for analysis by user {4}.", messageId, recipients, sender, subject, user);
        }

        public string GetString_Backup_Audit_ObjectClaimedAsNotSpamSentForAnalysis(string messageId, string recipients, string replyToAddress, string sender, string subject, string user)
        {
            return string.Format("Message {0} from {3} to {1} \"{4}\" was claimed as not spam and sent for analysis by user {5}; replies go to {2}.", messageId, recipients, replyToAddress, sender, subject, user);
        }

        public string GetString_Backup_Audit_ObjectSentToCustomAddresses(string messageId, string recipients, string sender, string subject, string user)
        {
            return string.Format("Message {0} from {2} \"{3}\" was sent from backup to {1} by user {4}.", messageId, recipients, sender, subject, user);
        }

        public string GetString_Backup_Audit_ObjectSavingToDiskRequested(string messageId, string recipients, string sender, string subject, string user)
        {
            return string.Format("Message {0} from {2} to {1} \"{3}\" was saved from backup to disk by user {4}.", messageId, recipients, sender, subject, user);
        }
    }
}
