// Stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook) and for Outlook as the
// host that loads the add-in. A profile folder gives the accounts (accounts.txt:
// "olExchange;Alice Example;alice@example.com", the first is the default) and the address book
// (contacts.txt: "Bob Example;bob@example.com"); stores and their folders live in memory.
// The windows (inspectors, Select Names) are in OutlookWindows.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Office.Tools.Outlook;
using Microsoft.VisualStudio.Tools.Applications.Runtime;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlAccountType { olExchange = 0, olImap = 1, olPop3 = 2, olHttp = 3, olEas = 4, olOtherAccount = 5 }
    public enum OlMailRecipientType { olTo = 1, olCC = 2, olBCC = 3 }
    public enum OlDefaultFolders { olFolderDeletedItems = 3, olFolderSentMail = 5, olFolderInbox = 6, olFolderDrafts = 16 }
    public enum OlInspectorClose { olSave = 0, olDiscard = 1 }
    public enum OlImportance { olImportanceLow = 0, olImportanceNormal = 1, olImportanceHigh = 2 }
    public enum OlUserPropertyType { olInteger = 20 }
    public enum OlItemType { olMailItem = 0 }
    public enum OlDefaultSelectNamesDisplayMode { olDefaultMail = 1 }

    public delegate void ItemSendEventHandler(object Item, ref bool Cancel);

    public class Application
    {
        internal readonly List<Account> accounts = new List<Account>();
        internal readonly List<string[]> contacts = new List<string[]>();
        internal readonly List<IFormRegionFactory> regionFactories = new List<IFormRegionFactory>();
        internal readonly List<Inspector> inspectors = new List<Inspector>();

        public event ItemSendEventHandler ItemSend;

        public Application(string profileFolder)
        {
            foreach (string[] f in Lines(profileFolder, "accounts.txt"))
                accounts.Add(new Account((OlAccountType)Enum.Parse(typeof(OlAccountType), f[0]), f[1], f[2]));
            contacts.AddRange(Lines(profileFolder, "contacts.txt"));
            Session = new NameSpace(this);
        }

        static IEnumerable<string[]> Lines(string folder, string file)
        {
            return File.ReadAllLines(Path.Combine(folder, file)).Where(l => l.Trim().Length > 0).Select(l => l.Split(';'));
        }

        public NameSpace Session { get; private set; }

        /// <summary>The inspector displayed last that is still open.</summary>
        public Inspector ActiveInspector() { return inspectors.LastOrDefault(); }

        public object CreateItem(OlItemType itemType) { return new MailItem(this); }

        /// <summary>
        /// Host side: creates the add-in class marked [StartupObject], hands it this application and
        /// a factory, takes the form region factories of its assembly, then raises Startup.
        /// </summary>
        public void LoadAddIn(Assembly addIn)
        {
            Type[] types = addIn.GetTypes();
            var host = (OutlookAddInBase)Activator.CreateInstance(types.First(t => t.IsDefined(typeof(StartupObjectAttribute), false)));
            host.Initialize(this, new Factory());
            foreach (Type t in types.Where(t => t.IsClass && typeof(IFormRegionFactory).IsAssignableFrom(t)))
                regionFactories.Add((IFormRegionFactory)Activator.CreateInstance(t));
            host.RaiseStartup();
        }

        /// <summary>
        /// Closes Outlook's windows. Tray icons left by add-ins are disposed here, while the window
        /// system is still up: Mono's finalizer for an undisposed NotifyIcon fails at process exit.
        /// </summary>
        public void Quit()
        {
            const BindingFlags field = BindingFlags.NonPublic | BindingFlags.Instance;
            foreach (System.Windows.Forms.Form f in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToList())
            {
                if (f.GetType().FullName == "System.Windows.Forms.NotifyIcon+BalloonWindow")
                {
                    var window = System.Windows.Forms.Control.FromHandle((IntPtr)f.GetType().GetField("owner", field).GetValue(f));
                    ((IDisposable)window.GetType().GetField("owner", field).GetValue(window)).Dispose();
                }
                f.Close();
            }
        }

        internal bool RaiseItemSend(MailItem item)
        {
            bool cancel = false;
            if (ItemSend != null) ItemSend(item, ref cancel);
            return cancel;
        }

        /// <summary>Resolves a name or address against the contacts and the accounts; an SMTP
        /// address that is in neither resolves to itself, as a one-off address.</summary>
        internal string Resolve(string name)
        {
            name = (name ?? "").Trim();
            foreach (string[] c in contacts.Concat(accounts.Select(a => new[] { a.DisplayName, a.SmtpAddress })))
                if (string.Equals(c[0], name, StringComparison.OrdinalIgnoreCase) || string.Equals(c[1], name, StringComparison.OrdinalIgnoreCase))
                    return c[1];
            return Regex.IsMatch(name, @"^[^@\s;,()]+@[^@\s;,()]+$") ? name : null;
        }
    }

    public class NameSpace
    {
        readonly Application app;
        internal NameSpace(Application app) { this.app = app; }

        public IEnumerable<Account> Accounts { get { return app.accounts; } }

        public SelectNamesDialog GetSelectNamesDialog() { return new SelectNamesDialog(app); }

        /// <summary>Opens a received message (.eml). An application/pkcs7-mime body becomes an
        /// IPM.Note.SMIME item with the attachment smime.p7m.</summary>
        public object OpenSharedItem(string path)
        {
            var msg = MimeKit.MimeMessage.Load(path);
            var item = new MailItem(app) { received = true, from = msg.From.ToString(), Subject = msg.Subject, Body = msg.TextBody ?? "" };
            item.Importance = (OlImportance)(int)msg.Importance;
            item.To = string.Join("; ", msg.To.Mailboxes.Select(m => m.Address));
            item.CC = string.Join("; ", msg.Cc.Mailboxes.Select(m => m.Address));
            var body = msg.Body as MimeKit.MimePart;
            if (body != null && body.ContentType.IsMimeType("application", "pkcs7-mime"))
            {
                item.MessageClass = "IPM.Note.SMIME";
                item.Attachments.Add("smime.p7m", body);
            }
            else
                foreach (MimeKit.MimePart part in msg.Attachments.OfType<MimeKit.MimePart>())
                    item.Attachments.Add(part.FileName, part);
            return item;
        }
    }

    public class Account
    {
        internal Account(OlAccountType type, string displayName, string smtpAddress)
        {
            AccountType = type;
            DisplayName = displayName;
            SmtpAddress = smtpAddress;
            DeliveryStore = new Store();
        }

        public OlAccountType AccountType { get; private set; }
        public string DisplayName { get; private set; }
        public string SmtpAddress { get; private set; }
        public Store DeliveryStore { get; private set; }
    }

    public class Store
    {
        readonly Dictionary<OlDefaultFolders, MAPIFolder> folders = new Dictionary<OlDefaultFolders, MAPIFolder>();
        readonly System.Threading.Thread thread = System.Threading.Thread.CurrentThread;

        /// <summary>Like Outlook's objects, usable on Outlook's own thread only.</summary>
        public MAPIFolder GetDefaultFolder(OlDefaultFolders folder)
        {
            if (System.Threading.Thread.CurrentThread != thread) throw new InvalidOperationException("Outlook's objects cannot be used on another thread.");
            MAPIFolder f;
            if (!folders.TryGetValue(folder, out f)) folders[folder] = f = new MAPIFolder();
            return f;
        }
    }

    public class MAPIFolder
    {
        internal readonly List<MailItem> list = new List<MailItem>();
        public Items Items { get { return new Items(list); } }
    }

    /// <summary>Items of a folder; indexes start at 1.</summary>
    public class Items
    {
        readonly List<MailItem> list;
        internal Items(List<MailItem> list) { this.list = list; }

        public int Count { get { return list.Count; } }
        public object this[int index] { get { return list[index - 1]; } }

        /// <summary>Takes the one filter form the add-in uses: [MessageClass] = '...'.</summary>
        public Items Restrict(string filter)
        {
            Match m = Regex.Match(filter, @"^\[MessageClass\]\s*=\s*'(.*)'$");
            if (!m.Success) throw new ArgumentException("Unsupported filter: " + filter);
            return new Items(list.Where(i => string.Equals(i.MessageClass, m.Groups[1].Value, StringComparison.OrdinalIgnoreCase)).ToList());
        }
    }

    public class MailItem
    {
        readonly Application app;
        Account account;
        MAPIFolder folder;
        internal bool received;
        internal string from;

        internal MailItem(Application app)
        {
            this.app = app;
            Recipients = new Recipients(app);
            Attachments = new Attachments();
            UserProperties = new UserProperties();
            PropertyAccessor = new PropertyAccessor();
        }

        public string Subject { get; set; }
        public string Body { get; set; }
        public string MessageClass { get; set; } = "IPM.Note";
        public OlImportance Importance { get; set; } = OlImportance.olImportanceNormal;
        public bool UnRead { get; set; }
        public Recipients Recipients { get; private set; }
        public Attachments Attachments { get; private set; }
        public UserProperties UserProperties { get; private set; }
        public PropertyAccessor PropertyAccessor { get; private set; }
        public object MAPIOBJECT { get { return this; } }
        public Account SendUsingAccount { get { return account ?? app.accounts[0]; } set { account = value; } }
        public string To { get { return Recipients.Get(OlMailRecipientType.olTo); } set { Recipients.Set(OlMailRecipientType.olTo, value); } }
        public string CC { get { return Recipients.Get(OlMailRecipientType.olCC); } set { Recipients.Set(OlMailRecipientType.olCC, value); } }
        public string BCC { get { return Recipients.Get(OlMailRecipientType.olBCC); } set { Recipients.Set(OlMailRecipientType.olBCC, value); } }

        /// <summary>Saves into the Drafts folder of the sending account's store.</summary>
        public void Save() { MoveTo(OlDefaultFolders.olFolderDrafts); }

        /// <summary>Moves the item to Deleted Items; deleting it there removes it for good.</summary>
        public void Delete()
        {
            if (folder == Folder(OlDefaultFolders.olFolderDeletedItems)) MoveTo(null);
            else MoveTo(OlDefaultFolders.olFolderDeletedItems);
        }

        /// <summary>Resolves the recipients and raises ItemSend; unless a handler cancels, the item
        /// goes to Sent Items and its inspector closes.</summary>
        public void Send()
        {
            foreach (Recipient r in Recipients) r.Resolve();
            if (app.RaiseItemSend(this)) return;
            MoveTo(OlDefaultFolders.olFolderSentMail);
            foreach (Inspector i in app.inspectors.Where(i => i.CurrentItem == this).ToList()) i.Close(OlInspectorClose.olDiscard);
        }

        /// <summary>Shows the item in an inspector: the read view for a received item, else the compose view.</summary>
        public void Display() { new Inspector(app, this, received).Display(); }

        /// <summary>The item's open inspector, else a new one that is not shown.</summary>
        public Inspector GetInspector { get { return app.inspectors.FirstOrDefault(i => i.CurrentItem == this) ?? new Inspector(app, this, received); } }

        MAPIFolder Folder(OlDefaultFolders f) { return SendUsingAccount.DeliveryStore.GetDefaultFolder(f); }

        void MoveTo(OlDefaultFolders? target)
        {
            if (folder != null) folder.list.Remove(this);
            folder = target.HasValue ? Folder(target.Value) : null;
            if (folder != null) folder.list.Add(this);
        }
    }

    public class Recipients : IEnumerable
    {
        readonly Application app;
        internal readonly List<Recipient> list = new List<Recipient>();
        internal Recipients(Application app) { this.app = app; }

        public IEnumerator GetEnumerator() { return list.ToList().GetEnumerator(); }

        public Recipient Add(string Name)
        {
            var r = new Recipient(app, Name);
            list.Add(r);
            return r;
        }

        internal string Get(OlMailRecipientType type)
        {
            return string.Join("; ", list.Where(r => r.Type == (int)type).Select(r => r.Name));
        }

        internal void Set(OlMailRecipientType type, string names)
        {
            list.RemoveAll(r => r.Type == (int)type);
            foreach (string n in AddressList.Split(names))
                Add(n).Type = (int)type;
        }
    }

    public class Recipient
    {
        readonly Application app;
        internal Recipient(Application app, string name) { this.app = app; Name = name; Type = (int)OlMailRecipientType.olTo; PropertyAccessor = new PropertyAccessor(); }

        public string Name { get; private set; }
        public int Type { get; set; }
        public PropertyAccessor PropertyAccessor { get; private set; }

        /// <summary>Once resolved, the SMTP address is readable as PR_SMTP_ADDRESS.</summary>
        public bool Resolve()
        {
            string smtp = app.Resolve(Name);
            if (smtp != null) PropertyAccessor.SetProperty(PropertyAccessor.PR_SMTP_ADDRESS, smtp);
            return smtp != null;
        }
    }

    /// <summary>MAPI properties by their proptag schema name; reading one that is not set throws.</summary>
    public class PropertyAccessor
    {
        internal const string PR_SMTP_ADDRESS = "http://schemas.microsoft.com/mapi/proptag/0x39FE001E";
        internal const string PR_SECURITY_FLAGS = "http://schemas.microsoft.com/mapi/proptag/0x6E010003";
        readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object GetProperty(string SchemaName)
        {
            object value;
            if (!values.TryGetValue(SchemaName, out value)) throw new InvalidOperationException("The property \"" + SchemaName + "\" is unknown or cannot be found.");
            return value;
        }

        public void SetProperty(string SchemaName, object Value) { values[SchemaName] = Value; }
    }

    public class Attachments : IEnumerable
    {
        readonly List<Attachment> list = new List<Attachment>();

        public int Count { get { return list.Count; } }
        public IEnumerator GetEnumerator() { return list.ToList().GetEnumerator(); }

        public Attachment Add(object Source)
        {
            string path = (string)Source;
            var a = new Attachment { FileName = Path.GetFileName(path), data = File.ReadAllBytes(path) };
            list.Add(a);
            return a;
        }

        internal void Add(string fileName, MimeKit.MimePart part)
        {
            var ms = new MemoryStream();
            part.Content.DecodeTo(ms);
            list.Add(new Attachment { FileName = fileName, data = ms.ToArray() });
        }

        /// <summary>Removes the attachment at a 1-based index.</summary>
        public void Remove(int Index) { list.RemoveAt(Index - 1); }
    }

    public class Attachment
    {
        internal byte[] data;
        public string FileName { get; internal set; }
        public void SaveAsFile(string Path) { File.WriteAllBytes(Path, data); }
    }

    public class UserProperties
    {
        readonly List<UserProperty> list = new List<UserProperty>();

        public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields, object DisplayFormat)
        {
            var p = Find(Name, true) ?? new UserProperty { Name = Name };
            if (!list.Contains(p)) list.Add(p);
            return p;
        }

        public UserProperty Find(string Name, object Custom)
        {
            return list.FirstOrDefault(p => p.Name == Name);
        }
    }

    public class UserProperty
    {
        public string Name { get; internal set; }
        public dynamic Value { get; set; }
    }

    /// <summary>The Outlook side of a form region; the add-in's region control is built on it.</summary>
    public class FormRegion
    {
    }
}
