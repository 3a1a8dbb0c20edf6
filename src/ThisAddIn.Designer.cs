namespace sendSAFEExchange
{
    [Microsoft.VisualStudio.Tools.Applications.Runtime.StartupObjectAttribute(0)]
    public sealed partial class ThisAddIn : Microsoft.Office.Tools.Outlook.OutlookAddInBase
    {
        internal Microsoft.Office.Interop.Outlook.Application Application;

        protected override void Initialize(Microsoft.Office.Interop.Outlook.Application application, Microsoft.Office.Tools.Outlook.Factory factory)
        {
            this.Application = application;
            Globals.ThisAddIn = this;
            Globals.Factory = factory;
            this.InternalStartup();
        }
    }

    internal sealed partial class Globals
    {
        private Globals()
        {
        }

        internal static ThisAddIn ThisAddIn { get; set; }

        internal static Microsoft.Office.Tools.Outlook.Factory Factory { get; set; }
    }
}
