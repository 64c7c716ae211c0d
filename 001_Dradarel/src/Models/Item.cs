/*
 * Holds one message as listed in SearchedItems.Results. It carries identifiers, the sent, received
 * and archived dates, sender and recipients, attachment descriptors, size, and blob identifiers
 * for the body and headers.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dradarel.Models
{
    public class Item
    {
        public string Aid { get; set; }
        public string Arl { get; set; }
        public Disposed Disposed { get; set; }
        public DateTime SentDate { get; set; }
        public DateTime ReceivedDate { get; set; }
        public DateTime ArchivedDate { get; set; }
        public string Subject { get; set; }
        public SenderAddress SenderAddress { get; set; }
        /// <summary>
        /// Recipients appear both in one combined list and in separate To, Cc and Bcc lists; the
        /// Total counts are separate fields, so a list's length is not tied to its count.
        /// </summary>
        public List<RecipientAddress> RecipientAddresses { get; set; }
        /// <summary>
        /// A value equal to a SpecialMessageClasses constant makes MessageBodyHelper.GetSpecialBody
        /// build a summary, and other values give an empty string.
        /// </summary>
        public string MessageClass { get; set; }
        public string Importance { get; set; }
        public string FolderItemAid { get; set; }
        public List<RecipientAddress> ToRecipientAddresses { get; set; }
        public List<RecipientAddress> CcRecipientAddresses { get; set; }
        public List<RecipientAddress> BccRecipientAddresses { get; set; }
        public int TotalToCount { get; set; }
        public int TotalCcCount { get; set; }
        public int TotalBccCount { get; set; }
        public int MessageSize { get; set; }
        public List<AttachmentDescriptors> AttachmentDescriptors { get; set; }
        public string BodyBlobAid { get; set; }
        public string HeaderBlobAid { get; set; }
        public string RetentionPolicyAid { get; set; }
        public string ConversationIdDigest { get; set; }
        public bool IsEncrypted { get; set; }
        public int AttachmentCount { get; set; }
        public string Body { get; set; }
        public string Name { get; set; }
        public string ETag { get; set; }
        public Criteria Criteria { get; set; }
        public bool IsSelectivelyHidden { get; set; }
        public bool HasMoreBccRecipients { get; set; }
    }
}
