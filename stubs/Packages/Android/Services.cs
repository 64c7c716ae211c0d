// Stand-in for Mono.Android's TelephonyManager, MimeTypeMap and Android.Net.Uri.
using System.Collections.Generic;

namespace Android.Telephony
{
    public enum PhoneType
    {
        None = 0,
        Gsm = 1
    }

    public class TelephonyManager
    {
        public TelephonyManager(PhoneType phoneType)
        {
            PhoneType = phoneType;
        }

        public PhoneType PhoneType { get; }
    }
}

namespace Android.Webkit
{
    public class MimeTypeMap
    {
        /// <summary>
        /// Only these extensions map to a type here; Android's table knows many more, such as mp3
        /// or mp4, which give null in this stub.
        /// </summary>
        static readonly Dictionary<string, string> types = new Dictionary<string, string>
        {
            ["pdf"] = "application/pdf",
            ["doc"] = "application/msword",
            ["docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
            ["xls"] = "application/vnd.ms-excel",
            ["xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
            ["ppt"] = "application/vnd.ms-powerpoint",
            ["pptx"] = "application/vnd.openxmlformats-officedocument.presentationml.presentation",
            ["rtf"] = "application/rtf",
            ["txt"] = "text/plain",
            ["csv"] = "text/comma-separated-values",
            ["htm"] = "text/html",
            ["html"] = "text/html",
            ["xml"] = "text/xml",
            ["zip"] = "application/zip",
            ["eml"] = "message/rfc822",
            ["jpg"] = "image/jpeg",
            ["jpeg"] = "image/jpeg",
            ["png"] = "image/png",
            ["gif"] = "image/gif",
            ["bmp"] = "image/bmp",
            ["tif"] = "image/tiff",
            ["tiff"] = "image/tiff",
        };

        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        public string GetMimeTypeFromExtension(string extension)
        {
            return extension != null && types.TryGetValue(extension.ToLowerInvariant(), out var type) ? type : null;
        }
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string uri;

        Uri(string uri)
        {
            this.uri = uri;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public string Scheme => uri.Contains(':') ? uri.Substring(0, uri.IndexOf(':')) : null;

        public string Path => System.Uri.TryCreate(uri, System.UriKind.Absolute, out var u) ? System.Uri.UnescapeDataString(u.AbsolutePath) : uri;

        public override string ToString() => uri;
    }
}
