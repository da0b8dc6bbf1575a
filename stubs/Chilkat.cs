// Stand-in for Chilkat's Email class, which no registry here serves.
// Not the vendor's library: only the members that HtmlWriter2 calls, with parsing handed on to MimeKit.
using System.Linq;
using MimeKit;

namespace Chilkat
{
    public class Email
    {
        private MimeMessage message = new MimeMessage();

        public bool LoadEml(string path)
        {
            message = MimeMessage.Load(path);
            return true;
        }

        /// <summary>The plain-text body, else the HTML one.</summary>
        public string Body => MailBee.LineBreaks.ToCrlf(message.TextBody ?? message.HtmlBody);

        /// <summary>The bare address of the index-th To recipient; null past the last.</summary>
        public string GetTo(int index) => Address(message.To, index);

        public string GetCC(int index) => Address(message.Cc, index);

        public string GetBcc(int index) => Address(message.Bcc, index);

        private static string Address(InternetAddressList list, int index)
        {
            return list.Mailboxes.ElementAtOrDefault(index)?.Address;
        }
    }
}
