/*
 * One recipient's display name, SMTP address, mailbox GUID and source type; the fields match
 * SenderAddress.
 */
using Newtonsoft.Json;

namespace Dradarel.Models
{
    public class RecipientAddress
    {
        public string DisplayName { get; set; }
        public string SmtpAddress { get; set; }
        public string MailboxGuid { get; set; }
        public string SourceType { get; set; }
    }
}
