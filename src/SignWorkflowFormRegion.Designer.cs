namespace sendSAFEExchange
{
    partial class SignWorkflowFormRegion
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(
                    typeof(SignWorkflowFormRegion));
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.imageList2 = new System.Windows.Forms.ImageList(this.components);
            this.btnSend = new System.Windows.Forms.Button();
            this.imageList3 = new System.Windows.Forms.ImageList(this.components);
            this.btnSecurityProps = new System.Windows.Forms.Button();
            this.imageList4 = new System.Windows.Forms.ImageList(this.components);
            this.BccButton = new System.Windows.Forms.Button();
            this.CcButton = new System.Windows.Forms.Button();
            this.ToButton = new System.Windows.Forms.Button();
            this.BccTextBox = new System.Windows.Forms.TextBox();
            this.CcTextBox = new System.Windows.Forms.TextBox();
            this.ToTextBox = new System.Windows.Forms.TextBox();
            this.EncryptCheckBox = new System.Windows.Forms.CheckBox();
            this.lineShape1 = new Microsoft.VisualBasic.PowerPacks.LineShape();
            this.shapeContainer1 = new Microsoft.VisualBasic.PowerPacks.ShapeContainer();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "SecurityProperties.png");
            // 
            // imageList2
            // 
            this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
            this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList2.Images.SetKeyName(0, "Send.png");
            // 
            // btnSend
            // 
            this.btnSend.FlatAppearance.BorderColor = System.Drawing.Color.DarkGray;
            this.btnSend.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSend.ImageKey = "Send.png";
            this.btnSend.ImageList = this.imageList3;
            this.btnSend.Location = new System.Drawing.Point(93, 2);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new System.Drawing.Size(52, 83);
            this.btnSend.TabIndex = 13;
            this.btnSend.Text = "Send";
            this.btnSend.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnSend.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnSend.UseVisualStyleBackColor = true;
            this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
            // 
            // imageList3
            // 
            this.imageList3.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList3.ImageStream")));
            this.imageList3.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList3.Images.SetKeyName(0, "Send.png");
            // 
            // btnSecurityProps
            // 
            this.btnSecurityProps.FlatAppearance.BorderColor = System.Drawing.Color.DarkGray;
            this.btnSecurityProps.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSecurityProps.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.2F);
            this.btnSecurityProps.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btnSecurityProps.ImageKey = "SecurityProperties.png";
            this.btnSecurityProps.ImageList = this.imageList4;
            this.btnSecurityProps.Location = new System.Drawing.Point(6, 2);
            this.btnSecurityProps.Name = "btnSecurityProps";
            this.btnSecurityProps.Size = new System.Drawing.Size(71, 83);
            this.btnSecurityProps.TabIndex = 17;
            this.btnSecurityProps.Text = "Security Properties";
            this.btnSecurityProps.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnSecurityProps.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnSecurityProps.UseVisualStyleBackColor = true;
            this.btnSecurityProps.Click += new System.EventHandler(this.btnSecurityProps_Click);
            // 
            // imageList4
            // 
            this.imageList4.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList4.ImageStream")));
            this.imageList4.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList4.Images.SetKeyName(0, "SecurityProperties.png");
            // 
            // BccButton
            // 
            this.BccButton.FlatAppearance.BorderColor = System.Drawing.Color.DarkGray;
            this.BccButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.BccButton.Location = new System.Drawing.Point(155, 62);
            this.BccButton.Name = "BccButton";
            this.BccButton.Size = new System.Drawing.Size(75, 23);
            this.BccButton.TabIndex = 16;
            this.BccButton.Text = "Bcc...";
            this.BccButton.UseVisualStyleBackColor = true;
            this.BccButton.Click += new System.EventHandler(this.ToButton_Click);
            // 
            // CcButton
            // 
            this.CcButton.FlatAppearance.BorderColor = System.Drawing.Color.DarkGray;
            this.CcButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.CcButton.Location = new System.Drawing.Point(155, 32);
            this.CcButton.Name = "CcButton";
            this.CcButton.Size = new System.Drawing.Size(75, 23);
            this.CcButton.TabIndex = 15;
            this.CcButton.Text = "Cc...";
            this.CcButton.UseVisualStyleBackColor = true;
            this.CcButton.Click += new System.EventHandler(this.ToButton_Click);
            // 
            // ToButton
            // 
            this.ToButton.FlatAppearance.BorderColor = System.Drawing.Color.DarkGray;
            this.ToButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ToButton.Location = new System.Drawing.Point(155, 2);
            this.ToButton.Name = "ToButton";
            this.ToButton.Size = new System.Drawing.Size(75, 23);
            this.ToButton.TabIndex = 14;
            this.ToButton.Text = "To...";
            this.ToButton.UseVisualStyleBackColor = true;
            this.ToButton.Click += new System.EventHandler(this.ToButton_Click);
            // 
            // BccTextBox
            // 
            this.BccTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.BccTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BccTextBox.Location = new System.Drawing.Point(241, 62);
            this.BccTextBox.Name = "BccTextBox";
            this.BccTextBox.Size = new System.Drawing.Size(878, 23);
            this.BccTextBox.TabIndex = 12;
            // 
            // CcTextBox
            // 
            this.CcTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.CcTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CcTextBox.Location = new System.Drawing.Point(241, 33);
            this.CcTextBox.Name = "CcTextBox";
            this.CcTextBox.Size = new System.Drawing.Size(878, 23);
            this.CcTextBox.TabIndex = 11;
            // 
            // ToTextBox
            // 
            this.ToTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ToTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ToTextBox.Location = new System.Drawing.Point(241, 2);
            this.ToTextBox.Name = "ToTextBox";
            this.ToTextBox.Size = new System.Drawing.Size(878, 23);
            this.ToTextBox.TabIndex = 10;
            // 
            // EncryptCheckBox
            // 
            this.EncryptCheckBox.AutoSize = true;
            this.EncryptCheckBox.FlatAppearance.BorderColor = System.Drawing.Color.DarkGray;
            this.EncryptCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.EncryptCheckBox.Location = new System.Drawing.Point(156, 89);
            this.EncryptCheckBox.Name = "EncryptCheckBox";
            this.EncryptCheckBox.Size = new System.Drawing.Size(59, 17);
            this.EncryptCheckBox.TabIndex = 18;
            this.EncryptCheckBox.Text = "Encrypt";
            this.EncryptCheckBox.UseVisualStyleBackColor = true;
            // 
            // lineShape1
            // 
            this.lineShape1.BorderColor = System.Drawing.Color.DarkGray;
            this.lineShape1.Name = "lineShape1";
            this.lineShape1.X1 = 84;
            this.lineShape1.X2 = 84;
            this.lineShape1.Y1 = 15;
            this.lineShape1.Y2 = 72;
            this.shapeContainer1.Location = new System.Drawing.Point(0, 0);
            this.shapeContainer1.Margin = new System.Windows.Forms.Padding(0);
            this.shapeContainer1.Name = "shapeContainer1";
            this.shapeContainer1.Shapes.AddRange(
                new Microsoft.VisualBasic.PowerPacks.Shape[] {
            this.lineShape1});
            this.shapeContainer1.Size = new System.Drawing.Size(1124, 108);
            this.shapeContainer1.TabIndex = 19;
            this.shapeContainer1.TabStop = false;
            // 
            // SignWorkflowFormRegion
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnSend);
            this.Controls.Add(this.btnSecurityProps);
            this.Controls.Add(this.BccButton);
            this.Controls.Add(this.CcButton);
            this.Controls.Add(this.ToButton);
            this.Controls.Add(this.BccTextBox);
            this.Controls.Add(this.CcTextBox);
            this.Controls.Add(this.ToTextBox);
            this.Controls.Add(this.EncryptCheckBox);
            this.Controls.Add(this.shapeContainer1);
            this.Name = "SignWorkflowFormRegion";
            this.Size = new System.Drawing.Size(1124, 108);
            this.FormRegionShowing += new System.EventHandler(this.SignWorkflowFormRegion_FormRegionShowing);
            this.FormRegionClosed += new System.EventHandler(this.SignWorkflowFormRegion_FormRegionClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Form Region Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private static void InitializeManifest(Microsoft.Office.Tools.Outlook.FormRegionManifest manifest, Microsoft.Office.Tools.Outlook.Factory factory)
        {
            manifest.FormRegionName = "sendSAFE Workflow";
            manifest.FormRegionType = Microsoft.Office.Tools.Outlook.FormRegionType.Adjoining;
            manifest.ShowInspectorCompose = false;
            manifest.ShowReadingPane = false;
        }

        #endregion

        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ImageList imageList2;
        private System.Windows.Forms.Button btnSend;
        private System.Windows.Forms.ImageList imageList3;
        private System.Windows.Forms.Button btnSecurityProps;
        private System.Windows.Forms.ImageList imageList4;
        private System.Windows.Forms.Button BccButton;
        private System.Windows.Forms.Button CcButton;
        private System.Windows.Forms.Button ToButton;
        private System.Windows.Forms.TextBox BccTextBox;
        private System.Windows.Forms.TextBox CcTextBox;
        private System.Windows.Forms.TextBox ToTextBox;
        private System.Windows.Forms.CheckBox EncryptCheckBox;
        private Microsoft.VisualBasic.PowerPacks.LineShape lineShape1;
        private Microsoft.VisualBasic.PowerPacks.ShapeContainer shapeContainer1;
    }
}
