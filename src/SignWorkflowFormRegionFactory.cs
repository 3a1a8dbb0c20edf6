/*
 * Builds a factory that fills its manifest once, when created, and makes a new
 * SignWorkflowFormRegion for each Outlook form region it is handed.
 */
using Microsoft.Office.Tools.Outlook;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace sendSAFEExchange
{
    partial class SignWorkflowFormRegion
    {
        public SignWorkflowFormRegion(Outlook.FormRegion formRegion)
            : base(Globals.Factory, formRegion)
        {
            this.InitializeComponent();
        }

        #region Form Region Factory

        public partial class SignWorkflowFormRegionFactory : IFormRegionFactory
        {
            private FormRegionManifest _Manifest;

            public SignWorkflowFormRegionFactory()
            {
                this._Manifest = new FormRegionManifest();
                // Globals.Factory is set by ThisAddIn.Initialize, which LoadAddIn calls before it
                // creates the form region factories.
                SignWorkflowFormRegion.InitializeManifest(this._Manifest, Globals.Factory);
            }

            public FormRegionManifest Manifest
            {
                get { return this._Manifest; }
            }

            public FormRegionBase CreateFormRegion(Outlook.FormRegion formRegion)
            {
                // Each call builds a new region, and none is reused.
                return new SignWorkflowFormRegion(formRegion);
            }
        }

        #endregion
    }
}
