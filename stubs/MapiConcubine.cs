// Stand-in for MAPIConcubine, which reads an item's raw S/MIME attachment through Extended MAPI.
using System;
using Microsoft.Office.Interop.Outlook;

namespace MAPIConcubine
{
    public class Fabric
    {
        /// <summary>Writes the item's application/pkcs7-mime attachment (smime.p7m) to path; false when it has none.</summary>
        public bool GetSMIMEAttachment(object mapiObject, string path)
        {
            foreach (Attachment a in ((MailItem)mapiObject).Attachments)
                if (a.FileName.EndsWith(".p7m", StringComparison.OrdinalIgnoreCase))
                {
                    a.SaveAsFile(path);
                    return true;
                }
            return false;
        }
    }
}
