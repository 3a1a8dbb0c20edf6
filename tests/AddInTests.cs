using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts Outlook's stand-in on a profile in a temp folder, loads the add-in into it as
// the example does, and works the windows; results are read from the Exchange mailbox folders.
public class AddInTests : IDisposable
{
    static readonly string Here = Path.GetDirectoryName(typeof(AddInTests).Assembly.Location);
    /// <summary>
    /// Climbs four folders up from the build output to stubs/profile, which supplies accounts.txt,
    /// contacts.txt and the certs folder.
    /// </summary>
    static readonly string Profile = Path.GetFullPath(Path.Combine(Here, "..", "..", "..", "..", "stubs", "profile"));
    /// <summary>
    /// Taken from the add-in's own helper, so the checks for leftover files look in the folder the
    /// add-in writes to.
    /// </summary>
    static readonly string Temp = sendSAFEExchange.Helpers.Util.GetOutlookSecureTempFolder();
    /// <summary>
    /// A fresh GUID per test instance keeps each test's mailboxes and profile apart. Dispose
    /// deletes the whole tree.
    /// </summary>
    readonly string root = Path.Combine(Path.GetTempPath(), "security-tests-" + Guid.NewGuid());
    /// <summary>
    /// Holds the instance created by the most recent Start call.
    /// </summary>
    Outlook.Application app;

    public AddInTests()
    {
        // Creates a mailbox folder for each address the tests send from or to. Mailbox later reads
        // Inbox and Sent Items beneath these.
        foreach (string m in new[] { "alice", "alice2", "bob", "dave" })
            Directory.CreateDirectory(Path.Combine(root, "exchange", m + "@example.com"));
        Environment.SetEnvironmentVariable("EXCHANGE_MAILBOXES", Path.Combine(root, "exchange"));
        Environment.SetEnvironmentVariable("SMIME_CERTS", Path.Combine(Profile, "certs"));
        // Starts with the profile's default accounts; WorkflowSend_Accounts calls Start again with
        // other lists.
        Start(File.ReadAllText(Path.Combine(Profile, "accounts.txt")));
    }

    void Start(string accounts)
    {
        // CreateDirectory returns the existing folder on a second call, and the copy overwrites. A
        // later Start therefore replaces accounts.txt in the same profile while mailboxes persist.
        string profile = Directory.CreateDirectory(Path.Combine(root, "profile")).FullName;
        File.WriteAllText(Path.Combine(profile, "accounts.txt"), accounts);
        File.Copy(Path.Combine(Profile, "contacts.txt"), Path.Combine(profile, "contacts.txt"), true);
        app = new Outlook.Application(profile);
        app.LoadAddIn(typeof(sendSAFEExchange.ThisAddIn).Assembly);
    }

    public void Dispose()
    {
        app.Quit();
        // Recursive delete removes mailboxes, profile and every generated .eml together.
        Directory.Delete(root, true);
    }

    string Eml(MimeKit.MimeEntity body)
    {
        // The non-ASCII subject lets tests check that it survives signing and encryption
        // unchanged.
        var msg = new MimeKit.MimeMessage { Subject = "Résumé", Body = body };
        msg.From.Add(MimeKit.MailboxAddress.Parse("bob@example.com"));
        msg.To.Add(MimeKit.MailboxAddress.Parse("alice@example.com"));
        // Each message gets a GUID name, so several messages in one test never overwrite each
        // other.
        string path = Path.Combine(root, Guid.NewGuid() + ".eml");
        msg.WriteTo(path);
        return path;
    }

    string PlainEml()
    {
        // The euro sign and the attachment are both checked again inside the signed content by
        // WorkflowSend_SignsBodyAndAttachments.
        var builder = new MimeKit.BodyBuilder { TextBody = "Quarterly figures attached: 3 €." };
        builder.Attachments.Add("report.txt", Encoding.ASCII.GetBytes("1 2 3"));
        return Eml(builder.ToMessageBody());
    }

    // A message signed by Bob, as it arrives
    string SignedEml()
    {
        // The content is a bare MIME entity: a header, a blank line, then text. SignedCms built
        // from a ContentInfo is not detached, so the content travels inside the signature and can
        // be read back from ContentInfo.
        var cms = new SignedCms(new ContentInfo(Encoding.ASCII.GetBytes("Content-Type: text/plain\r\n\r\nSigned by Bob")));
        // EndCertOnly embeds Bob's certificate, which is what lets the properties view name him
        // from SignerInfo.Certificate.
        cms.ComputeSignature(new CmsSigner(new X509Certificate2(Path.Combine(Here, "bob.pfx"), "")) { IncludeOption = X509IncludeOption.EndCertOnly });
        return Eml(new MimeKit.MimePart("application", "pkcs7-mime")
        {
            FileName = "smime.p7m",
            Content = new MimeKit.MimeContent(new MemoryStream(cms.Encode())),
            ContentTransferEncoding = MimeKit.ContentEncoding.Base64
        });
    }

    /// <summary>
    /// Assumes the window just displayed becomes the active inspector. The optional address goes
    /// into the add-in's ToTextBox, because the read view's own To box is read-only.
    /// </summary>
    Outlook.Inspector Open(string eml, string to = null)
    {
        ((Outlook.MailItem)app.Session.OpenSharedItem(eml)).Display();
        Outlook.Inspector inspector = app.ActiveInspector();
        if (to != null) Find<TextBox>(inspector, "ToTextBox").Text = to;
        return inspector;
    }

    /// <summary>
    /// The security string is matched by substring, so "Sign Encrypt" ticks both boxes and "" ticks
    /// neither.
    /// </summary>
    Outlook.Inspector Compose(string to, string security)
    {
        var item = (Outlook.MailItem)app.CreateItem(Outlook.OlItemType.olMailItem);
        item.Display();
        Outlook.Inspector inspector = app.ActiveInspector();
        Find<TextBox>(inspector, "To").Text = to;
        Find<TextBox>(inspector, "Body").Text = "Hi Bob";
        Find<CheckBox>(inspector, "Sign").Checked = security.Contains("Sign");
        Find<CheckBox>(inspector, "Encrypt").Checked = security.Contains("Encrypt");
        return inspector;
    }

    static T Find<T>(Control parent, string name) where T : Control
    {
        // Searches all descendants. Single throws when the name is missing or appears twice, and
        // the cast throws on a wrong control type, so either mistake fails the test here.
        return (T)parent.Controls.Find(name, true).Single();
    }

    /// <summary>
    /// PerformClick runs the Click handlers synchronously. If a handler opens a modal window, this
    /// call only returns once that window closes, which is why clicks go through Answering.
    /// </summary>
    static void Click(Control parent, string name) { Find<Button>(parent, name).PerformClick(); }

    // Runs act, answering each modal window it opens: message boxes are recorded as
    // "caption: text" and closed, other dialogs go to answer.
    static List<string> Answering(Action act, Action<Form> answer = null)
    {
        var boxes = new List<string>();
        var seen = new HashSet<Form>();
        // A WinForms timer ticks on this thread even while act is blocked in a modal window's
        // message loop. That is what lets it close windows act is waiting on.
        var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            // The seen set makes each modal form get handled once, even though the timer keeps
            // firing while it closes. ToList snapshots OpenForms before any form is closed during
            // the loop.
            foreach (Form f in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && seen.Add(f)).ToList())
            {
                // answer is only called for dialogs other than message boxes, so a test whose act
                // opens none may leave it null.
                if (f.GetType().Name != "MessageBoxForm") answer(f);
                else
                {
                    // Reads the text through the private field msgbox_text of the runtime's
                    // MessageBoxForm. This depends on that runtime's internal names; where they
                    // differ, GetField returns null and the call throws.
                    boxes.Add(f.Text + ": " + f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
                    f.Close();
                }
            }
        };
        timer.Start();
        try { act(); }
        finally { timer.Stop(); }
        // Boxes come back in the order they appeared; OutlookSend_NonExchangeAccountIsRefused
        // compares the whole sequence.
        return boxes;
    }

    string[] Mailbox(string who, string folder = "Inbox")
    {
        string dir = Path.Combine(root, "exchange", who + "@example.com", folder);
        // A folder that was never created counts as empty, so "nothing delivered" checks don't
        // throw.
        return Directory.Exists(dir) ? Directory.GetFiles(dir) : new string[0];
    }

    static byte[] P7m(string eml)
    {
        var ms = new MemoryStream();
        ((MimeKit.MimePart)MimeKit.MimeMessage.Load(eml).Body).Content.DecodeTo(ms);
        return ms.ToArray();
    }

    static byte[] Decrypted(byte[] data)
    {
        var enveloped = new EnvelopedCms();
        enveloped.Decode(data);
        // Only works on messages enveloped for Bob, so a successful decrypt also proves he was a
        // recipient.
        enveloped.Decrypt(new X509Certificate2Collection(new X509Certificate2(Path.Combine(Here, "bob.pfx"), "")));
        return enveloped.ContentInfo.Content;
    }

    /// <summary>
    /// The tests expect "signed-data" or "enveloped-data" here.
    /// </summary>
    static string SmimeType(string eml) { return MimeKit.MimeMessage.Load(eml).Body.ContentType.Parameters["smime-type"]; }

    static SignedCms Signed(byte[] data)
    {
        var cms = new SignedCms();
        cms.Decode(data);
        // With true, only the signatures are checked, not certificate chains. Any bad signature
        // throws and fails the test at this point.
        cms.CheckSignature(true);
        return cms;
    }

    static string Signer(SignerInfo s) { return s.Certificate.GetNameInfo(X509NameType.SimpleName, false); }

    Outlook.MAPIFolder Folder(Outlook.OlDefaultFolders folder)
    {
        // Always reads the first account's delivery store.
        return app.Session.Accounts.First().DeliveryStore.GetDefaultFolder(folder);
    }

    /// <summary>
    /// btnSend belongs to the add-in's form region. Finding it once in the read window and never in
    /// the compose window shows the region's manifest is limited to read inspectors.
    /// </summary>
    [Fact]
    public void Start_RegionShowsInReadInspectorOnly()
    {
        Assert.Single(Open(PlainEml()).Controls.Find("btnSend", true));
        Assert.Empty(Compose("", "").Controls.Find("btnSend", true));
    }

    /// <summary>
    /// Opens the picker with CcButton but routes each name by the type button pressed. The expected
    /// text keeps a trailing "; " after each entry.
    /// </summary>
    [Fact]
    public void PickRecipients_LandInTheBoxOfTheirType()
    {
        Outlook.Inspector inspector = Open(PlainEml());
        Action<Form, string, string> pick = (dialog, name, type) =>
        {
            // Clearing first makes each pick independent of the list's selection mode. With
            // multiple selection, the previous name would otherwise be added again under the next
            // type.
            Find<ListBox>(dialog, "Names").ClearSelected();
            Find<ListBox>(dialog, "Names").SelectedItem = name;
            Click(dialog, type);
        };
        Answering(() => Click(inspector, "CcButton"), dialog =>
        {
            pick(dialog, "Bob Example", "To");
            // Button names come from the enum names without their "ol" prefix, hence "CC" rather
            // than "Cc".
            pick(dialog, "Carol Example", "CC");
            Click(dialog, "OK");
        });
        Assert.Equal("Bob Example (bob@example.com); ", Find<TextBox>(inspector, "ToTextBox").Text);
        Assert.Equal("Carol Example (carol@example.com); ", Find<TextBox>(inspector, "CcTextBox").Text);
    }

    [Fact]
    public void SecurityProperties_ShowSignerOrNoSmime()
    {
        string shown = Assert.Single(Answering(() => Click(Open(SignedEml()), "btnSecurityProps")));
        Assert.Contains("CN=Bob Example", shown);
        Assert.Contains("Signature is valid", shown);
        // The plain message has no S/MIME part, so the add-in reports it in a box whose caption is
        // "No security properties".
        Assert.StartsWith("No security properties: Could not find any S/MIME", Assert.Single(Answering(() => Click(Open(PlainEml()), "btnSecurityProps"))));
    }

    [Fact]
    public void WorkflowSend_SignsBodyAndAttachments()
    {
        // An empty list means no message box appeared, so sending completed without errors.
        Assert.Empty(Answering(() => Click(Open(PlainEml(), "bob@example.com"), "btnSend")));
        string eml = Assert.Single(Mailbox("bob"));
        Assert.Equal("Résumé", MimeKit.MimeMessage.Load(eml).Subject);
        Assert.Equal("signed-data", SmimeType(eml));
        SignedCms cms = Signed(P7m(eml));
        // Alice is the signer because her .pfx is the profile's only personal certificate.
        Assert.Equal("Alice Example", Signer(cms.SignerInfos[0]));
        var inner = MimeKit.MimeMessage.Load(new MemoryStream(cms.ContentInfo.Content));
        Assert.Equal("Quarterly figures attached: 3 €.", inner.TextBody.Trim());
        Assert.Equal("report.txt", inner.Attachments.Single().ContentDisposition.FileName);
        Assert.Single(Mailbox("alice", "Sent Items"));
        // The read window closes after a successful send, and no .txt files are left in the secure
        // temp folder.
        Assert.Null(app.ActiveInspector());
        Assert.Empty(Directory.GetFiles(Temp, "*.txt"));
    }

    [Fact]
    public void OutlookSend_SignsEncryptsAndDiscardsTheDraft()
    {
        // Saves a draft unrelated to the send, so the end of the test can show that cleanup
        // removed only the sent item's draft.
        var unrelated = (Outlook.MailItem)app.CreateItem(Outlook.OlItemType.olMailItem);
        unrelated.Save();
        Outlook.Inspector compose = Compose("Bob Example", "Sign Encrypt");
        Find<TextBox>(compose, "Subject").Text = "Résumé";
        // Opening another window makes the compose window inactive. This checks that the add-in
        // works on the item being sent, not on ActiveInspector, and leaves the other window
        // active.
        Outlook.Inspector other = Open(PlainEml()); // another item's window, the active inspector
        Assert.Empty(Answering(() => Click(compose, "Send")));
        string eml = Assert.Single(Mailbox("bob"));
        Assert.Equal("Résumé", MimeKit.MimeMessage.Load(eml).Subject);
        Assert.Equal("enveloped-data", SmimeType(eml));
        // Decrypting before verifying shows the signature lies inside the encryption, so signing
        // came first.
        Assert.Contains("Hi Bob", Encoding.ASCII.GetString(Signed(Decrypted(P7m(eml))).ContentInfo.Content));
        Assert.Empty(Directory.GetFiles(Temp, "mime.txt"));
        Assert.Same(other, app.ActiveInspector());
        // the cleanup timers run on this thread, Outlook's, as its messages are handled
        for (DateTime end = DateTime.Now.AddSeconds(1.5); DateTime.Now < end; Thread.Sleep(20))
            System.Windows.Forms.Application.DoEvents();
        // Outlook collections are 1-based, so Items[1] is the only remaining draft.
        Assert.Same(unrelated, Folder(Outlook.OlDefaultFolders.olFolderDrafts).Items[1]);
        Assert.Equal(1, Folder(Outlook.OlDefaultFolders.olFolderDrafts).Items.Count);
        Assert.Equal(0, Folder(Outlook.OlDefaultFolders.olFolderDeletedItems).Items.Count);
    }

    [Fact]
    public void WorkflowSend_CoSigningKeepsEarlierSigner()
    {
        // The result is not checked; only the delivered message matters.
        Answering(() => Click(Open(SignedEml(), "bob@example.com"), "btnSend"));
        SignedCms cms = Signed(P7m(Assert.Single(Mailbox("bob"))));
        // Names are sorted because the order of SignerInfos is not part of what is tested.
        Assert.Equal(new[] { "Alice Example", "Bob Example" }, cms.SignerInfos.Cast<SignerInfo>().Select(Signer).OrderBy(n => n));
    }

    [Fact]
    public void WorkflowSend_EncryptsForRecipientsWithCertificates()
    {
        // Uses the "Name (address)" form the picker writes, so the add-in must take the address
        // out of it.
        Outlook.Inspector inspector = Open(PlainEml(), "Bob Example (bob@example.com)");
        Find<CheckBox>(inspector, "EncryptCheckBox").Checked = true;
        Assert.Empty(Answering(() => Click(inspector, "btnSend")));
        string eml = Assert.Single(Mailbox("bob"));
        Assert.Equal("enveloped-data", SmimeType(eml));
        Assert.Equal("Alice Example", Signer(Signed(Decrypted(P7m(eml))).SignerInfos[0]));

        inspector = Open(PlainEml(), "dave@example.com");
        Find<CheckBox>(inspector, "EncryptCheckBox").Checked = true;
        Assert.Equal("Error: Error sending mail: No certificate for dave@example.com", Assert.Single(Answering(() => Click(inspector, "btnSend"))));
        Assert.Empty(Mailbox("dave"));
    }

    [Fact]
    public void WorkflowSend_InvalidAddressKeepsTheWindow()
    {
        foreach (string bad in new[] { "bob@", "Bob (" })
        {
            // A valid address comes first, so one bad entry must stop the whole send. Each pass
            // opens a new window, and Same checks that this window was not closed.
            Outlook.Inspector inspector = Open(PlainEml(), "carol@example.com; " + bad);
            Assert.StartsWith("Error: Error sending mail: invalid email address", Assert.Single(Answering(() => Click(inspector, "btnSend"))));
            Assert.Same(inspector, app.ActiveInspector());
        }
        // Neither attempt sent anything, not even to carol.
        Assert.Empty(Mailbox("alice", "Sent Items"));
    }

    [Fact]
    public void WorkflowSend_Accounts()
    {
        // Each account line reads type;display name;address. With only an IMAP account, no account
        // qualifies.
        Start("olImap;Alice IMAP;alice@imap.example.com");
        Assert.StartsWith("No suitable account:", Assert.Single(Answering(() => Click(Open(PlainEml(), "bob@example.com"), "btnSend"))));

        Start("olExchange;Alice Example;alice@example.com\nolExchange;Alice Two;alice2@example.com");
        // Two Exchange accounts make the add-in ask which one to use. Cancelling sends nothing and
        // shows no box.
        Assert.Empty(Answering(() => Click(Open(PlainEml(), "bob@example.com"), "btnSend"), dialog => Click(dialog, "CancelButton1")));
        Assert.Empty(Mailbox("bob"));
        Answering(() => Click(Open(PlainEml(), "bob@example.com"), "btnSend"), dialog =>
        {
            Find<ListBox>(dialog, "AccountsListBox").SelectedIndex = 1;
            Click(dialog, "OkButton");
        });
        // Bob's mailbox was still empty before this send, so Single finds exactly this message.
        // Index 1 picks the second account.
        Assert.Contains("\nFrom: alice2@example.com", File.ReadAllText(Assert.Single(Mailbox("bob"))));
        Assert.Single(Mailbox("alice2", "Sent Items"));
    }

    [Fact]
    public void OutlookSend_NonExchangeAccountIsRefused()
    {
        Outlook.Inspector inspector = Compose("Bob Example", "Sign");
        ((Outlook.MailItem)inspector.CurrentItem).SendUsingAccount = app.Session.Accounts.Last();
        Assert.Equal(new[] { ": \"Alice IMAP\" is not an Exchange account!", ": Error sending mail." }, Answering(() => Click(inspector, "Send")));
        Assert.Empty(Mailbox("bob"));
    }

    [Fact]
    public void OutlookSend_WithoutFlagsSendsAsUsual()
    {
        Outlook.Inspector inspector = Compose("Bob Example", "");
        Assert.Empty(Answering(() => Click(inspector, "Send")));
        Assert.Same(inspector.CurrentItem, Folder(Outlook.OlDefaultFolders.olFolderSentMail).Items[1]);
        Assert.Empty(Mailbox("bob"));
        Assert.Null(app.ActiveInspector());
    }
}
