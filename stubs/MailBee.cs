// Stand-in for MailBee.NET (namespaces MailBee, MailBee.Mime, MailBee.Outlook), which no registry here serves.
// Not the vendor's library: only the members that HtmlWriter2 calls. Parsing is handed on to MimeKit,
// .msg conversion to MsgKit. Licence keys are kept as given and checked nowhere.
using System;
using System.Collections.Generic;
using System.IO;
using MimeKit;

namespace MailBee
{
    public static class Global
    {
        public static string LicenseKey { get; set; }
    }

    internal static class LineBreaks
    {
        /// <summary>The text with CRLF line breaks, as MIME has them; MimeKit gives the platform's newline.</summary>
        internal static string ToCrlf(string text) => text?.Replace("\r\n", "\n").Replace("\n", "\r\n");
    }
}

namespace MailBee.Outlook
{
    public class MsgConvert
    {
        public static string LicenseKey { get; set; }

        public bool MsgAsUnicode { get; set; }

        /// <summary>Writes the .msg file at msgPath as an .eml file at emlPath, replacing one that is there.</summary>
        public void MsgToEml(string msgPath, string emlPath)
        {
            if (File.Exists(emlPath))
                File.Delete(emlPath);
            MsgKit.Converter.ConvertMsgToEml(msgPath, emlPath);
        }

        /// <summary>Writes the .eml file at emlPath as an .msg file at msgPath.</summary>
        public void EmlToMsg(string emlPath, string msgPath)
        {
            MsgKit.Converter.ConvertEmlToMsg(emlPath, msgPath);
        }
    }
}

namespace MailBee.Mime
{
    public class MailMessage : IDisposable
    {
        private MimeMessage message = new MimeMessage();

        public void LoadMessage(string path)
        {
            message = MimeMessage.Load(path);
        }

        public string BodyHtmlText => message.HtmlBody ?? string.Empty;

        public string BodyPlainText => LineBreaks.ToCrlf(message.TextBody ?? string.Empty);

        public string Subject => message.Subject ?? string.Empty;

        public EmailAddressCollection From => new EmailAddressCollection(message.From);

        public EmailAddressCollection To => new EmailAddressCollection(message.To);

        public EmailAddressCollection Cc => new EmailAddressCollection(message.Cc);

        public EmailAddressCollection Bcc => new EmailAddressCollection(message.Bcc);

        /// <summary>The text parts that are not attachments.</summary>
        public List<TextBodyPart> BodyParts
        {
            get
            {
                List<TextBodyPart> parts = new List<TextBodyPart>();
                foreach (MimeEntity entity in message.BodyParts)
                {
                    if (IsBodyText(entity))
                        parts.Add(new TextBodyPart(((TextPart)entity).Text));
                }
                return parts;
            }
        }

        /// <summary>Every part but the message's text and HTML bodies: files, inline images, attached messages.</summary>
        public AttachmentCollection Attachments
        {
            get
            {
                AttachmentCollection attachments = new AttachmentCollection();
                foreach (MimeEntity entity in message.BodyParts)
                {
                    if (!IsBodyText(entity))
                        attachments.Add(new Attachment(entity));
                }
                return attachments;
            }
        }

        private static bool IsBodyText(MimeEntity entity)
        {
            TextPart text = entity as TextPart;
            return text != null && !text.IsAttachment && text.FileName == null;
        }

        public void Dispose()
        {
            message.Dispose();
        }
    }

    public class EmailAddressCollection
    {
        private readonly InternetAddressList addresses;

        internal EmailAddressCollection(InternetAddressList addresses)
        {
            this.addresses = addresses;
        }

        public int Count => addresses.Count;

        public override string ToString()
        {
            return addresses.ToString();
        }
    }

    public class TextBodyPart
    {
        internal TextBodyPart(string text)
        {
            Text = LineBreaks.ToCrlf(text);
        }

        public string Text { get; }
    }

    public class AttachmentCollection : List<Attachment>
    {
    }

    public class Attachment
    {
        private readonly MimeEntity entity;

        internal Attachment(MimeEntity entity)
        {
            this.entity = entity;
        }

        /// <summary>The name in the Content-Type header.</summary>
        public string Name => entity.ContentType.Name;

        /// <summary>The file name in the Content-Disposition header, else the Content-Type's name.</summary>
        public string Filename => entity.ContentDisposition?.FileName ?? entity.ContentType.Name;

        public string ContentType => entity.ContentType.MimeType;

        /// <summary>The Content-ID, without angle brackets.</summary>
        public string ContentID => entity.ContentId;

        public bool IsInline => entity.ContentDisposition == null
            ? !string.IsNullOrEmpty(entity.ContentId)
            : !entity.ContentDisposition.IsAttachment;

        public bool IsFile => !string.IsNullOrEmpty(Filename);

        /// <summary>Writes the decoded content (an attached message as it stands) to path.</summary>
        public void Save(string path, bool overwrite)
        {
            using (FileStream stream = new FileStream(path, overwrite ? FileMode.Create : FileMode.CreateNew))
            {
                MimePart part = entity as MimePart;
                if (part != null)
                    part.Content.DecodeTo(stream);
                else
                    ((MessagePart)entity).Message.WriteTo(stream);
            }
        }
    }
}
