/*
 * Takes over Outlook's send when signing or encryption is requested, and sends an S/MIME message
 * through Exchange Web Services in place of the original item. The mail is converted to MIME and
 * written to a temp file. An external component signs or encrypts that file into a p7m file and
 * returns recipient lists. A header block plus the base64 p7m becomes the MIME content of a new
 * message sent with default credentials. The original Outlook item is then emptied, tagged, saved
 * and discarded, and a chain of two one-shot timers deletes tagged items from the account's Drafts
 * folder and then from its Deleted Items folder.
 */
using System;
using System.IO;
using System.Text;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.Windows.Forms;
using Microsoft.Exchange.WebServices.Data;
using MIME;
using sendSAFEExchange.Helpers;
using System.Reflection;
using System.Timers;

namespace sendSAFEExchange.BussinesLogic
{
    /// <summary>
    /// Implements the add-in's listener interface: OnSend does the work on send, and OnRead takes
    /// no action.
    /// </summary>
    public class SendSafeProcessor : Interfaces.OutlookListener
    {
        /// <summary>
        /// Returns false for items already of class IPM.Note.SMIME or when neither flag is set, so
        /// Outlook goes on normally. It returns true both after a successful EWS send and after any
        /// error in the send path, which is reported to the user by a message box.
        /// </summary>
        public bool OnSend(Outlook.MailItem mail, bool bSign, bool bEncrypt)
        {
            // Check y si ha sido enviado
            if (mail.MessageClass == "IPM.Note.SMIME") return false;
            bool result = false;

            if (bSign || bEncrypt)
            {
                ExchangeService service = null;

                try
                {
                    // The currently selected account (From:) in the new email
                    if (mail.SendUsingAccount.AccountType != Outlook.OlAccountType.olExchange)
                    {
                        // The user gets this box and then, through the outer catch, the generic
                        // "Error sending mail." box.
                        MessageBox.Show("\"" + mail.SendUsingAccount.DisplayName + "\" is not an Exchange account!");
                        throw new Exception("Could not send from non-exchange account");
                    }

                    // Get a working folder in Outlook Application Data
                    string path = Helpers.Util.GetOutlookSecureTempFolder();
                    // Both file names are appended directly to the returned folder string, with no
                    // separator added here.
                    string mimeFilePath = path + "mime.txt";
                    string p7mFilePath = path + "smime.p7m";

                    // Convert email with attachments to MIME. The message headers and body parts.
                    string strTo, strCc, strBcc;
                    // These receive the recipient lists that the signer hands back through its out
                    // parameters.
                    strTo = strCc = strBcc = null;
                    // A null result stops the send through the shared catch, so no files are
                    // written and the original item is left untouched.
                    MimeMessage msg = Helpers.Util.MailItem2Mime(mail);
                    if (msg == null)
                    {
                        throw new Exception("Error composing MIME message.");
                    }

                    // Store MIME body
                    StringBuilder sb = new StringBuilder();
                    // The builder holds the serialized MIME body here and is cleared later so it
                    // can be reused for the outer header.
                    msg.StoreBody(sb);

                    // Save as TXT. The Exchange SOAP API uses base64 so when sending we could save as EML. Does it matter?
                    File.WriteAllBytes(mimeFilePath, System.Text.Encoding.ASCII.GetBytes(sb.ToString()));

                    // Encryption list
                    string[] strRecipients = Helpers.Util.GetSMTPAddressesForRecipients(mail);

                    // The dispatcher is disposed when the block ends, whether the signing call
                    // succeeds or throws.
                    using (var objShellSAFEDispatcher = shellsafebridge.SS_SendSafe.Create_Instance())
                    {
                        try
                        {
                            // Reads the plain MIME file and writes the p7m file. The three input
                            // lists are the To, Cc and Bcc SMTP addresses at indexes 0, 1 and 2.
                            objShellSAFEDispatcher.SignEncrypt_Mail(mimeFilePath, p7mFilePath, strRecipients[0],
                                strRecipients[1], strRecipients[2], bSign, bEncrypt, out strTo, out strCc, out strBcc);
                        }
                        finally
                        {
                            // The plain copy of the message is not kept once the signer has read it
                            File.Delete(mimeFilePath);
                        }
                    }


                    // Only when encrypting are the returned lists merged into the Outlook item and
                    // used for the outer header. When only signing, the header keeps the addresses
                    // from GetSMTPAddressesForRecipients.
                    if (bEncrypt)
                    {
                        if (strTo != string.Empty)
                        {
                            foreach (string recipient in strTo.Split(';',' '))
                            {
                                // This is a substring test against the item's displayed To string,
                                // so an address already shown there is not added again.
                                if (!mail.To.Contains(recipient))
                                {
                                    Outlook.Recipient newRecipient = mail.Recipients.Add(recipient);
                                    newRecipient.Type = (int)Outlook.OlMailRecipientType.olTo;
                                    // A failed resolve only shows a message, and the recipient
                                    // stays on the item while sending goes on.
                                    if (!newRecipient.Resolve())
                                        MessageBox.Show("Could not resolve recipient " + recipient, "sendSAFE", MessageBoxButtons.OK);
                                }
                            }
                        }
                        if (strCc != string.Empty)
                        {
                            foreach (string recipient in strCc.Split(';', ' '))
                            {
                                if (!mail.CC.Contains(recipient))
                                {
                                    Outlook.Recipient newRecipient = mail.Recipients.Add(recipient);
                                    newRecipient.Type = (int)Outlook.OlMailRecipientType.olCC;
                                    if (!newRecipient.Resolve())
                                        MessageBox.Show("Could not resolve recipient " + recipient, "sendSAFE", MessageBoxButtons.OK);
                                }
                            }
                        }
                        if (strBcc != string.Empty)
                        {
                            foreach (string recipient in strBcc.Split(';', ' '))
                            {
                                if (!mail.BCC.Contains(recipient))
                                {
                                    Outlook.Recipient newRecipient = mail.Recipients.Add(recipient);
                                    newRecipient.Type = (int)Outlook.OlMailRecipientType.olBCC;
                                    if (!newRecipient.Resolve())
                                        MessageBox.Show("Could not resolve recipient " + recipient, "sendSAFE", MessageBoxButtons.OK);
                                }
                            }
                        }

                        // From here the outer header uses the signer's lists instead of the ones
                        // gathered from the item.
                        strRecipients[0] = strTo;
                        strRecipients[1] = strCc;
                        strRecipients[2] = strBcc;
                    }

                    // Use EWS SOAP API request to send the message. It assumes recipients are the same in the outer and inner messages were identical
                    service =
                        new ExchangeService(ExchangeVersion.Exchange2007_SP1);
                    // Authenticates as the signed-in Windows user, and autodiscover finds the EWS
                    // endpoint from the sending account's SMTP address.
                    service.UseDefaultCredentials = true;
                    service.AutodiscoverUrl(mail.SendUsingAccount.SmtpAddress);

                    // The draft message
                    EmailMessage OuterEmail = new EmailMessage(service);
                    // Gives the EWS item an S/MIME message class so it is handled as a secure
                    // message.
                    OuterEmail.ItemClass = "IPM.NOTE.SMIME";

                    // MIME Header
                    sb.Clear();
                    sb.AppendLine("From: " + mail.SendUsingAccount.SmtpAddress);
                    // The To line is always written, even when the list is empty, while Cc and Bcc
                    // appear only when they have content.
                    sb.AppendLine("To: " + strRecipients[0]);
                    if (!string.IsNullOrEmpty(strRecipients[1]))
                    {
                        sb.AppendLine("Cc: " + strRecipients[1]);
                    }
                    if (!string.IsNullOrEmpty(strRecipients[2]))
                    {
                        sb.AppendLine("Bcc: " + strRecipients[2]);
                    }
                    sb.AppendLine("Subject: " + Helpers.Util.EncodeHeader(mail.Subject));
                    // Encryption wins over signing here: with both flags set the type is
                    // enveloped-data, and with only bSign set it is signed-data.
                    sb.AppendLine("Content-Type: application/pkcs7-mime; smime-type=" + (bEncrypt ? "enveloped-data" : "signed-data") + "; name=\"smime.p7m\"");
                    sb.AppendLine("Content-Disposition: attachment; filename=\"smime.p7m\"");
                    sb.AppendLine("Content-Transfer-Encoding: base64");
                    // The blank line ends the header block, so the base64 p7m that follows is read
                    // as the body.
                    sb.AppendLine("");

                    // Outer email MIME content: the header block, then the signer's output
                    string mimeContent =
                    sb.ToString() +
                    Convert.ToBase64String(File.ReadAllBytes(p7mFilePath), Base64FormattingOptions.InsertLineBreaks);

                    // Assign to the draft message (OuterEmail)
                    OuterEmail.MimeContent =
                        new MimeContent(Encoding.ASCII.HeaderName, Encoding.ASCII.GetBytes(mimeContent));

                    // Send it and save a copy
                    OuterEmail.SendAndSaveCopy();
                }
                catch
                {
                    // Any failure after the guard lands here. True is returned, and the cleanup
                    // below is skipped.
                    MessageBox.Show("Error sending mail.");
                    return true;
                }

                // Prepare The dummy mail for discarding 
                mail.Body = null;
                mail.Subject = null;
                mail.To = null;
                mail.CC = null;
                mail.BCC = null;
                int attachmentsCount;
                // Removal goes from the highest index down because Attachments is 1-based and
                // shifts after each Remove. With three attachments, it removes 3, then 2, then 1.
                for (attachmentsCount = mail.Attachments.Count; attachmentsCount >= 1; attachmentsCount--)
                {
                    mail.Attachments.Remove(attachmentsCount);
                }

                // The property value and the message class set below are the two marks the timer
                // handlers check before deleting an item.
                Outlook.UserProperty prop = mail.UserProperties.Add(ThisAddIn.SENDSAFE_PROP_NAME, Outlook.OlUserPropertyType.olInteger, false, Type.Missing);
                prop.Value = ThisAddIn.SENDSAFE_PROP_TO_BE_DISCARDED;
                mail.MessageClass = "IPM.Note.sendSAFE";
                // The item is saved first so it exists in Drafts, where the cleanup can find it by
                // class and property.
                mail.Save();

                // Closing the mail's own inspector with discard stops Outlook from saving or sending
                // the original draft itself.
                mail.GetInspector.Close(Outlook.OlInspectorClose.olDiscard);

                // Fires once after 200 ms and carries the sending account, whose delivery store
                // holds the folders to clean.
                ParameterizedTimer timer = new ParameterizedTimer(200);
                timer.AutoReset = false;
                timer.Parameter = mail.SendUsingAccount;
                timer.Elapsed += DeleteDummyDraftEmails;
                timer.Start();

                service = null;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Takes no action on reading and always returns false.
        /// </summary>
        public bool OnRead(Outlook.MailItem mail)
        {

            return false;
        }

        /// <summary>
        /// First cleanup step. It deletes the tagged dummy items from the account's Drafts folder,
        /// then starts the second step.
        /// </summary>
        private static void DeleteDummyDraftEmails(object source, System.Timers.ElapsedEventArgs e)
        {
            ParameterizedTimer myTimer = source as ParameterizedTimer;
            // Para el SMTP que sea
            Outlook.Account currentAccount = myTimer.Parameter as Outlook.Account;
            Outlook.MAPIFolder DraftsFolder = currentAccount.DeliveryStore.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderDrafts);
            // The class filter narrows the items, and the user property below confirms each one
            // before deletion.
            Outlook.Items DraftItems = DraftsFolder.Items.Restrict("[MessageClass] = 'IPM.Note.sendSAFE'");
            // Goes backward because each Delete shrinks the 1-based Items collection.
            for (int i = DraftItems.Count; i >= 1; i--)
            {
                if (DraftItems[i] is Outlook.MailItem)
                {
                    try
                    {
                        Outlook.MailItem item = DraftItems[i] as Outlook.MailItem;
                        Outlook.UserProperty SendSafeProperty = item.UserProperties.Find(ThisAddIn.SENDSAFE_PROP_NAME, true);
                        if (SendSafeProperty != null)
                        {
                            // Items of this class are deleted only when the tag property holds the
                            // discard value.
                            if (SendSafeProperty.Value == ThisAddIn.SENDSAFE_PROP_TO_BE_DISCARDED)
                            {
                                // The item is marked as read before deletion.
                                item.UnRead = false;
                                item.Delete();
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // Deleted drafts move to Deleted Items, so a second 200 ms one-shot timer cleans that
            // folder for the same account.
            ParameterizedTimer timer = new ParameterizedTimer(200);
            timer.AutoReset = false;
            timer.Parameter = currentAccount;
            timer.Elapsed += DiscardDummyEmailsFromDeletedItemsFolder;
            timer.Start();

            // Drops the references to the account and folder objects once the handler is done with
            // them.
            myTimer.Parameter = null;
            currentAccount = null;
            DraftsFolder = null;
            DraftItems = null;
        }

        /// <summary>
        /// Second and last cleanup step. It deletes tagged items from the account's Deleted Items
        /// folder and starts no further timer.
        /// </summary>
        private static void DiscardDummyEmailsFromDeletedItemsFolder(object source, ElapsedEventArgs e)
        {
            ParameterizedTimer myTimer = source as ParameterizedTimer;
            // Para el SMTP que sea
            Outlook.Account currentAccount = myTimer.Parameter as Outlook.Account;
            Outlook.MAPIFolder DeletedItems = currentAccount.DeliveryStore.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderDeletedItems);
            // Uses the same class filter and property check as the Drafts step, so only the
            // discarded dummy items are removed.
            Outlook.Items deletedItemsItems = DeletedItems.Items.Restrict("[MessageClass] = 'IPM.Note.sendSAFE'");
            for (int i = deletedItemsItems.Count; i >= 1; i--)
            {
                if (deletedItemsItems[i] is Outlook.MailItem)
                {
                    try
                    {
                        Outlook.MailItem item = deletedItemsItems[i] as Outlook.MailItem;
                        Outlook.UserProperty SendSafeProperty = item.UserProperties.Find(ThisAddIn.SENDSAFE_PROP_NAME, true);
                        if (SendSafeProperty != null)
                        {
                            if (SendSafeProperty.Value == ThisAddIn.SENDSAFE_PROP_TO_BE_DISCARDED)
                            {
                                // Deletes the tagged item from Deleted Items, the last step in its
                                // cleanup.
                                item.Delete();
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // Clears the timer's account reference and the local folder references.
            myTimer.Parameter = null;
            currentAccount = null;
            DeletedItems = null;
            deletedItemsItems = null;
        }
    }
}
