using System.IO;
using System.Net.Mail;
using System.Web;

namespace Valdera.Kernel.Web.Mail
{
    /// <summary>
    /// A file joined to a mail, or shown in its HTML body (UbiMailMessage.AddVisual, by ContentId).
    /// </summary>
    public class UbiMailAttachment : Attachment
    {
        /// <summary>
        /// The content is copied: the caller may close its stream before the mail is sent.
        /// </summary>
        public UbiMailAttachment(MemoryStream stream, string name, string mediaType)
            : base(new MemoryStream(stream.ToArray()), name, mediaType)
        {
        }

        /// <summary>
        /// A file, its content type from its extension.
        /// </summary>
        public UbiMailAttachment(string fileName)
            : base(fileName, MimeMapping.GetMimeMapping(fileName))
        {
        }
    }
}
