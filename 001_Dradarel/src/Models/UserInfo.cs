/*
 * A user's identifiers, mailbox id, primary SMTP address, SAM account name and display name.
 */
using Newtonsoft.Json;

namespace Dradarel.Models
{
    public class UserInfo
    {
        public string Aid { get; set; }
        public string MailboxAid { get; set; }
        public string PrimarySmtp { get; set; }
        public string SamAccountName { get; set; }
        public string DisplayName { get; set; }
    }
}
