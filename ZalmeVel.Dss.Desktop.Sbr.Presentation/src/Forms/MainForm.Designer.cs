namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.radRibbonBar1 = new Telerik.WinControls.UI.RadRibbonBar();
            this.ribbonTab1 = new Telerik.WinControls.UI.RibbonTab();
            this.radRibbonBarGroup1 = new Telerik.WinControls.UI.RadRibbonBarGroup();
            this.btnOpenFinancialStatement = new Telerik.WinControls.UI.RadButtonElement();
            this.btnOpenStatement = new Telerik.WinControls.UI.RadButtonElement();
            this.radRibbonBarGroup2 = new Telerik.WinControls.UI.RadRibbonBarGroup();
            this.btnSign = new Telerik.WinControls.UI.RadButtonElement();
            this.ribbonTab2 = new Telerik.WinControls.UI.RibbonTab();
            this.radRibbonBarGroup3 = new Telerik.WinControls.UI.RadRibbonBarGroup();
            this.btnLicense = new Telerik.WinControls.UI.RadButtonElement();
            this.btnIdentities = new Telerik.WinControls.UI.RadButtonElement();
            this.radStatusStrip1 = new Telerik.WinControls.UI.RadStatusStrip();
            this.brWaiting = new Telerik.WinControls.UI.RadWaitingBarElement();
            this.panel1 = new System.Windows.Forms.Panel();
            this.pgvDocuments = new Telerik.WinControls.UI.RadPageView();
            this.pgFinancialStatement = new Telerik.WinControls.UI.RadPageViewPage();
            this.brwFinancialStatement = new System.Windows.Forms.WebBrowser();
            this.pgStatement = new Telerik.WinControls.UI.RadPageViewPage();
            this.brwStatement = new System.Windows.Forms.WebBrowser();
            this.openFinancialStatementDialog = new System.Windows.Forms.OpenFileDialog();
            this.openStatementDialog = new System.Windows.Forms.OpenFileDialog();
            this.saveSignatureDialog = new System.Windows.Forms.SaveFileDialog();
            this.office2010BlueTheme1 = new Telerik.WinControls.Themes.Office2010BlueTheme();
            ((System.ComponentModel.ISupportInitialize)(this.radRibbonBar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radStatusStrip1)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pgvDocuments)).BeginInit();
            this.pgvDocuments.SuspendLayout();
            this.pgFinancialStatement.SuspendLayout();
            this.pgStatement.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // radRibbonBar1
            // 
            this.radRibbonBar1.CommandTabs.AddRange(new Telerik.WinControls.RadItem[] {
            this.ribbonTab1,
            this.ribbonTab2});
            this.radRibbonBar1.ExitButton.Text = "Exit";
            this.radRibbonBar1.ExitButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.radRibbonBar1.Location = new System.Drawing.Point(0, 0);
            this.radRibbonBar1.Name = "radRibbonBar1";
            this.radRibbonBar1.OptionsButton.Text = "Options";
            this.radRibbonBar1.OptionsButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.radRibbonBar1.RootElement.AutoSizeMode = Telerik.WinControls.RadAutoSizeMode.WrapAroundChildren;
            this.radRibbonBar1.ShowHelpButton = true;
            this.radRibbonBar1.Size = new System.Drawing.Size(965, 162);
            this.radRibbonBar1.TabIndex = 0;
            this.radRibbonBar1.Text = "YouSign Sbr ondertekenen";
            ((Telerik.WinControls.UI.RadRibbonBarElement)(this.radRibbonBar1.GetChildAt(0))).Text = "YouSign Sbr ondertekenen";
            ((Telerik.WinControls.UI.RadImageButtonElement)(this.radRibbonBar1.GetChildAt(0).GetChildAt(6).GetChildAt(1))).Visibility = Telerik.WinControls.ElementVisibility.Visible;
            // 
            // ribbonTab1
            // 
            this.ribbonTab1.IsSelected = true;
            this.ribbonTab1.Items.AddRange(new Telerik.WinControls.RadItem[] {
            this.radRibbonBarGroup1,
            this.radRibbonBarGroup2});
            this.ribbonTab1.Name = "ribbonTab1";
            this.ribbonTab1.Text = "Start";
            // 
            // radRibbonBarGroup1
            // 
            this.radRibbonBarGroup1.Items.AddRange(new Telerik.WinControls.RadItem[] {
            this.btnOpenFinancialStatement,
            this.btnOpenStatement});
            this.radRibbonBarGroup1.Name = "radRibbonBarGroup1";
            this.radRibbonBarGroup1.Text = "Bestand";
            // 
            // btnOpenFinancialStatement
            // 
            this.btnOpenFinancialStatement.AutoSize = false;
            this.btnOpenFinancialStatement.Bounds = new System.Drawing.Rectangle(0, 0, 110, 62);
            this.btnOpenFinancialStatement.Image = global::ZalmeVel.Dss.Desktop.Sbr.Presentation.Properties.Resources.open;
            this.btnOpenFinancialStatement.ImageAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnOpenFinancialStatement.Name = "btnOpenFinancialStatement";
            this.btnOpenFinancialStatement.Text = "Jaarrekening openen";
            this.btnOpenFinancialStatement.TextAlignment = System.Drawing.ContentAlignment.BottomCenter;
            this.btnOpenFinancialStatement.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnOpenFinancialStatement.Click += new System.EventHandler(this.btnOpenFinancialStatement_Click);
            // 
            // btnOpenStatement
            // 
            this.btnOpenStatement.AutoSize = false;
            this.btnOpenStatement.Bounds = new System.Drawing.Rectangle(0, 0, 110, 62);
            this.btnOpenStatement.Image = global::ZalmeVel.Dss.Desktop.Sbr.Presentation.Properties.Resources.open;
            this.btnOpenStatement.ImageAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnOpenStatement.Name = "btnOpenStatement";
            this.btnOpenStatement.Text = "Verklaring openen";
            this.btnOpenStatement.TextAlignment = System.Drawing.ContentAlignment.BottomCenter;
            this.btnOpenStatement.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnOpenStatement.Click += new System.EventHandler(this.btnOpenStatement_Click);
            // 
            // radRibbonBarGroup2
            // 
            this.radRibbonBarGroup2.Items.AddRange(new Telerik.WinControls.RadItem[] {
            this.btnSign});
            this.radRibbonBarGroup2.Name = "radRibbonBarGroup2";
            this.radRibbonBarGroup2.Text = "Bewerken";
            // 
            // btnSign
            // 
            this.btnSign.AutoSize = false;
            this.btnSign.Bounds = new System.Drawing.Rectangle(0, 0, 110, 62);
            this.btnSign.Enabled = false;
            this.btnSign.Image = global::ZalmeVel.Dss.Desktop.Sbr.Presentation.Properties.Resources.sign;
            this.btnSign.ImageAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnSign.Name = "btnSign";
            this.btnSign.Text = "Ondertekenen";
            this.btnSign.TextAlignment = System.Drawing.ContentAlignment.BottomCenter;
            this.btnSign.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnSign.Click += new System.EventHandler(this.btnSign_Click);
            // 
            // ribbonTab2
            // 
            this.ribbonTab2.IsSelected = false;
            this.ribbonTab2.Items.AddRange(new Telerik.WinControls.RadItem[] {
            this.radRibbonBarGroup3});
            this.ribbonTab2.Name = "ribbonTab2";
            this.ribbonTab2.Text = "Instellingen";
            // 
            // radRibbonBarGroup3
            // 
            this.radRibbonBarGroup3.Items.AddRange(new Telerik.WinControls.RadItem[] {
            this.btnLicense,
            this.btnIdentities});
            this.radRibbonBarGroup3.Name = "radRibbonBarGroup3";
            this.radRibbonBarGroup3.Text = "Instellingen";
            // 
            // btnLicense
            // 
            this.btnLicense.AutoSize = false;
            this.btnLicense.Bounds = new System.Drawing.Rectangle(0, 0, 110, 62);
            this.btnLicense.Image = global::ZalmeVel.Dss.Desktop.Sbr.Presentation.Properties.Resources.license;
            this.btnLicense.ImageAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnLicense.Name = "btnLicense";
            this.btnLicense.Text = "Licentie";
            this.btnLicense.TextAlignment = System.Drawing.ContentAlignment.BottomCenter;
            this.btnLicense.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnLicense.Click += new System.EventHandler(this.btnLicense_Click);
            // 
            // btnIdentities
            // 
            this.btnIdentities.AutoSize = false;
            this.btnIdentities.AutoSizeMode = Telerik.WinControls.RadAutoSizeMode.WrapAroundChildren;
            this.btnIdentities.Bounds = new System.Drawing.Rectangle(0, 0, 110, 62);
            this.btnIdentities.Image = global::ZalmeVel.Dss.Desktop.Sbr.Presentation.Properties.Resources.identities;
            this.btnIdentities.ImageAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnIdentities.Name = "btnIdentities";
            this.btnIdentities.Text = "Identiteiten";
            this.btnIdentities.TextAlignment = System.Drawing.ContentAlignment.BottomCenter;
            this.btnIdentities.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnIdentities.Click += new System.EventHandler(this.btnIdentities_Click);
            // 
            // radStatusStrip1
            // 
            this.radStatusStrip1.Items.AddRange(new Telerik.WinControls.RadItem[] {
            this.brWaiting});
            this.radStatusStrip1.Location = new System.Drawing.Point(0, 722);
            this.radStatusStrip1.Name = "radStatusStrip1";
            this.radStatusStrip1.Size = new System.Drawing.Size(965, 26);
            this.radStatusStrip1.SizingGrip = false;
            this.radStatusStrip1.TabIndex = 1;
            // 
            // brWaiting
            // 
            this.brWaiting.AutoSize = false;
            this.brWaiting.Bounds = new System.Drawing.Rectangle(0, 0, 216, 18);
            this.brWaiting.Name = "brWaiting";
            this.radStatusStrip1.SetSpring(this.brWaiting, false);
            this.brWaiting.Text = "";
            this.brWaiting.Visibility = Telerik.WinControls.ElementVisibility.Collapsed;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.pgvDocuments);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 162);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(965, 560);
            this.panel1.TabIndex = 2;
            // 
            // pgvDocuments
            // 
            this.pgvDocuments.Controls.Add(this.pgFinancialStatement);
            this.pgvDocuments.Controls.Add(this.pgStatement);
            this.pgvDocuments.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pgvDocuments.Location = new System.Drawing.Point(0, 0);
            this.pgvDocuments.Name = "pgvDocuments";
            this.pgvDocuments.SelectedPage = this.pgFinancialStatement;
            this.pgvDocuments.Size = new System.Drawing.Size(965, 560);
            this.pgvDocuments.TabIndex = 0;
            this.pgvDocuments.PageRemoving += new System.EventHandler<Telerik.WinControls.UI.RadPageViewCancelEventArgs>(this.pgvDocuments_PageRemoving);
            ((Telerik.WinControls.UI.RadPageViewStripElement)(this.pgvDocuments.GetChildAt(0))).ShowItemPinButton = false;
            ((Telerik.WinControls.UI.RadPageViewStripElement)(this.pgvDocuments.GetChildAt(0))).ShowItemCloseButton = true;
            // 
            // pgFinancialStatement
            // 
            this.pgFinancialStatement.Controls.Add(this.brwFinancialStatement);
            this.pgFinancialStatement.ItemSize = new System.Drawing.SizeF(99F, 28F);
            this.pgFinancialStatement.Location = new System.Drawing.Point(10, 37);
            this.pgFinancialStatement.Name = "pgFinancialStatement";
            this.pgFinancialStatement.Size = new System.Drawing.Size(944, 512);
            this.pgFinancialStatement.Text = "Jaarrekening";
            // 
            // brwFinancialStatement
            // 
            this.brwFinancialStatement.AllowWebBrowserDrop = false;
            this.brwFinancialStatement.Dock = System.Windows.Forms.DockStyle.Fill;
            this.brwFinancialStatement.IsWebBrowserContextMenuEnabled = false;
            this.brwFinancialStatement.Location = new System.Drawing.Point(0, 0);
            this.brwFinancialStatement.MinimumSize = new System.Drawing.Size(20, 20);
            this.brwFinancialStatement.Name = "brwFinancialStatement";
            this.brwFinancialStatement.Size = new System.Drawing.Size(944, 512);
            this.brwFinancialStatement.TabIndex = 0;
            this.brwFinancialStatement.WebBrowserShortcutsEnabled = false;
            // 
            // pgStatement
            // 
            this.pgStatement.Controls.Add(this.brwStatement);
            this.pgStatement.ItemSize = new System.Drawing.SizeF(87F, 28F);
            this.pgStatement.Location = new System.Drawing.Point(10, 37);
            this.pgStatement.Name = "pgStatement";
            this.pgStatement.Size = new System.Drawing.Size(944, 512);
            this.pgStatement.Text = "Verklaring";
            // 
            // brwStatement
            // 
            this.brwStatement.Dock = System.Windows.Forms.DockStyle.Fill;
            this.brwStatement.Location = new System.Drawing.Point(0, 0);
            this.brwStatement.MinimumSize = new System.Drawing.Size(20, 20);
            this.brwStatement.Name = "brwStatement";
            this.brwStatement.Size = new System.Drawing.Size(944, 512);
            this.brwStatement.TabIndex = 0;
            // 
            // openFinancialStatementDialog
            // 
            this.openFinancialStatementDialog.Filter = "XBRL Bestanden|*.xbrl;*.xml";
            this.openFinancialStatementDialog.Title = "Selecteer de jaarrekening";
            // 
            // openStatementDialog
            // 
            this.openStatementDialog.Filter = "XBRL Bestanden|*.xbrl;*.xml";
            this.openStatementDialog.Title = "Selecteer de verklaring";
            // 
            // saveSignatureDialog
            // 
            this.saveSignatureDialog.Filter = "XML bestand|*.xml";
            this.saveSignatureDialog.Title = "Waar kan het handtekening bestand worden opgeslagen?";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(965, 748);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.radStatusStrip1);
            this.Controls.Add(this.radRibbonBar1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.RootElement.ApplyShapeToControl = true;
            this.Text = "YouSign Sbr ondertekenen";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.radRibbonBar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radStatusStrip1)).EndInit();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pgvDocuments)).EndInit();
            this.pgvDocuments.ResumeLayout(false);
            this.pgFinancialStatement.ResumeLayout(false);
            this.pgStatement.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private Telerik.WinControls.UI.RadRibbonBar radRibbonBar1;
        private Telerik.WinControls.UI.RadStatusStrip radStatusStrip1;
        private System.Windows.Forms.Panel panel1;
        private Telerik.WinControls.UI.RibbonTab ribbonTab1;
        private Telerik.WinControls.UI.RadRibbonBarGroup radRibbonBarGroup1;
        private Telerik.WinControls.UI.RadButtonElement btnOpenFinancialStatement;
        private Telerik.WinControls.UI.RadButtonElement btnOpenStatement;
        private Telerik.WinControls.UI.RadRibbonBarGroup radRibbonBarGroup2;
        private Telerik.WinControls.UI.RadButtonElement btnSign;
        private Telerik.WinControls.UI.RibbonTab ribbonTab2;
        private Telerik.WinControls.UI.RadRibbonBarGroup radRibbonBarGroup3;
        private Telerik.WinControls.UI.RadButtonElement btnLicense;
        private Telerik.WinControls.UI.RadButtonElement btnIdentities;
        private Telerik.WinControls.UI.RadPageView pgvDocuments;
        private Telerik.WinControls.UI.RadPageViewPage pgFinancialStatement;
        private Telerik.WinControls.UI.RadPageViewPage pgStatement;
        private System.Windows.Forms.WebBrowser brwFinancialStatement;
        private System.Windows.Forms.OpenFileDialog openFinancialStatementDialog;
        private System.Windows.Forms.WebBrowser brwStatement;
        private System.Windows.Forms.OpenFileDialog openStatementDialog;
        private System.Windows.Forms.SaveFileDialog saveSignatureDialog;
        private Telerik.WinControls.Themes.Office2010BlueTheme office2010BlueTheme1;
        private Telerik.WinControls.UI.RadWaitingBarElement brWaiting;
    }
}
