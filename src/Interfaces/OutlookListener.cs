using Outlook = Microsoft.Office.Interop.Outlook;

namespace sendSAFEExchange.Interfaces
{
    public interface OutlookListener
    {
        /// <summary>Returns true when the send was handled here and Outlook must not send the item.</summary>
        bool OnSend(Outlook.MailItem mail, bool bSign, bool bEncrypt);

        bool OnRead(Outlook.MailItem mail);
    }
}
