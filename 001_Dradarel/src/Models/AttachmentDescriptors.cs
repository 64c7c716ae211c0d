/*
 * Describes one attachment of an item, as listed in Item.AttachmentDescriptors and passed to
 * IWebAPI.DownloadAttachment and IFileManager. The size is held both as a number and as two
 * strings, alongside the Check and IsSuccess flags.
 */
using System;
using Newtonsoft.Json;
using Dradarel.Models;
namespace Dradarel.Models
{
    public class AttachmentDescriptors
    {
        public string Aid { get; set; }
        public string AttachmentDigest { get; set; }
        public string BlobAid { get; set; }
        public bool IsSearchable { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string FileSize { get; set; }
        public long Size { get; set; }
        public string SizeStr { get; set; }
        public bool Check { get; set; }
        public bool IsSuccess { get; set; }
        public String FileTypeIcon { get; set; }
    }
}
