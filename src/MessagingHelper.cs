using System;
using MimeKit;
using TORTEZA.SysMessagingItems;

namespace TORTEZA.MessagingHelper
{
    /// <summary>
    /// Turns mail items into files.
    /// </summary>
    public class MailManipulator
    {
        /// <summary>
        /// Writes p_mail as an .eml file: sender, recipients, subject, date, bodies, attachments,
        /// and each embedded item as an attached message.
        /// </summary>
        /// <param name="p_mail">the mail item</param>
        /// <param name="p_strEmlFilePath">the .eml file to write</param>
        /// <param name="p_strTempPath">the temp folder of the export</param>
        public void convertEmailItemToEml(ref Mail p_mail, string p_strEmlFilePath, string p_strTempPath)
        {
            ToMimeMessage(p_mail).WriteTo(p_strEmlFilePath);
        }

        private MimeMessage ToMimeMessage(Mail p_mail)
        {
            MimeMessage message = new MimeMessage();
            AddAddresses(message.From, p_mail.SenderName);
            AddAddresses(message.To, p_mail.To);
            AddAddresses(message.Cc, p_mail.CC);
            AddAddresses(message.Bcc, p_mail.BCC);
            message.Subject = p_mail.Subject ?? string.Empty;
            if (p_mail.SentOn != DateTime.MinValue)
                message.Date = p_mail.SentOn;
            BodyBuilder builder = new BodyBuilder();
            builder.HtmlBody = p_mail.HTMLBody;
            builder.TextBody = p_mail.Body;
            if (p_mail.Attachments != null)
            {
                foreach (Attachment att in p_mail.Attachments)
                {
                    if (att.IsEmbeded && att.EmbeddedMessage is Mail)
                    {
                        MessagePart part = new MessagePart();
                        part.Message = ToMimeMessage((Mail)att.EmbeddedMessage);
                        part.ContentDisposition = new ContentDisposition(ContentDisposition.Attachment);
                        part.ContentDisposition.FileName = att.FileName + att.Extension;
                        builder.Attachments.Add(part);
                    }
                    else
                        builder.Attachments.Add(att.FileName, att.AsArray ?? new byte[0]);
                }
            }
            message.Body = builder.ToMessageBody();
            return message;
        }

        /// <summary>
        /// Adds each of the ';'-separated addresses to the list; one that is no address is kept as a name.
        /// </summary>
        private static void AddAddresses(InternetAddressList p_list, string p_strAddresses)
        {
            if (string.IsNullOrEmpty(p_strAddresses))
                return;
            foreach (string address in p_strAddresses.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                MailboxAddress mailbox;
                if (!MailboxAddress.TryParse(address.Trim(), out mailbox))
                    mailbox = new MailboxAddress(address.Trim(), string.Empty);
                p_list.Add(mailbox);
            }
        }
    }
}
