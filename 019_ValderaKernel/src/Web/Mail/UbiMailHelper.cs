using System;
using System.Web;

namespace Valdera.Kernel.Web.Mail
{
    /// <summary>
    /// Content types of files and content ids of mail parts.
    /// </summary>
    public static class UbiMailHelper
    {
        /// <summary>
        /// The content type of a file from its extension, or defaultType when the extension is
        /// not known.
        /// </summary>
        public static string GetTypeFromExtension(string path, string defaultType)
        {
            string type = MimeMapping.GetMimeMapping(path);
            return type == "application/octet-stream" ? defaultType : type;
        }

        /// <summary>
        /// The content type under which a file of that extension is shown in a mail body
        /// (pictures), or null when it is not.
        /// </summary>
        public static string GetMailType(string extension)
        {
            string type = GetTypeFromExtension("file." + extension, null);
            return type != null && type.StartsWith("image/", StringComparison.Ordinal) ? type : null;
        }

        /// <summary>A new content id, unique to the mail part.</summary>
        public static string GenerateContentId()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}
