using System;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Microsoft.Office.Tools.Outlook;
using sendSAFEExchange.Helpers;
using Outlook = Microsoft.Office.Interop.Outlook;
using MIME;
using System.IO;
using Microsoft.Office.Interop.Outlook;
using MAPIConcubine;
using Microsoft.Exchange.WebServices.Data;
using shellsafebridge;
using System.Text;

namespace sendSAFEExchange
{
    [System.ComponentModel.ToolboxItem(false)]
    internal partial class SignWorkflowFormRegion : FormRegionBase
    {
        /// <summary>
        /// Nothing to prepare on show; the recipient boxes start empty and are filled only by the
        /// address buttons or by typing.
        /// </summary>
        private void SignWorkflowFormRegion_FormRegionShowing(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Nothing to release on close; the temporary files and any Outlook items made during send
        /// are not tracked here.
        /// </summary>
        private void SignWorkflowFormRegion_FormRegionClosed(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Shared handler for the To, Cc and Bcc buttons. The sender is never inspected, so every
        /// button opens the same dialog and each picked recipient goes to the box matching the type
        /// chosen inside the dialog, not the button pressed.
        /// </summary>
        private void ToButton_Click(object sender, EventArgs e)
        {
            // Show the Select Name Dialog
            var outlookApp = Globals.ThisAddIn.Application;
            Outlook.SelectNamesDialog nameDialog = outlookApp.Session.GetSelectNamesDialog();
            // olDefaultMail opens the dialog with To, Cc and Bcc wells, which is what makes
            // recipient.Type below come out as olTo, olCC or olBCC.
            nameDialog.SetDefaultDisplayMode(Outlook.OlDefaultSelectNamesDisplayMode.olDefaultMail);
            nameDialog.AllowMultipleSelection = true;
            // Display blocks until the user closes the dialog; on cancel the Recipients collection
            // is empty and the loop adds nothing.
            nameDialog.Display();

            // Iterate over the recipients 
            string sRecipientName;
            int iBracket;
            // Entries are appended, never replaced, so opening the dialog twice can list the same
            // address twice in a box.
            foreach (Outlook.Recipient recipient in nameDialog.Recipients)
            {
                // Check the type 
                switch (recipient.Type)
                {
                    case (int)Outlook.OlMailRecipientType.olTo:
                        iBracket = recipient.Name.IndexOf('(');
                        if (recipient.Name.Contains("@") && iBracket != -1)
                        {
                            sRecipientName = recipient.Name.Remove(iBracket);
                        }
                        else
                        {
                            sRecipientName = recipient.Name;
                        }

                        // Retrieve SMTP address using an MAPI property
                        var propAccessor = recipient.PropertyAccessor;
                        // A recipient with no value for the property is left out; the remaining
                        // recipients are still added.
                        string sRecipientSmtp = GetSmtpAddress(propAccessor);
                        if (sRecipientSmtp == null) break;

                        // Each entry is written as "Name (smtp); ", the exact form
                        // GetAddressesFromTextBox parses back at send time.
                        ToTextBox.AppendText(sRecipientName + " (" +
                        sRecipientSmtp + "); ");
                        break;
                    case (int)Outlook.OlMailRecipientType.olCC:
                        iBracket = recipient.Name.IndexOf('(');
                        if (recipient.Name.Contains("@") && iBracket != -1)
                        {
                            sRecipientName = recipient.Name.Remove(iBracket);
                        }
                        else
                        {
                            sRecipientName = recipient.Name;
                        }

                        // Retrieve SMTP address using an MAPI property
                        propAccessor = recipient.PropertyAccessor;
                        sRecipientSmtp = GetSmtpAddress(propAccessor);
                        if (sRecipientSmtp == null) break;

                        CcTextBox.AppendText(sRecipientName + " (" +
                        sRecipientSmtp + "); ");
                        break;
                    case (int)Outlook.OlMailRecipientType.olBCC:
                        iBracket = recipient.Name.IndexOf('(');
                        if (recipient.Name.Contains("@") && iBracket != -1)
                        {
                            sRecipientName = recipient.Name.Remove(iBracket);
                        }
                        else
                        {
                            sRecipientName = recipient.Name;
                        }

                        // Retrieve SMTP address using an MAPI property
                        propAccessor = recipient.PropertyAccessor;
                        sRecipientSmtp = GetSmtpAddress(propAccessor);
                        if (sRecipientSmtp == null) break;

                        BccTextBox.AppendText(sRecipientName + " (" +
                        sRecipientSmtp + "); ");
                        break;
                } //end switch
            } // end foreach
        }

        /// <summary>
        /// The SMTP address read through the MAPI proptag schema, or null when the recipient has none.
        /// </summary>
        private static string GetSmtpAddress(Outlook.PropertyAccessor propAccessor)
        {
            try
            {
                return propAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x39FE001E").ToString();
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void btnSecurityProps_Click(object sender, EventArgs e)
        {
            try
            {
                // Works on the item of the active inspector; if that item is not a MailItem the
                // cast yields null and Util.ShowProperties receives null.
                MailItem originalMailItem = Globals.ThisAddIn.Application.ActiveInspector().CurrentItem as MailItem;

                // Only one exception code gets a message; every other failure is swallowed and the
                // button silently does nothing.
                Util.ShowProperties(originalMailItem);
            }
            catch (Exception ex)
            {
                // if no error message, then we'll simply not show the security props
                if (ex is SS_Exception && (ex as SS_Exception).GetCode() == 1638)
                {
                    MessageBox.Show("Could not find any S/MIME with application/pkcs7-mime type.", "No security properties", MessageBoxButtons.OK);
                }
            }
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            try
            {
                ExchangeAccount sender_account = new ExchangeAccount();
                int acc_count = 0;
                // The first pass only counts Exchange accounts; the count decides whether the
                // sender is taken as is, chosen by the user, or missing.
                foreach (Microsoft.Office.Interop.Outlook.Account acc in Globals.ThisAddIn.Application.Session.Accounts)
                {
                    if (acc.AccountType == Microsoft.Office.Interop.Outlook.OlAccountType.olExchange)
                        acc_count++;
                }

                switch (acc_count)
                {
                    case 0:
                        // Without an Exchange account there is nothing to send through, so the
                        // click ends before any temp file or item is created.
                        MessageBox.Show("You must first create at least one Exchange account ", "No suitable account", MessageBoxButtons.OK);
                        return;
                    case 1:
                        foreach (Microsoft.Office.Interop.Outlook.Account acc in Globals.ThisAddIn.Application.Session.Accounts)
                        {
                            if (acc.AccountType == Microsoft.Office.Interop.Outlook.OlAccountType.olExchange)
                            {
                                sender_account.SmtpAddress = acc.SmtpAddress;
                                break;
                            }
                        }
                        break;

                    default:
                        // With several accounts the form fills sender_account; a cancel ends the
                        // click before anything is sent.
                        SelectExchangeAccountForm frm = new SelectExchangeAccountForm(sender_account);
                        if (frm.ShowDialog() != DialogResult.OK) return;
                        break;
                }

                bool bEncrypt;

                bEncrypt = this.EncryptCheckBox.Checked;

                MailItem originalMailItem = Globals.ThisAddIn.Application.ActiveInspector().CurrentItem as MailItem;

                Fabric f = new MAPIConcubine.Fabric();

                string tempDir = Util.GetOutlookSecureTempFolder();
                // tempDir is concatenated without a separator, so the folder path must already end
                // in a backslash. The same smime.p7m path is both the possible source and the
                // signed output.
                string safeTempFilename = tempDir + @"smime.p7m";

                #region step 1: create temp MailItem for signing

                //since DASL searches in Exchange seems to fail with Outlook 2013, we'll create a temp MailItem (not attached to NameSpace) for delivery to shellSAFE
                MailItem tempMailItem = (MailItem)Globals.ThisAddIn.Application.CreateItem(OlItemType.olMailItem);

                tempMailItem.Subject = originalMailItem.Subject;
                // Parsing happens before anything is signed, so a malformed entry in any box
                // throws and aborts the send with its error message.
                string to_addr = GetAddressesFromTextBox(ToTextBox.Text);
                string cc_addr = GetAddressesFromTextBox(CcTextBox.Text);
                string bcc_addr = GetAddressesFromTextBox(BccTextBox.Text);
                tempMailItem.To = to_addr;
                tempMailItem.CC = cc_addr;
                tempMailItem.BCC = bcc_addr;
                tempMailItem.Importance = originalMailItem.Importance;

                //if we are encrypting with a Mail with XML SMIME, then we need to copy the contents
                //if we already have MIME, then don't overwrite it. The reason this is done first is Microsoft tardiness and incompability 
                //with Exchange RPC and new Exchange products (2013 etc), perhaps OLMAPI32 might work as this is implemented differently (?), but that's deprecated technology so let's not go down that route.
                //The option of accessing the original message via IMAP/Exchange WebServices is NOT possible due to both restricted access from Excgange AND the fact that
                //the original message may not even be stored server side. Hence the approach to store the SMIME XML as a temp MIME if this is the original (signed) message
                //or to update the temp MIME with content from a MailItem.
                string mime_temp = safeTempFilename;
                // If the original already carries an S/MIME attachment it is written straight to
                // smime.p7m and used as input; otherwise a plain MIME file is built from the body
                // and attachments.
                if (!f.GetSMIMEAttachment(originalMailItem.MAPIOBJECT, mime_temp))
                {
                    //there's no SMIME file, so we copy the body and attachments only
                    Util.CopyBodyAndAttachments(originalMailItem, tempMailItem);

                    //save temporary MIME file. We should not get to this point if we already have a DASL or URN to a MIME file
                    mime_temp = tempDir + @"mime.txt";
                    MimeMessage mime = Util.MailItem2Mime(tempMailItem);

                    if (mime == null)
                    {
                        throw new Exception("Error composing MIME message.");
                    }

                    StringBuilder sb = new StringBuilder();
                    mime.StoreBody(sb);
                    // Written as ASCII; the MIME text encodes any other character of the body or
                    // headers, so none is lost in the file handed to the signer.
                    File.WriteAllBytes(mime_temp, System.Text.Encoding.ASCII.GetBytes(sb.ToString()));
                }
                #endregion

                #region step 2: sign/encrypt using shellSAFE
                string toAddrs;
                string ccAddrs;
                string bccAddrs;

                using (SS_SendSafe safe = SS_SendSafe.Create_Instance())
                {
                    // Reads mime_temp and writes the signed (and, when bEncrypt, encrypted) result
                    // to safeTempFilename; the out lists hold the recipients as the signer reports
                    // them.
                    try
                    {
                        safe.SignEncrypt_Mail(
                            mime_temp,
                            safeTempFilename,
                            tempMailItem.To,
                            tempMailItem.CC,
                            tempMailItem.BCC,
                            true,
                            bEncrypt,
                            out toAddrs,
                            out ccAddrs,
                            out bccAddrs);
                    }
                    finally
                    {
                        // The plain copy of the message is not kept once the signer has read it
                        File.Delete(tempDir + @"mime.txt");
                    }
                }

                // Only when encrypting are the signer's recipient lists taken over; for signing
                // alone the addresses parsed from the text boxes stay in force.
                if (bEncrypt)
                {
                    //fix recipient list
                    if (toAddrs != string.Empty)
                    {
                        // Splitting on both ';' and ' ' yields empty pieces between "; " pairs,
                        // and Contains("") is always true, so those pieces never reach
                        // Recipients.Add.
                        foreach (string s in toAddrs.Split(new char[] { ';', ' ' }))
                        {
                            if (!tempMailItem.To.Contains(s))
                            {
                                Outlook.Recipient recip = tempMailItem.Recipients.Add(s);
                                recip.Type = (int)Outlook.OlMailRecipientType.olTo;
                                if (!recip.Resolve())
                                {
                                    MessageBox.Show("Could not resolve recipient " + s, "sendSAFE", MessageBoxButtons.OK);
                                }
                            }
                        }
                    }

                    if (ccAddrs != string.Empty)
                    {
                        foreach (string s in ccAddrs.Split(new char[] { ';', ' ' }))
                        {
                            if (!tempMailItem.CC.Contains(s))
                            {
                                Outlook.Recipient recip = tempMailItem.Recipients.Add(s);
                                recip.Type = (int)Outlook.OlMailRecipientType.olCC;
                                if (!recip.Resolve())
                                {
                                    MessageBox.Show("Could not resolve recipient " + s, "sendSAFE", MessageBoxButtons.OK);
                                }
                            }
                        }
                    }

                    if (bccAddrs != string.Empty)
                    {
                        foreach (string s in bccAddrs.Split(new char[] { ';', ' ' }))
                        {
                            if (!tempMailItem.BCC.Contains(s))
                            {
                                Outlook.Recipient recip = tempMailItem.Recipients.Add(s);
                                recip.Type = (int)Outlook.OlMailRecipientType.olBCC;
                                if (!recip.Resolve())
                                {
                                    MessageBox.Show("Could not resolve recipient " + s, "sendSAFE", MessageBoxButtons.OK);
                                }
                            }
                        }
                    }

                    // From here the EWS headers use the signer's lists instead of the parsed text
                    // box values.
                    to_addr = toAddrs;
                    cc_addr = ccAddrs;
                    bcc_addr = bccAddrs;
                }
                #endregion

                #region email sending via EWS
                //use EWS to send automatic out-of-band message - hence works both for MAPI and EWS
                //we need to add Bcc recipients manually - this has been verified to work in ActiveInspector
                ExchangeService ews_svc = new ExchangeService(ExchangeVersion.Exchange2007_SP1);

                ews_svc.UseDefaultCredentials = true;
                // Autodiscover uses the chosen sender_account with Windows credentials, the
                // account the From header below names.
                ews_svc.AutodiscoverUrl(sender_account.SmtpAddress);
                // The temp Outlook item is only dropped from this reference; it is never saved or
                // sent, and the EWS message replaces it.
                tempMailItem = null;

                //attempt sending via EWS
                EmailMessage ews_msg = new EmailMessage(ews_svc);
                // Subject is set both on the EWS item and in the raw MIME header built below.
                ews_msg.Subject = originalMailItem.Subject;

                //EWS conventions - though not verified as necessary
                ews_msg.ItemClass = "IPM.NOTE.SMIME";

                // Only the three Outlook importance values are mapped; anything else leaves the
                // EWS default in place.
                if (OlImportance.olImportanceHigh == originalMailItem.Importance)
                {
                    ews_msg.Importance = Importance.High;
                }

                if (OlImportance.olImportanceNormal == originalMailItem.Importance)
                {
                    ews_msg.Importance = Importance.Normal;
                }

                if (OlImportance.olImportanceLow == originalMailItem.Importance)
                {
                    ews_msg.Importance = Importance.Low;
                }

                StringBuilder sw = new StringBuilder();
                // Bcc is written into the MIME header on purpose, since this raw content is the
                // only place EWS takes recipients from here.
                sw.AppendLine("From: " + sender_account.SmtpAddress);
                sw.AppendLine("To: " + to_addr);
                if (!string.IsNullOrEmpty(cc_addr))
                    sw.AppendLine("Cc: " + cc_addr);
                if (!string.IsNullOrEmpty(bcc_addr))
                    sw.AppendLine("Bcc: " + bcc_addr);
                sw.AppendLine("Subject: " + Util.EncodeHeader(originalMailItem.Subject));
                sw.AppendLine("Content-Type: application/pkcs7-mime; smime-type=" + (bEncrypt ? "enveloped-data" : "signed-data") + "; name=\"smime.p7m\"");
                sw.AppendLine("Content-Disposition: attachment; filename=\"smime.p7m\"");
                sw.AppendLine("Content-Transfer-Encoding: base64");
                // The empty line ends the header block; the base64 body must follow it directly.
                sw.AppendLine(@"");

                // The whole signer output is base64 encoded in lines of 76 characters.
                string strRFC822Msg = sw.ToString() + Convert.ToBase64String(File.ReadAllBytes(safeTempFilename), Base64FormattingOptions.InsertLineBreaks);
                ews_msg.MimeContent = new MimeContent(System.Text.Encoding.ASCII.HeaderName, System.Text.Encoding.ASCII.GetBytes(strRFC822Msg));
                // Sends through EWS and keeps a copy in Sent Items, independent of the Outlook
                // item being composed.
                ews_msg.SendAndSaveCopy();

                #endregion
            }
            catch (Exception err)
            {
                // we need to differentiate send errors from MAPI/EWS vs Envelope errors here so that
                // the application can refrain from closing the window etc if something goes wrong here
                System.Windows.Forms.MessageBox.Show("Error sending mail: " + err.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                // Returning here leaves the compose window open so the user can correct and retry.
                return;
            }

            // Show the native Windows notification
            NotifyIcon ico = new NotifyIcon();
            ico.Icon = SystemIcons.Information;
            ico.Visible = true;
            ico.BalloonTipIcon = ToolTipIcon.Info;
            ico.Text = "sendSAFE";
            ico.BalloonTipTitle = "sendSAFE";
            ico.BalloonTipText = "Your email has been sent using sendSAFE.";
            // The NotifyIcon is disposed when its balloon closes, so no tray icon is left behind.
            ico.BalloonTipClosed += (s, args) => ico.Dispose();
            ico.BalloonTipClicked += (s, args) => ico.Dispose();
            ico.ShowBalloonTip(1000);
            // The draft is discarded without saving, because the message has already gone out
            // through EWS.
            Globals.ThisAddIn.Application.ActiveInspector().Close(Outlook.OlInspectorClose.olDiscard);
        }

        //Additional methods

        private string GetAddressesFromTextBox(string sTextBox)
        {
            //--------------------------------
            // Extracts the addresses from a text box as in
            // Name (name@example.com); other@example.com
            // and returns them separated by "; "

            string tmpEntry;
            string tmpAddr;
            string retString = "";

            //Check to see if the text box has any chars
            if (sTextBox.Length == 0)
            {
                return retString;
            }
            else
            {
                //Since the text box does have chars, loop it
                //for the count
                foreach (string tmpval in sTextBox.Split(new char[] { ';' }))
                {
                    tmpEntry = tmpval.Trim();
                    // Splitting "a; ; b" gives an empty middle part after Trim, which is skipped
                    // instead of being rejected as an address.
                    if (tmpEntry.Length != 0)    //strings like "blabla; ; nisse" might break this otherwise...
                    {
                        if (EmailValidates(tmpEntry))
                            retString = retString + tmpEntry + "; ";
                        else
                        {
                            //we expect the user to type Name (Address)
                            string e;
                            int idxStart = tmpEntry.IndexOf('(');
                            if (idxStart >= 0)
                            {
                                tmpAddr = tmpEntry.Substring(idxStart + 1);
                                if (tmpAddr.Length <= 0)
                                {
                                    throw new Exception("invalid email address " + tmpEntry);
                                }

                                int idxEnd = tmpAddr.IndexOf(')');
                                if (idxEnd == -1)
                                {
                                    throw new Exception("invalid email address " + tmpEntry);
                                }

                                e = tmpAddr.Remove(idxEnd);
                                if (e.Length <= 0)
                                {
                                    throw new Exception("invalid email address " + tmpEntry);
                                }
                            }
                            else
                                e = tmpEntry;

                            if (EmailValidates(e))
                                retString = retString + e + "; ";
                            else
                                throw new Exception("invalid email address: " + tmpEntry);
                        }
                    }
                }

                //return the string to the calling func.
                return retString;

            } //if len(stextbox) = 0

        } //GetAddressesFromTextBox

        private bool EmailValidates(string sMail)
        {

            //--------------------------------
            // Validates an email
            //'--------------------------------            

            string r = "^([a-zA-Z0-9_\\-\\.]+)@((\\[[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.)|(([a-zA-Z0-9\\-]+\\.)+))([a-zA-Z]{2,}|[0-9]{1,3})(\\]?)$";
            // The pattern is built on each call; the top-level domain must be 2 or more letters or
            // an IP-style 1 to 3 digits.
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(r, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            System.Text.RegularExpressions.Match m = re.Match(sMail);

            if (m.Success)
                    return true;            

            return false;
        }
    }
}
