// The host's part of the start: creates Outlook's stand-in from a profile folder, loads the add-in
// into it as Outlook does, then shows a new compose inspector, or a received .eml in a read
// inspector, and runs the message loop until that window closes.
//   Example.exe <profile folder> [message.eml]
using System;
using Outlook = Microsoft.Office.Interop.Outlook;

static class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: Example.exe <profile folder> [message.eml]");
            return 2;
        }
        var outlook = new Outlook.Application(args[0]);
        outlook.LoadAddIn(typeof(sendSAFEExchange.ThisAddIn).Assembly);
        var item = (Outlook.MailItem)(args.Length > 1 ? outlook.Session.OpenSharedItem(args[1]) : outlook.CreateItem(Outlook.OlItemType.olMailItem));
        item.Display();
        System.Windows.Forms.Application.Run(outlook.ActiveInspector());
        outlook.Quit();
        return 0;
    }
}
