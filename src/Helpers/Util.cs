using System;
using System.IO;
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
                    msg.AddAttachment(SaveAttachment(attachment));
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
                to.Attachments.Add(SaveAttachment(attachment));
            }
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
