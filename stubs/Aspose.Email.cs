// Stand-in for Aspose.Email, which needs a paid licence.
// Not the vendor's library: only the members that HtmlWriter2 calls, with parsing handed on to MimeKit.
using System.Collections.Specialized;
using MimeKit;

namespace Aspose.Email
{
    public enum MailPriority
    {
        Normal,
        High,
        Low
    }

    public class MailMessage
    {
        private MimeMessage message = new MimeMessage();

        public static MailMessage Load(string path)
        {
            MailMessage loaded = new MailMessage();
            loaded.message = MimeMessage.Load(path);
            return loaded;
        }

        /// <summary>From the message's Importance header.</summary>
        public MailPriority Priority
        {
            get
            {
                if (message.Importance == MessageImportance.High)
                    return MailPriority.High;
                if (message.Importance == MessageImportance.Low)
                    return MailPriority.Low;
                return MailPriority.Normal;
            }
        }

        public Mime.HeaderCollection Headers
        {
            get
            {
                Mime.HeaderCollection headers = new Mime.HeaderCollection();
                foreach (Header header in message.Headers)
                    headers.Add(header.Field, header.Value);
                return headers;
            }
        }
    }
}

namespace Aspose.Email.Mime
{
    /// <summary>The message's headers: AllKeys, Count and GetValues(key).</summary>
    public class HeaderCollection : NameValueCollection
    {
    }
}
