/*
 * The sender's display name, SMTP address, mailbox GUID and source type.
 */
namespace Dradarel.Models
{
    public class SenderAddress
    {
        public string DisplayName { get; set; }
        public string SmtpAddress { get; set; }
        public string MailboxGuid { get; set; }
        public string SourceType { get; set; }        
    }
}
