using ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning.Interfaces;
using Telerik.WinControls.UI;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning
{
    partial class WaitForm : IForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WaitForm));
            this.lblInformation = new Telerik.WinControls.UI.RadLabel();
            this.btnOk = new Telerik.WinControls.UI.RadButton();
            this.btnError = new Telerik.WinControls.UI.RadButton();
            this.lblTitle = new Telerik.WinControls.UI.RadLabel();
            this.radLabel2 = new Telerik.WinControls.UI.RadLabel();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.Office2010BlueTheme1 = new Telerik.WinControls.Themes.Office2010BlueTheme();
            this.radWaitingBar1 = new Telerik.WinControls.UI.RadWaitingBar();
            this.waitingBarIndicatorElement1 = new Telerik.WinControls.UI.WaitingBarIndicatorElement();
            this.waitingBarIndicatorElement2 = new Telerik.WinControls.UI.WaitingBarIndicatorElement();
            this.btnCancel = new Telerik.WinControls.UI.RadButton();
            this.lblStatus = new Telerik.WinControls.UI.RadLabel();
            ((System.ComponentModel.ISupportInitialize)(this.lblInformation)).BeginInit();
            this.lblInformation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnOk)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnError)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lblTitle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radWaitingBar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnCancel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lblStatus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // lblInformation
            // 
            this.lblInformation.AutoSize = false;
            this.lblInformation.Controls.Add(this.btnOk);
            this.lblInformation.Controls.Add(this.btnError);
            this.lblInformation.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInformation.Location = new System.Drawing.Point(170, 33);
            this.lblInformation.Name = "lblInformation";
            this.lblInformation.Size = new System.Drawing.Size(475, 141);
            this.lblInformation.TabIndex = 14;
            this.lblInformation.Text = resources.GetString("lblInformation.Text");
            // 
            // btnOk
            // 
            this.btnOk.Image = global::ZalmeVel.Dss.Desktop.Sbr.Presentation.Properties.Resources.ok;
            this.btnOk.Location = new System.Drawing.Point(105, 96);
            this.btnOk.Name = "btnOk";
            this.btnOk.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.btnOk.Size = new System.Drawing.Size(110, 30);
            this.btnOk.TabIndex = 14;
            this.btnOk.Text = "Fake &Ok";
            this.btnOk.Visible = false;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnError
            // 
            this.btnError.Image = global::ZalmeVel.Dss.Desktop.Sbr.Presentation.Properties.Resources.sign;
            this.btnError.Location = new System.Drawing.Point(365, 45);
            this.btnError.Name = "btnError";
            this.btnError.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.btnError.Size = new System.Drawing.Size(110, 30);
            this.btnError.TabIndex = 13;
            this.btnError.Text = "Fake &Error";
            this.btnError.Visible = false;
            this.btnError.Click += new System.EventHandler(this.btnError_Click);
            // 
            // lblTitle
            // 
            this.lblTitle.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.lblTitle.Location = new System.Drawing.Point(165, 3);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(118, 32);
            this.lblTitle.TabIndex = 13;
            this.lblTitle.Text = "From Setup";
            // 
            // radLabel2
            // 
            this.radLabel2.AutoSize = false;
            this.radLabel2.Location = new System.Drawing.Point(189, 12);
            this.radLabel2.MaximumSize = new System.Drawing.Size(490, 0);
            this.radLabel2.Name = "radLabel2";
            // 
            // 
            // 
            this.radLabel2.RootElement.MaxSize = new System.Drawing.Size(490, 0);
            this.radLabel2.Size = new System.Drawing.Size(300, 0);
            this.radLabel2.TabIndex = 9;
            this.radLabel2.Text = resources.GetString("radLabel2.Text");
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Filter = "Licentie bestanden|*.lic";
            // 
            // radWaitingBar1
            // 
            this.radWaitingBar1.Location = new System.Drawing.Point(8, 180);
            this.radWaitingBar1.Name = "radWaitingBar1";
            this.radWaitingBar1.Size = new System.Drawing.Size(521, 30);
            this.radWaitingBar1.TabIndex = 15;
            this.radWaitingBar1.Text = "radWaitingBar1";
            this.radWaitingBar1.WaitingBarElement.SeparatorElement.ProgressOrientation = Telerik.WinControls.ProgressOrientation.Right;
            this.radWaitingBar1.WaitingIndicators.Add(this.waitingBarIndicatorElement1);
            this.radWaitingBar1.WaitingIndicators.Add(this.waitingBarIndicatorElement2);
            this.radWaitingBar1.WaitingStyle = Telerik.WinControls.Enumerations.WaitingBarStyles.Dash;
            ((Telerik.WinControls.UI.WaitingBarContentElement)(this.radWaitingBar1.GetChildAt(0).GetChildAt(0))).WaitingStyle = Telerik.WinControls.Enumerations.WaitingBarStyles.Dash;
            ((Telerik.WinControls.UI.WaitingBarSeparatorElement)(this.radWaitingBar1.GetChildAt(0).GetChildAt(0).GetChildAt(0))).ProgressOrientation = Telerik.WinControls.ProgressOrientation.Right;
            this.waitingBarIndicatorElement1.Name = "waitingBarIndicatorElement1";
            this.waitingBarIndicatorElement1.StretchHorizontally = false;
            this.waitingBarIndicatorElement2.Name = "waitingBarIndicatorElement2";
            this.waitingBarIndicatorElement2.StretchHorizontally = false;
            // 
            // btnCancel
            // 
            this.btnCancel.Image = global::ZalmeVel.Dss.Desktop.Sbr.Presentation.Properties.Resources.cancel;
            this.btnCancel.Location = new System.Drawing.Point(535, 180);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.btnCancel.Size = new System.Drawing.Size(110, 30);
            this.btnCancel.TabIndex = 12;
            this.btnCancel.Text = "&Annuleren";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblStatus
            // 
            this.lblStatus.BorderVisible = true;
            this.lblStatus.Font = new System.Drawing.Font("Segoe UI", 80F);
            this.lblStatus.Location = new System.Drawing.Point(0, 13);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(253, 173);
            this.lblStatus.TabIndex = 16;
            this.lblStatus.Text = "\uF0ED    ";
            this.lblStatus.Paint += new System.Windows.Forms.PaintEventHandler(this.lblStatus_Paint);
            // 
            // WaitForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(655, 220);
            this.Controls.Add(this.lblInformation);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.radLabel2);
            this.Controls.Add(this.radWaitingBar1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblStatus);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "WaitForm";
            // 
            // 
            // 
            this.RootElement.ApplyShapeToControl = true;
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "From Setup";
            ((System.ComponentModel.ISupportInitialize)(this.lblInformation)).EndInit();
            this.lblInformation.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.btnOk)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnError)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lblTitle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radWaitingBar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnCancel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lblStatus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private Telerik.WinControls.UI.RadLabel lblInformation;
        private Telerik.WinControls.UI.RadLabel lblTitle;
        private Telerik.WinControls.UI.RadLabel radLabel2;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private Telerik.WinControls.Themes.Office2010BlueTheme Office2010BlueTheme1;
        private RadWaitingBar radWaitingBar1;
        private RadButton btnCancel;
        private RadButton btnOk;
        private WaitingBarIndicatorElement waitingBarIndicatorElement1;
        private WaitingBarIndicatorElement waitingBarIndicatorElement2;
        private RadButton btnError;
        private RadLabel lblStatus;
    }
}
