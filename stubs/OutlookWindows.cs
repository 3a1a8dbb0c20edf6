// Stand-in for Outlook's windows (Microsoft.Office.Interop.Outlook): the inspector that shows an
// item, in a read view or a compose view, with the form regions of the loaded add-ins whose
// manifest fits that view docked below it; and the modal Select Names dialog.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Tools.Outlook;

namespace Microsoft.Office.Interop.Outlook
{
    public class Inspector : Form
    {
        readonly Application app;
        readonly List<FormRegionBase> regions = new List<FormRegionBase>();

        internal Inspector(Application app, MailItem item, bool read)
        {
            this.app = app;
            CurrentItem = item;
            Text = (item.Subject ?? "Untitled") + (read ? " - Message" : " - Message (Compose)");
            Size = new System.Drawing.Size(1150, 560);
            var body = new TextBox { Name = "Body", Multiline = true, Dock = DockStyle.Fill, ReadOnly = read, ScrollBars = ScrollBars.Vertical };
            var fields = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, ColumnCount = 2 };
            fields.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            fields.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            Controls.Add(body);
            Controls.Add(fields);
            Func<string, string, TextBox> field = (name, value) =>
            {
                fields.Controls.Add(new Label { Text = name + ":", AutoSize = true, Anchor = AnchorStyles.Left });
                var box = new TextBox { Name = name, Text = value, ReadOnly = read, Dock = DockStyle.Fill };
                fields.Controls.Add(box);
                return box;
            };
            if (read)
            {
                field("From", item.from);
                field("To", item.To);
                field("Cc", item.CC);
                field("Subject", item.Subject);
                body.Text = item.Body + (item.Attachments.Count > 0 ? "\r\n\r\nAttachments: " + string.Join("; ", item.Attachments.Cast<Attachment>().Select(a => a.FileName)) : "");
            }
            else
            {
                TextBox to = field("To", item.To), cc = field("Cc", item.CC), bcc = field("Bcc", item.BCC), subject = field("Subject", item.Subject);
                body.Text = item.Body;
                var sign = new CheckBox { Name = "Sign", Text = "Sign", AutoSize = true };
                var encrypt = new CheckBox { Name = "Encrypt", Text = "Encrypt", AutoSize = true };
                var send = new Button { Name = "Send", Text = "Send" };
                send.Click += (s, e) =>
                {
                    item.To = to.Text;
                    item.CC = cc.Text;
                    item.BCC = bcc.Text;
                    item.Subject = subject.Text;
                    item.Body = body.Text;
                    item.PropertyAccessor.SetProperty(PropertyAccessor.PR_SECURITY_FLAGS, (sign.Checked ? 2 : 0) | (encrypt.Checked ? 1 : 0));
                    item.Send();
                };
                var bar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
                bar.Controls.AddRange(new Control[] { send, sign, encrypt });
                Controls.Add(bar);
            }
            foreach (IFormRegionFactory factory in app.regionFactories.Where(f => read ? f.Manifest.ShowInspectorRead : f.Manifest.ShowInspectorCompose))
            {
                FormRegionBase region = factory.CreateFormRegion(new FormRegion());
                region.Dock = DockStyle.Bottom;
                regions.Add(region);
                Controls.Add(region);
            }
            FormClosed += (s, e) =>
            {
                app.inspectors.Remove(this);
                foreach (FormRegionBase region in regions) region.RaiseFormRegionClosed();
            };
        }

        public object CurrentItem { get; private set; }

        internal void Display()
        {
            app.inspectors.Add(this);
            Show();
            foreach (FormRegionBase region in regions) region.RaiseFormRegionShowing();
        }

        /// <summary>
        /// Only olSave saves the item before closing. olPromptForSave closes here without asking,
        /// whereas Outlook prompts the user to save changes.
        /// </summary>
        public void Close(OlInspectorClose SaveMode)
        {
            if (SaveMode == OlInspectorClose.olSave) ((MailItem)CurrentItem).Save();
            Close();
        }
    }

    /// <summary>Modal dialog: the address list, To/Cc/Bcc buttons that add the selected names with
    /// that type, OK and Cancel. Recipients holds the picked names after OK, none after Cancel.</summary>
    public class SelectNamesDialog
    {
        readonly Application app;
        internal SelectNamesDialog(Application app) { this.app = app; Recipients = new Recipients(app); }

        public bool AllowMultipleSelection { get; set; }
        public Recipients Recipients { get; private set; }

        /// <summary>
        /// The body is empty in this stub, so the mode is ignored and the dialog always offers To,
        /// Cc and Bcc buttons. Outlook's SetDefaultDisplayMode sets the dialog's caption and which
        /// recipient buttons it shows for that mode.
        /// </summary>
        public void SetDefaultDisplayMode(OlDefaultSelectNamesDisplayMode defaultMode) { }

        public bool Display()
        {
            Recipients.list.Clear();
            var picked = new List<Recipient>();
            using (var form = new Form { Text = "Select Names", Size = new System.Drawing.Size(520, 320) })
            {
                var names = new ListBox { Name = "Names", Dock = DockStyle.Left, Width = 220, SelectionMode = AllowMultipleSelection ? SelectionMode.MultiExtended : SelectionMode.One };
                names.Items.AddRange(app.contacts.Select(c => (object)c[0]).ToArray());
                var wells = new TextBox { Name = "Wells", Multiline = true, ReadOnly = true, Width = 260, Height = 150 };
                var panel = new FlowLayoutPanel { Dock = DockStyle.Fill };
                foreach (var type in new[] { OlMailRecipientType.olTo, OlMailRecipientType.olCC, OlMailRecipientType.olBCC })
                {
                    var button = new Button { Name = type.ToString().Substring(2), Text = type.ToString().Substring(2) + " ->" };
                    button.Click += (s, e) =>
                    {
                        foreach (string name in names.SelectedItems)
                        {
                            var r = new Recipient(app, name) { Type = (int)type };
                            r.Resolve();
                            picked.Add(r);
                            wells.AppendText(button.Name + ": " + name + Environment.NewLine);
                        }
                    };
                    panel.Controls.Add(button);
                }
                var ok = new Button { Name = "OK", Text = "OK", DialogResult = DialogResult.OK };
                var cancel = new Button { Name = "Cancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
                panel.Controls.AddRange(new Control[] { wells, ok, cancel });
                form.Controls.AddRange(new Control[] { panel, names });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                if (form.ShowDialog() != DialogResult.OK) return false;
            }
            Recipients.list.AddRange(picked);
            return true;
        }
    }
}
