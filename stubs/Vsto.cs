// Stand-in for the VSTO runtime (Microsoft.Office.Tools.Outlook and the one type of
// Microsoft.VisualStudio.Tools.Applications.Runtime the add-in uses). Outlook's stand-in is the
// host: Application.LoadAddIn hands the add-in its Application and Factory and raises Startup.
using System;
using System.Windows.Forms;

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    /// <summary>Marks the add-in class the host creates.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int number) { }
    }
}

namespace Microsoft.Office.Tools.Outlook
{
    public enum FormRegionType { Separate, Adjoining, Replacement, ReplaceAll }

    /// <summary>What the host hands the add-in for creating its host items.</summary>
    public class Factory
    {
    }

    public abstract class OutlookAddInBase
    {
        public event EventHandler Startup;

        /// <summary>Called by the host before Startup.</summary>
        protected internal abstract void Initialize(Interop.Outlook.Application application, Factory factory);

        internal void RaiseStartup()
        {
            if (Startup != null) Startup(this, EventArgs.Empty);
        }
    }

    public class FormRegionManifest
    {
        public FormRegionManifest() { ShowInspectorRead = ShowInspectorCompose = ShowReadingPane = true; }

        public string FormRegionName { get; set; }
        public FormRegionType FormRegionType { get; set; }
        public bool ShowInspectorRead { get; set; }
        public bool ShowInspectorCompose { get; set; }
        public bool ShowReadingPane { get; set; }
    }

    /// <summary>Implemented by each form region factory of an add-in assembly; the host creates them.</summary>
    public interface IFormRegionFactory
    {
        FormRegionManifest Manifest { get; }
        FormRegionBase CreateFormRegion(Interop.Outlook.FormRegion formRegion);
    }

    public class FormRegionBase : UserControl
    {
        public FormRegionBase(Factory factory, Interop.Outlook.FormRegion formRegion) { }

        public event EventHandler FormRegionShowing;
        public event EventHandler FormRegionClosed;

        internal void RaiseFormRegionShowing() { if (FormRegionShowing != null) FormRegionShowing(this, EventArgs.Empty); }
        internal void RaiseFormRegionClosed() { if (FormRegionClosed != null) FormRegionClosed(this, EventArgs.Empty); }
    }
}
