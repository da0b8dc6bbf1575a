using System;
using System.Collections;
using TORTEZA.SysMessagingItems;

namespace TORTEZA.Writer
{
    /// <summary>
    /// What a writer is asked to export, where to, and what it hands back.
    /// </summary>
    public class CreateParams
    {
        public string DestinationFolderPath { get; set; }
        public string DestinationFileNameWithoutExtension { get; set; }
        /// <summary>Empty for the HTML export; the folder another writer reads from otherwise.</summary>
        public string TempStorageFolderPath { get; set; }
        /// <summary>Where files whose paths are too long go.</summary>
        public string ShortFolderPath { get; set; }
        public GenericMessageItem objGenericMsgItem { get; set; }
        public PdfPageDetails pdfPageDetails { get; set; }
        /// <summary>The HTML handed to another writer.</summary>
        public string HtmlContent { get; set; }
        /// <summary>The attachments' paths handed to another writer.</summary>
        public ArrayList AttachmentsName { get; set; }
    }

    /// <summary>
    /// The font of a page, and whether its MIME headers are shown.
    /// </summary>
    public class PdfPageDetails
    {
        public string Font_Size { get; set; }
        public string Font_Color { get; set; }
        public string Font_Family { get; set; }
        public bool MIMEView { get; set; }
    }

    /// <summary>
    /// A file's name before and after it was changed.
    /// </summary>
    public class ExportFileInfo
    {
        public string OriginalFileName { get; set; }
        public string ChangedFileName { get; set; }
    }
}
