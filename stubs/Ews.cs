// Stand-in for the EWS Managed API (Microsoft.Exchange.WebServices.Data) and the Exchange server
// behind it: each mailbox is a folder named by its SMTP address under $EXCHANGE_MAILBOXES; a sent
// message is written as .eml into the recipients' Inbox and the sender's Sent Items folders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum ExchangeVersion { Exchange2007_SP1 }
    public enum Importance { Low, Normal, High }

    public class ExchangeService
    {
        internal string mailbox;

        public ExchangeService(ExchangeVersion requestedServerVersion) { }

        public bool UseDefaultCredentials { get; set; }

        internal static string Mailbox(string smtpAddress)
        {
            return Path.Combine(Environment.GetEnvironmentVariable("EXCHANGE_MAILBOXES") ?? "", smtpAddress.Trim());
        }

        /// <summary>Finds the server of the address's mailbox; throws when there is none.</summary>
        public void AutodiscoverUrl(string emailAddress)
        {
            if (string.IsNullOrWhiteSpace(emailAddress) || !Directory.Exists(Mailbox(emailAddress)))
                throw new InvalidOperationException("The Autodiscover service couldn't be located for " + emailAddress + ".");
            mailbox = Mailbox(emailAddress);
        }
    }

    public class MimeContent
    {
        public MimeContent(string characterSet, byte[] content) { CharacterSet = characterSet; Content = content; }

        public string CharacterSet { get; set; }
        public byte[] Content { get; set; }
    }

    public class EmailMessage
    {
        readonly ExchangeService service;
        public EmailMessage(ExchangeService service) { this.service = service; }

        public string ItemClass { get; set; }
        public string Subject { get; set; }
        public Importance? Importance { get; set; }
        public MimeContent MimeContent { get; set; }

        /// <summary>Delivers the MIME content to every To, Cc and Bcc address that has a mailbox and
        /// keeps a copy in the sender's Sent Items.</summary>
        public void SendAndSaveCopy()
        {
            if (!service.UseDefaultCredentials) throw new InvalidOperationException("The request failed. (401) Unauthorized.");
            if (service.mailbox == null) throw new InvalidOperationException("The Url property on the ExchangeService object must be set.");
            string mime = Encoding.GetEncoding(MimeContent.CharacterSet).GetString(MimeContent.Content);
            if (Importance.HasValue) mime = "Importance: " + Importance.Value + Environment.NewLine + mime;
            var recipients = new List<string>();
            foreach (string line in mime.Split('\n').Select(l => l.TrimEnd('\r')).TakeWhile(l => l.Length > 0))
            {
                int colon = line.IndexOf(':');
                if (colon > 0 && new[] { "to", "cc", "bcc" }.Contains(line.Substring(0, colon).Trim().ToLowerInvariant()))
                    recipients.AddRange(AddressList.Split(line.Substring(colon + 1)));
            }
            string file = Guid.NewGuid() + ".eml";
            foreach (string folder in recipients.Select(ExchangeService.Mailbox).Where(Directory.Exists).Select(m => Path.Combine(m, "Inbox"))
                .Concat(new[] { Path.Combine(service.mailbox, "Sent Items") }))
            {
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, file), mime, Encoding.ASCII);
            }
        }
    }
}
