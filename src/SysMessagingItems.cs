using System;
using System.Collections;

namespace TORTEZA.SysMessagingItems
{
    /// <summary>
    /// A messaging item that a writer exports; holds its attachments.
    /// </summary>
    public class GenericMessageItem
    {
        /// <summary>
        /// The item's attachments, each a TORTEZA.SysMessagingItems.Attachment.
        /// </summary>
        public ArrayList Attachments { get; set; } = new ArrayList();
    }

    /// <summary>
    /// A mail item: either an .eml/.msg file (m_strEMLFilePath) or the fields below.
    /// </summary>
    public class Mail : GenericMessageItem
    {
        public string m_strEMLFilePath;

        /// <summary>Recipients, ';'-separated.</summary>
        public string To { get; set; }
        public string CC { get; set; }
        public string BCC { get; set; }
        public string Subject { get; set; }
        public string HTMLBody { get; set; }
        public string Body { get; set; }
        public string SenderName { get; set; }
        public DateTime SentOn { get; set; }
        public DateTime LastModificationTime { get; set; }
    }

    /// <summary>
    /// An attachment of a messaging item: a file (AsArray) or an embedded item (EmbeddedMessage).
    /// </summary>
    public class Attachment
    {
        public string FileName { get; set; }
        public string DisplayName { get; set; }
        /// <summary>The extension, with its dot.</summary>
        public string Extension { get; set; }
        public string ContentID { get; set; }
        public bool Hidden { get; set; }
        public bool IsEmbeded { get; set; }
        public GenericMessageItem EmbeddedMessage { get; set; }
        public byte[] AsArray { get; set; }
    }
}
