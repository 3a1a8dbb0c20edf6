using System;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace sendSAFEExchange
{
    public partial class ThisAddIn
    {
        // User property that marks a blanked draft left behind by SendSafeProcessor.OnSend
        public const string SENDSAFE_PROP_NAME = "sendSAFE";
        public const int SENDSAFE_PROP_TO_BE_DISCARDED = 1;

        // PR_SECURITY_FLAGS: the item's own Outlook security options
        private const string PR_SECURITY_FLAGS = "http://schemas.microsoft.com/mapi/proptag/0x6E010003";
        private const int SECFLAG_ENCRYPTED = 0x1;
        private const int SECFLAG_SIGNED = 0x2;

        private Interfaces.OutlookListener listener = new BussinesLogic.SendSafeProcessor();

        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            this.Application.ItemSend += Application_ItemSend;
        }

        /// <summary>
        /// Signs and/or encrypts a mail as its security options ask; when the listener handled
        /// the send itself, Outlook's own send is cancelled.
        /// </summary>
        private void Application_ItemSend(object Item, ref bool Cancel)
        {
            Outlook.MailItem mail = Item as Outlook.MailItem;
            if (mail == null) return;

            int flags = Convert.ToInt32(mail.PropertyAccessor.GetProperty(PR_SECURITY_FLAGS));
            Cancel = listener.OnSend(mail, (flags & SECFLAG_SIGNED) != 0, (flags & SECFLAG_ENCRYPTED) != 0);
        }

        private void InternalStartup()
        {
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
        }
    }
}
