// Stand-in for the signing component (shellsafebridge): S/MIME signing, co-signing, encryption and
// the security properties view, done with .NET's SignedCms and EnvelopedCms. Certificates come
// from $SMIME_CERTS: the user's own key is the one .pfx there, other people's are <smtp>.cer.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Windows.Forms;

namespace shellsafebridge
{
    public class SS_Exception : Exception
    {
        readonly int code;
        public SS_Exception(int code, string message) : base(message) { this.code = code; }
        public int GetCode() { return code; }
    }

    public class SS_SendSafe : IDisposable
    {
        const string SignedData = "1.2.840.113549.1.7.2", EnvelopedData = "1.2.840.113549.1.7.3";

        public static SS_SendSafe Create_Instance() { return new SS_SendSafe(); }

        public void Dispose() { }

        static string Certificates { get { return Environment.GetEnvironmentVariable("SMIME_CERTS") ?? ""; } }

        static X509Certificate2 Own()
        {
            string[] pfx = Directory.Exists(Certificates) ? Directory.GetFiles(Certificates, "*.pfx") : new string[0];
            if (pfx.Length != 1) throw new SS_Exception(1, "No personal certificate (one .pfx) in " + Certificates);
            return new X509Certificate2(pfx[0], "");
        }

        static string ContentType(byte[] data)
        {
            try { return ContentInfo.GetContentType(data).Value; }
            catch (CryptographicException) { return null; }
        }


        /// <summary>
        /// Enveloped input is first decrypted with the user's key; then, when signing, signed data
        /// gets the user's signature beside the earlier ones and anything else is signed as new
        /// content; when encrypting, the result is enveloped for every recipient and the user.
        /// </summary>
        public void SignEncrypt_Mail(string inFile, string outFile, string to, string cc, string bcc, bool sign, bool encrypt,
            out string toOut, out string ccOut, out string bccOut)
        {
            toOut = string.Join("; ", AddressList.Split(to));
            ccOut = string.Join("; ", AddressList.Split(cc));
            bccOut = string.Join("; ", AddressList.Split(bcc));
            X509Certificate2 own = Own();
            byte[] data = File.ReadAllBytes(inFile);
            if (ContentType(data) == EnvelopedData)
            {
                var enveloped = new EnvelopedCms();
                enveloped.Decode(data);
                enveloped.Decrypt(new X509Certificate2Collection(own));
                data = enveloped.ContentInfo.Content;
            }
            if (sign)
            {
                var signed = new SignedCms(new ContentInfo(data));
                if (ContentType(data) == SignedData) signed.Decode(data);
                var signer = new CmsSigner(own) { IncludeOption = X509IncludeOption.EndCertOnly };
                signer.SignedAttributes.Add(new Pkcs9SigningTime());
                signed.ComputeSignature(signer);
                data = signed.Encode();
            }
            if (encrypt)
            {
                var recipients = new CmsRecipientCollection(new CmsRecipient(own));
                foreach (string address in AddressList.Split(to + ";" + cc + ";" + bcc))
                {
                    string cer = Path.Combine(Certificates, address + ".cer");
                    if (!File.Exists(cer)) throw new SS_Exception(2, "No certificate for " + address);
                    recipients.Add(new CmsRecipient(new X509Certificate2(cer)));
                }
                var enveloped = new EnvelopedCms(new ContentInfo(data));
                enveloped.Encrypt(recipients);
                data = enveloped.Encode();
            }
            File.WriteAllBytes(outFile, data);
        }

        /// <summary>Shows whom enveloped data is encrypted for and, where the user's key opens it,
        /// each signer with signing time and whether the signature verifies. Code 1638: no S/MIME.</summary>
        public void Show_Properties(string p7mFile)
        {
            byte[] data = File.Exists(p7mFile) ? File.ReadAllBytes(p7mFile) : new byte[0];
            var text = new StringBuilder();
            if (ContentType(data) == EnvelopedData)
            {
                var enveloped = new EnvelopedCms();
                enveloped.Decode(data);
                text.AppendLine("Encrypted for:");
                foreach (RecipientInfo r in enveloped.RecipientInfos)
                    text.AppendLine("  " + ((X509IssuerSerial)r.RecipientIdentifier.Value).IssuerName);
                try
                {
                    enveloped.Decrypt(new X509Certificate2Collection(Own()));
                    data = enveloped.ContentInfo.Content;
                }
                catch (Exception e)
                {
                    text.AppendLine("Cannot decrypt: " + e.Message);
                }
            }
            if (ContentType(data) == SignedData)
            {
                var signed = new SignedCms();
                signed.Decode(data);
                foreach (SignerInfo s in signed.SignerInfos)
                {
                    text.AppendLine("Signed by: " + s.Certificate.Subject);
                    foreach (CryptographicAttributeObject a in s.SignedAttributes)
                        if (a.Oid.Value == "1.2.840.113549.1.9.5")
                            text.AppendLine("  Signed at: " + new Pkcs9SigningTime(a.Values[0].RawData).SigningTime.ToLocalTime());
                    try
                    {
                        s.CheckSignature(true);
                        text.AppendLine("  Signature is valid");
                    }
                    catch (CryptographicException e)
                    {
                        text.AppendLine("  Signature is NOT valid: " + e.Message);
                    }
                }
            }
            if (text.Length == 0) throw new SS_Exception(1638, "No application/pkcs7-mime content in " + p7mFile);
            MessageBox.Show(text.ToString(), "Security Properties", MessageBoxButtons.OK);
        }
    }
}
