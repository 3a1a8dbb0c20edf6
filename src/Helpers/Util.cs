using System;
using System.IO;
using System.Linq;
using System.Text;
using MIME;
using MAPIConcubine;
using shellsafebridge;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace sendSAFEExchange.Helpers
{
    public static class Util
    {
        private const string PR_SMTP_ADDRESS = "http://schemas.microsoft.com/mapi/proptag/0x39FE001E";

        /// <summary>
        /// The add-in's private working folder, created if missing. The path ends in a directory
        /// separator, since callers append file names to it.
        /// </summary>
        public static string GetOutlookSecureTempFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), "sendSAFE");
            Directory.CreateDirectory(path);
            return path + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Composes a MIME message from the item: From (the send account), To, Cc, Subject, the
        /// body and every attachment. Returns null when the item cannot be composed.
        /// </summary>
        public static MimeMessage MailItem2Mime(Outlook.MailItem item)
        {
            try
            {
                string[] recipients = GetSMTPAddressesForRecipients(item);
                MimeMessage msg = new MimeMessage();
                msg.From = item.SendUsingAccount.SmtpAddress;
                msg.To = recipients[0];
                msg.Cc = recipients[1];
                msg.Subject = item.Subject;
                msg.Body = item.Body;
                foreach (Outlook.Attachment attachment in item.Attachments)
                {
                    string path = SaveAttachment(attachment);
                    msg.AddAttachment(path);
                    File.Delete(path);
                }
                return msg;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The SMTP addresses of the item's To, Cc and Bcc recipients, each list joined with "; ".
        /// </summary>
        public static string[] GetSMTPAddressesForRecipients(Outlook.MailItem item)
        {
            string[] lists = { "", "", "" };
            foreach (Outlook.Recipient recipient in item.Recipients)
            {
                recipient.Resolve();
                string smtp = recipient.PropertyAccessor.GetProperty(PR_SMTP_ADDRESS).ToString();
                // olTo = 1, olCC = 2, olBCC = 3
                int i = recipient.Type - (int)Outlook.OlMailRecipientType.olTo;
                lists[i] += (lists[i].Length > 0 ? "; " : "") + smtp;
            }
            return lists;
        }

        public static void CopyBodyAndAttachments(Outlook.MailItem from, Outlook.MailItem to)
        {
            to.Body = from.Body;
            foreach (Outlook.Attachment attachment in from.Attachments)
            {
                string path = SaveAttachment(attachment);
                to.Attachments.Add(path);
                File.Delete(path);
            }
        }

        /// <summary>
        /// Header text for MIME content written as ASCII: text with other characters becomes RFC 2047
        /// encoded words (UTF-8, base64) of at most 75 characters, on folded lines.
        /// </summary>
        public static string EncodeHeader(string text)
        {
            if (text == null || text.All(c => c < 128)) return text;
            var encoded = new StringBuilder();
            for (int i = 0, n; i < text.Length; i += n)
            {
                // 15 characters are at most 45 bytes, 60 in base64; a surrogate pair stays whole
                n = Math.Min(15, text.Length - i);
                if (n > 1 && char.IsHighSurrogate(text[i + n - 1])) n--;
                encoded.Append(i == 0 ? "" : Environment.NewLine + " ");
                encoded.Append("=?utf-8?B?" + Convert.ToBase64String(Encoding.UTF8.GetBytes(text.Substring(i, n))) + "?=");
            }
            return encoded.ToString();
        }

        /// <summary>
        /// Shows the S/MIME properties of the item; the signing component throws SS_Exception
        /// 1638 when the item has no application/pkcs7-mime attachment.
        /// </summary>
        public static void ShowProperties(Outlook.MailItem item)
        {
            string path = GetOutlookSecureTempFolder() + "smime.p7m";
            // an earlier file must not be shown for an item without S/MIME
            File.Delete(path);
            new Fabric().GetSMIMEAttachment(item.MAPIOBJECT, path);
            using (SS_SendSafe safe = SS_SendSafe.Create_Instance())
            {
                safe.Show_Properties(path);
            }
        }

        private static string SaveAttachment(Outlook.Attachment attachment)
        {
            string path = GetOutlookSecureTempFolder() + attachment.FileName;
            attachment.SaveAsFile(path);
            return path;
        }
    }
}
