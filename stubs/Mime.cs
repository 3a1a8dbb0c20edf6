// Stand-in for the MIME library the add-in composes messages with (namespace MIME); MimeKit does the work.
using System.Text;

namespace MIME
{
    public class MimeMessage
    {
        readonly MimeKit.MimeMessage message = new MimeKit.MimeMessage();
        readonly MimeKit.BodyBuilder builder = new MimeKit.BodyBuilder();

        public string From { set { Add(message.From, value); } }
        public string To { set { Add(message.To, value); } }
        public string Cc { set { Add(message.Cc, value); } }
        public string Subject { set { message.Subject = value ?? ""; } }
        public string Body { set { builder.TextBody = value ?? ""; } }

        static void Add(MimeKit.InternetAddressList list, string addresses)
        {
            foreach (string a in AddressList.Split(addresses))
                list.Add(MimeKit.MailboxAddress.Parse(a));
        }

        public void AddAttachment(string path) { builder.Attachments.Add(path); }

        /// <summary>Appends the whole MIME entity, 7-bit: headers, the text body and the attachments in base64.</summary>
        public void StoreBody(StringBuilder sb)
        {
            message.Body = builder.ToMessageBody();
            message.Prepare(MimeKit.EncodingConstraint.SevenBit);
            sb.Append(message.ToString());
        }
    }
}
