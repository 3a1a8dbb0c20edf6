using System;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace sendSAFEExchange
{
    /// <summary>
    /// Lets the user choose which of the session's Exchange accounts a mail is sent from. OK
    /// writes the chosen account's SMTP address into the given ExchangeAccount; Cancel leaves it.
    /// </summary>
    public partial class SelectExchangeAccountForm : Form
    {
        private ExchangeAccount account;

        public SelectExchangeAccountForm(ExchangeAccount account)
        {
            InitializeComponent();
            this.account = account;
            foreach (Outlook.Account acc in Globals.ThisAddIn.Application.Session.Accounts)
            {
                if (acc.AccountType == Outlook.OlAccountType.olExchange)
                    AccountsListBox.Items.Add(acc.SmtpAddress);
            }
            AccountsListBox.SelectedIndex = 0;
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            account.SmtpAddress = (string)AccountsListBox.SelectedItem;
        }
    }
}
