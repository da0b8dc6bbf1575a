/*
 * Runs MailToHtml.SaveMail end to end on messages built in a per-instance temporary folder:
 * MimeKit .eml files, .msg files converted from them, or Mail items carrying Attachment objects.
 * Most tests go through ExportFile or Export and then inspect the written page, the attachment
 * folder named after it, or the HtmlContent and AttachmentsName filled in for another writer.
 * Links are pulled out of the page with regexes and resolved against its folder, so assertions
 * check real files. The constructor resets the static ExportType and Dispose removes the folder;
 * the last tests call the name-cleaning and numbering helpers directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MimeKit;
using TORTEZA.Sys.ServiceHelper;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using Xunit;

// MailToHtml.ExportType and Message.IssueFilePath are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HtmlWriter2.Tests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own root folder and event
    /// list.
    /// </summary>
    public class MailToHtmlTests : IDisposable
    {
        /// <summary>
        /// Arbitrary bytes used as image content; tests only compare them back byte for byte.
        /// </summary>
        private static readonly byte[] Png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 1, 2, 3 };
        private static readonly byte[] Notes = Encoding.ASCII.GetBytes("minutes of the meeting");

        /// <summary>
        /// A GUID segment keeps each test's files apart under the system temp folder.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "HtmlWriter2.Tests", Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Receives every onExportFileNameChanged event raised during Export, in order.
        /// </summary>
        private readonly List<ExportFileInfo> changedNames = new List<ExportFileInfo>();

        public MailToHtmlTests()
        {
            Directory.CreateDirectory(root);
            // Reset because ExportType is static and would otherwise carry over from an earlier
            // test.
            MailToHtml.ExportType = string.Empty;
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        /// <summary>
        /// The message has one From, two To and one Cc address, a subject with angle brackets to
        /// check escaping, High importance, text and HTML bodies, an image referenced by cid:logo1
        /// and a notes.txt attachment; AssertMailPage expects exactly this content.
        /// </summary>
        private string WriteEml(string name)
        {
            MimeMessage message = new MimeMessage();
            message.From.Add(new MailboxAddress("Alice Sender", "alice@example.com"));
            message.To.Add(MailboxAddress.Parse("bob@example.com"));
            message.To.Add(MailboxAddress.Parse("carol@example.com"));
            message.Cc.Add(MailboxAddress.Parse("dave@example.com"));
            message.Subject = "Quarterly <report>";
            message.Importance = MessageImportance.High;
            message.Date = new DateTimeOffset(2026, 12, 7, 10, 0, 0, TimeSpan.Zero);
            BodyBuilder builder = new BodyBuilder();
            builder.TextBody = "Hello world";
            builder.HtmlBody = "<html><body><p>Hello <b>world</b></p><img src=\"cid:logo1\"></body></html>";
            // The Content-ID must match the cid in the HTML so that the page can point the img at
            // the saved image file.
            builder.LinkedResources.Add("logo.png", Png).ContentId = "logo1";
            builder.Attachments.Add("notes.txt", Notes);
            message.Body = builder.ToMessageBody();
            string path = Path.Combine(root, name);
            message.WriteTo(path);
            return path;
        }

        private static Attachment FileAttachment(string fileName, byte[] content)
        {
            Attachment attachment = new Attachment();
            attachment.FileName = fileName;
            // Extension keeps its dot, e.g. "notes.txt" gives ".txt".
            attachment.Extension = Path.GetExtension(fileName);
            attachment.AsArray = content;
            return attachment;
        }

        /// <summary>Plays the host's writer, as the example does.</summary>
        private CreateParams Params(Mail mail, string dest, string name)
        {
            CreateParams createParams = new CreateParams();
            createParams.objGenericMsgItem = mail;
            createParams.DestinationFolderPath = dest;
            createParams.DestinationFileNameWithoutExtension = name;
            // An empty TempStorageFolderPath selects the HTML export rather than the hand-off to
            // another writer.
            createParams.TempStorageFolderPath = string.Empty;
            return createParams;
        }

        private string Export(CreateParams createParams)
        {
            MailToHtml writer = new MailToHtml();
            writer.onExportFileNameChanged += changedNames.Add;
            string saved;
            bool changed;
            // Backslashes are turned into '/' because the writer joins its paths with '\\', as
            // TakenNamesGetTheNextNumber shows.
            Assert.True(writer.SaveMail(createParams, out saved, out changed, true));
            return saved.Replace('\\', '/');
        }

        private string ExportFile(string messagePath, string dest, string shortFolder = null)
        {
            Mail mail = new Mail();
            mail.m_strEMLFilePath = messagePath;
            mail.SenderName = "Alice Sender";
            CreateParams createParams = Params(mail, dest, Path.GetFileNameWithoutExtension(messagePath));
            createParams.ShortFolderPath = shortFolder;
            Directory.CreateDirectory(dest);
            return Export(createParams);
        }

        /// <summary>
        /// A rooted link is kept as it is; a relative one is joined to the page's folder, e.g.
        /// "mail/notes.txt" beside out/mail.html gives out/mail/notes.txt.
        /// </summary>
        private static string Resolve(string page, string link)
        {
            link = link.Replace('\\', '/');
            return Path.IsPathRooted(link) ? link : Path.Combine(Path.GetDirectoryName(page), link);
        }

        private static List<string> Links(string page, string pattern)
        {
            return Regex.Matches(File.ReadAllText(page), pattern).Cast<Match>()
                .Select(m => Resolve(page, m.Groups[1].Value)).ToList();
        }

        /// <summary>The page of WriteEml's message, with its attachments saved in attachDir and linked.</summary>
        private static void AssertMailPage(string page, string attachDir)
        {
            string html = File.ReadAllText(page);
            Assert.Contains("Alice Sender &lt;alice@example.com&gt;", html);
            // The two To addresses are expected to appear joined by a single space.
            Assert.Contains("bob@example.com carol@example.com", html);
            Assert.Contains("dave@example.com", html);
            // With no pdfPageDetails, the header cells use size 4, black, Arial.
            Assert.Contains("<b>Importance:</b> </font></td><td><span style='max-width:700px;word-wrap:break-word;'><font size=4 color=black face=\"Arial\"><dt>High</dt>", html);
            Assert.Contains("Quarterly &lt;report&gt;", html);
            Assert.Contains("<p>Hello <b>world</b></p>", html);
            Assert.Equal(Notes, File.ReadAllBytes(Path.Combine(attachDir, "notes.txt")));
            Assert.Equal(Png, File.ReadAllBytes(Path.Combine(attachDir, "logo.png")));
            // Only href targets that exist in attachDir are compared, in page order, so the inline
            // image comes before notes.txt.
            Assert.Equal(new[] { "logo.png", "notes.txt" },
                Links(page, "href='([^']*)'").Select(l => new FileInfo(l)).Where(f => f.Exists && f.DirectoryName == attachDir).Select(f => f.Name));
            // Exactly one img is expected, and its cid reference must now name the saved image
            // file.
            Assert.Equal(Path.Combine(attachDir, "logo.png"), Links(page, "<img src=\"([^\"]*)\"").Single());
        }

        [Fact]
        public void EmlBecomesPageWithAttachmentsBesideIt()
        {
            string dest = Path.Combine(root, "out");
            string page = ExportFile(WriteEml("mail.eml"), dest);

            Assert.Equal(Path.Combine(dest, "mail.html"), page);
            AssertMailPage(page, Path.Combine(dest, "mail"));
            Assert.Empty(changedNames);
        }

        [Fact]
        public void SharePathKeepsItsLeadingBackslashes()
        {
            string dest = Path.Combine(root, "out");

            // \\tmp\...\out: Mono maps it back onto dest
            ExportFile(WriteEml("mail.eml"), "\\" + dest.Replace('/', '\\'));

            // Even with a destination given as a share-style path, the page and attachments must
            // land under dest.
            Assert.True(File.Exists(Path.Combine(dest, "mail.html")));
            Assert.Equal(Notes, File.ReadAllBytes(Path.Combine(dest, "mail", "notes.txt")));
        }

        [Fact]
        public void SecondMessageOfTheSameNameLinksItsOwnAttachments()
        {
            string dest = Path.Combine(root, "out");
            string eml = WriteEml("mail.eml");
            ExportFile(eml, dest);
            BodyBuilder builder = new BodyBuilder();
            builder.TextBody = "Second";
            builder.Attachments.Add("notes.txt", Encoding.ASCII.GetBytes("other notes"));
            builder.Attachments.Add("photo.png", Png);
            MimeMessage second = new MimeMessage();
            second.Body = builder.ToMessageBody();
            second.WriteTo(eml);

            string page = ExportFile(eml, dest);

            // The first link must read the second message's content, so a name already taken by
            // the first export must not leave the page pointing at the old file.
            Assert.Equal("other notes", File.ReadAllText(Links(page, "href='([^']*)'")[0]));
            // An image attachment without a Content-ID still gets exactly one img element.
            Assert.Equal(Png, File.ReadAllBytes(Links(page, "<img src=\"([^\"]*)\"").Single()));
        }

        [Fact]
        public void MsgBecomesTheSamePage()
        {
            string eml = WriteEml("mail.eml");
            string msg = Path.Combine(root, "mail.msg");
            MsgKit.Converter.ConvertEmlToMsg(eml, msg);
            File.Delete(eml);
            string dest = Path.Combine(root, "out");

            string page = ExportFile(msg, dest);

            Assert.Equal(Path.Combine(dest, "mail.html"), page);
            AssertMailPage(page, Path.Combine(dest, "mail"));
        }

        [Fact]
        public void PlainTextEmlKeepsItsLineBreaks()
        {
            string eml = Path.Combine(root, "plain.eml");
            File.WriteAllText(eml, "From: alice@example.com\r\nSubject: Plain\r\nContent-Type: text/plain\r\n\r\nJust text.\r\nSecond line.\r\n");

            string page = ExportFile(eml, Path.Combine(root, "out"));

            // Each CRLF of a text/plain body becomes <br>, and the text sits directly inside the
            // html element.
            Assert.Contains("<html>Just text.<br>Second line.<br></html>", File.ReadAllText(page));
        }

        [Fact]
        public void MailItemBecomesPageWithOneCopyOfEachAttachment()
        {
            Mail mail = new Mail();
            mail.SenderName = "Alice Sender";
            mail.To = "bob@example.com";
            mail.Subject = "Minutes";
            mail.HTMLBody = "<html><body>See the logo: <img src=\"cid:logo1\"></body></html>";
            Attachment logo = FileAttachment("logo.png", Png);
            logo.ContentID = "logo1";
            Attachment photo = FileAttachment("photo.png", Png);
            photo.Hidden = true;
            mail.Attachments.Add(FileAttachment("notes.txt", Notes));
            mail.Attachments.Add(logo);
            mail.Attachments.Add(photo);
            string dest = Path.Combine(root, "out");
            Directory.CreateDirectory(dest);

            string page = Export(Params(mail, dest, "m"));

            string html = File.ReadAllText(page);
            Assert.Contains("Alice Sender", html);
            Assert.Contains("bob@example.com", html);
            Assert.Contains("Minutes", html);
            string attachDir = Path.Combine(dest, "m");
            // Each attachment is written exactly once, flat in the folder, whether it is hidden,
            // referenced by cid or neither.
            Assert.Equal(new[] { "logo.png", "notes.txt", "photo.png" }, Directory.GetFiles(attachDir).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Empty(Directory.GetDirectories(attachDir));
            Assert.Equal(Notes, File.ReadAllBytes(Path.Combine(attachDir, "notes.txt")));
            // href links follow the order of mail.Attachments.
            Assert.Equal(new[] { "notes.txt", "logo.png", "photo.png" }.Select(n => Path.Combine(attachDir, n)),
                Links(page, "href='([^']*)'"));
            // Both the cid-referenced image and the hidden one are shown as img elements, in
            // attachment order.
            Assert.Equal(new[] { "logo.png", "photo.png" }.Select(n => Path.Combine(attachDir, n)),
                Links(page, "<img src=\"([^\"]*)\""));
        }

        [Fact]
        public void EmbeddedEmlAndMsgAreWrittenBesideThePage()
        {
            Mail inner = new Mail();
            inner.SenderName = "Carol <carol@example.com>";
            // The ';'-separated recipients must become two separate To mailboxes in the written
            // .eml.
            inner.To = "dave@example.com;erin@example.com";
            inner.Subject = "Inner";
            inner.Body = "inner body";
            inner.Attachments.Add(FileAttachment("data.bin", Png));
            Mail mail = new Mail();
            mail.Subject = "Outer";
            mail.Body = "outer body";
            foreach (string extension in new[] { ".eml", ".msg" })
            {
                Attachment embedded = new Attachment();
                embedded.FileName = "inner";
                embedded.Extension = extension;
                embedded.IsEmbeded = true;
                embedded.EmbeddedMessage = inner;
                mail.Attachments.Add(embedded);
            }
            string dest = Path.Combine(root, "out");
            Directory.CreateDirectory(dest);

            Export(Params(mail, dest, "m"));

            string attachDir = Path.Combine(dest, "m");
            Assert.Equal(new[] { "inner.eml", "inner.msg" }, Directory.GetFiles(attachDir).Select(Path.GetFileName).OrderBy(n => n));
            MimeMessage eml = MimeMessage.Load(Path.Combine(attachDir, "inner.eml"));
            Assert.Equal("Inner", eml.Subject);
            Assert.Equal("carol@example.com", eml.From.Mailboxes.Single().Address);
            Assert.Equal(new[] { "dave@example.com", "erin@example.com" }, eml.To.Mailboxes.Select(m => m.Address));
            Assert.Equal("inner body", eml.TextBody.Trim());
            Assert.Equal("data.bin", eml.Attachments.Single().ContentDisposition.FileName);
            string fromMsg = Path.Combine(root, "fromMsg.eml");
            // The .msg is checked by converting it back to .eml and reading its subject.
            MsgKit.Converter.ConvertMsgToEml(Path.Combine(attachDir, "inner.msg"), fromMsg);
            Assert.Equal("Inner", MimeMessage.Load(fromMsg).Subject);
        }

        [Fact]
        public void OtherWriterGetsStyledContentAndTempImages()
        {
            string temp = Path.Combine(root, "temp");
            string dest = Path.Combine(root, "out");
            Mail mail = new Mail();
            mail.m_strEMLFilePath = WriteEml("mail.eml");
            CreateParams createParams = Params(mail, dest, "mail");
            createParams.TempStorageFolderPath = temp;
            createParams.pdfPageDetails = new PdfPageDetails();
            createParams.pdfPageDetails.Font_Family = "Verdana";
            createParams.pdfPageDetails.Font_Size = "3";
            createParams.pdfPageDetails.Font_Color = "red";

            Export(createParams);

            // The font values from pdfPageDetails are written into the header markup, e.g. size 3,
            // red, Verdana.
            Assert.Contains("<font size=3 color=red face=\"Verdana\"><b>Subject:</b>", createParams.HtmlContent);
            Assert.Contains("<p>Hello <b>world</b></p>", createParams.HtmlContent);
            // The expected paths are joined with a literal '\\', matching how the writer builds
            // them.
            Assert.Equal(new[] { temp + "\\logo.png", temp + "\\notes.txt" }, createParams.AttachmentsName.Cast<string>());
            Assert.Equal(Png, File.ReadAllBytes(Path.Combine(temp, "logo.png")));
            // notes.txt is listed in AttachmentsName but not copied; only the image is written to
            // the temp folder.
            Assert.False(File.Exists(Path.Combine(temp, "notes.txt")));
            Assert.False(Directory.Exists(dest));
        }

        [Fact]
        public void MimeViewAppendsTheHeaders()
        {
            string dest = Path.Combine(root, "out");
            Directory.CreateDirectory(dest);
            Mail mail = new Mail();
            mail.m_strEMLFilePath = WriteEml("mail.eml");
            CreateParams createParams = Params(mail, dest, "mail");
            createParams.pdfPageDetails = new PdfPageDetails();
            createParams.pdfPageDetails.MIMEView = true;

            string html = File.ReadAllText(Export(createParams));

            // Everything from the "Email Header:" marker onwards is the appended header list, one
            // "Name : value<br>" per header, with HTML escaping.
            string headers = html.Substring(html.IndexOf("<b>Email Header:</b> <br>"));
            Assert.Contains("Subject : Quarterly &lt;report&gt;<br>", headers);
            Assert.Contains("From : Alice Sender &lt;alice@example.com&gt;<br>", headers);
            // The Importance header shows its raw value "high", not the "High" shown in the page's
            // header table.
            Assert.Contains("Importance : high<br>", headers);
            Assert.Contains("Cc : dave@example.com<br>", headers);
        }

        [Fact]
        public void LongPathsGoToTheIssueFileFolder()
        {
            string dest = root;
            // Adds 40-character segments until the path is longer than 242; e.g. a 100-character
            // root grows 141, 182, 223, 264.
            while (dest.Length <= 242)
                dest = Path.Combine(dest, new string('d', 40));
            string shortFolder = Path.Combine(root, "short");
            string issueFolder = Path.Combine(shortFolder, Message.IssueFileFolderName);
            string eml = WriteEml("mail.eml");

            string first = ExportFile(eml, dest, shortFolder);
            // The same message is exported twice, so the second page in the issue folder gets the
            // "(1)" suffix.
            string second = ExportFile(eml, dest, shortFolder);

            Assert.Equal(Path.Combine(issueFolder, "mail.html"), first);
            Assert.Equal(Path.Combine(issueFolder, "mail(1).html"), second);
            AssertMailPage(first, Path.Combine(issueFolder, "mail"));
            // The first rename event reports the intended path, joined with '\\', and the issue
            // folder it was moved to.
            Assert.Equal(dest + "\\mail.html", changedNames[0].OriginalFileName);
            Assert.Equal(issueFolder, changedNames[0].ChangedFileName.Replace('\\', '/'));
        }

        [Fact]
        public void MissingEmlFileFallsBackToTheMailItem()
        {
            string dest = Path.Combine(root, "out");
            Directory.CreateDirectory(dest);
            Mail mail = new Mail();
            // The file does not exist, so the page has to come from the Mail fields instead.
            mail.m_strEMLFilePath = Path.Combine(root, "gone.eml");
            mail.SenderName = "Alice Sender";
            mail.Subject = "Kept <subject>";
            mail.Body = "line one\nline two";

            string html = File.ReadAllText(Export(Params(mail, dest, "gone")));

            Assert.Contains("<td>Kept &lt;subject&gt;</td>", html);
            // A '\n' in the plain body becomes <br>.
            Assert.Contains("line one<br>line two", html);
        }

        [Fact]
        public void FailedAttachmentCopyForOtherWriterNestsNoFolders()
        {
            // a name of 254 bytes: the second export's numbered copy, 257 bytes, is one the file system refuses
            Mail mail = new Mail();
            mail.Subject = "Twice";
            mail.Attachments.Add(FileAttachment(new string('\u00e9', 125) + ".txt", Notes));
            string dest = Path.Combine(root, "out");
            for (int i = 0; i < 2; i++)
            {
                CreateParams createParams = Params(mail, dest, "m");
                createParams.TempStorageFolderPath = Path.Combine(root, "temp");
                Export(createParams);
            }

            // GetDirectories also requires the m folder to exist after both exports.
            Assert.Empty(Directory.GetDirectories(Path.Combine(dest, "m")));
        }

        [Fact]
        public void PageThatCannotBeWrittenFails()
        {
            Mail mail = new Mail();
            mail.Subject = "Nowhere";
            string saved;
            bool changed;

            // The destination folder is never created, so SaveMail has to return false rather than
            // throw.
            Assert.False(new MailToHtml().SaveMail(Params(mail, Path.Combine(root, "missing"), "m"), out saved, out changed, true));
        }

        [Fact]
        public void CleanersReplaceWhatNamesAndPathsMayNotHold()
        {
            MailToHtml writer = new MailToHtml();

            Assert.Equal("a_b", writer.RemoveInvalidCharsFromFileName("a/b"));
            // Drive colon and backslashes are kept; each of the seven characters * " ? > < : / is
            // replaced by '_'.
            Assert.Equal(@"C:\dir\a_b_c_d_e_f_g_h", writer.RemoveInvalidCharsFromFilePath(@"C:\dir\a*b""c?d>e<f:g/h"));
        }

        [Fact]
        public void TakenNamesGetTheNextNumber()
        {
            // Both x.txt and x(1).txt are taken, so numbering continues at (2).
            File.WriteAllText(Path.Combine(root, "x.txt"), "");
            File.WriteAllText(Path.Combine(root, "x(1).txt"), "");

            Assert.Equal(root + "\\x(2).txt", MailToHtml.GetNewFilePathIfFileAlreadyExists(root + "\\x.txt"));
        }

        [Fact]
        public void LongNamesAreCutTo242Characters()
        {
            string name = new string('n', 300);

            string trimmed = MailToHtml.GetNewFilePathIfFileAlreadyExists(root + "\\" + name + ".txt");
            string shortened = new MailToHtml().GetShortFilePath(root, name, ".txt");

            // The name is cut to 241 - root.Length characters, so root, '\\' and the name make 242
            // before ".txt"; e.g. a 60-character root leaves 181 characters.
            Assert.Equal(root + "\\" + name.Substring(0, 241 - root.Length) + ".txt", trimmed);
            // GetShortFilePath must produce the same path as the numbering helper does for a free
            // name.
            Assert.Equal(trimmed, shortened);
        }
    }
}
