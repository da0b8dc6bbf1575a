/*
 * Builds a Mail from a message file named on the command line and exports it with
 * MailToHtml.SaveMail into the destination folder, printing the writer's events and the saved page
 * path. Sender and sent date are read from the message with MimeKit; a .msg is first converted to
 * a temporary .eml for that purpose. Exit codes are 2 for bad usage, 1 when SaveMail fails and 0
 * on success.
 */
using System;
using System.IO;
using MimeKit;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;

namespace HtmlWriter2.Example
{
    /// <summary>
    /// Plays the host's writer: hands an .eml or .msg file to MailToHtml.SaveMail and reports what it did.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // Fewer than two arguments stops here, before any file is read or created.
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: HtmlWriter2.Example <message.eml|message.msg> <destination folder> [short folder]");
                return 2;
            }
            Mail mail = new Mail();
            mail.m_strEMLFilePath = Path.GetFullPath(args[0]);
            string emlPath = mail.m_strEMLFilePath;
            // The Mail keeps pointing at the .msg file itself; the GUID-named temporary .eml
            // exists only so MimeKit can read its headers.
            if (emlPath.EndsWith(".msg", StringComparison.OrdinalIgnoreCase))
            {
                emlPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".eml");
                MsgKit.Converter.ConvertMsgToEml(mail.m_strEMLFilePath, emlPath);
            }
            // Only an .eml (original or converted) is parsed; any other extension leaves SentOn
            // and SenderName unset.
            if (emlPath.EndsWith(".eml", StringComparison.OrdinalIgnoreCase))
            {
                MimeMessage message = MimeMessage.Load(emlPath);
                mail.SentOn = message.Date.LocalDateTime;
                mail.SenderName = message.From.ToString();
            }
            // emlPath differs from the original only after a conversion, so only the temporary
            // copy is ever deleted.
            if (emlPath != mail.m_strEMLFilePath)
                File.Delete(emlPath);

            CreateParams createParams = new CreateParams();
            createParams.objGenericMsgItem = mail;
            createParams.DestinationFolderPath = Path.GetFullPath(args[1]);
            // The page takes the input's base name, e.g. "in/mail.msg" gives "mail".
            createParams.DestinationFileNameWithoutExtension = Path.GetFileNameWithoutExtension(args[0]);
            createParams.TempStorageFolderPath = string.Empty;
            createParams.ShortFolderPath = args.Length > 2 ? Path.GetFullPath(args[2]) : null;
            // The folder is created up front; SaveMail returns false when it is missing, as
            // PageThatCannotBeWrittenFails shows.
            Directory.CreateDirectory(createParams.DestinationFolderPath);

            MailToHtml writer = new MailToHtml();
            writer.onExportFileNameChanged += info =>
                Console.WriteLine("File name changed: " + info.OriginalFileName + " -> " + info.ChangedFileName);
            writer.eDriveFullInfo += () => Console.WriteLine("The disk is full.");

            string savedFilePath;
            bool fileNameChanged;
            bool saved = writer.SaveMail(createParams, out savedFilePath, out fileNameChanged, true);
            Console.WriteLine("SaveMail returned " + saved);
            if (!saved)
                return 1;
            // The returned path may use '\\' separators; on Linux, "out\mail.html" is printed as
            // "out/mail.html".
            Console.WriteLine("Page: " + savedFilePath.Replace('\\', Path.DirectorySeparatorChar));
            return 0;
        }
    }
}
