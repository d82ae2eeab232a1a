using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning.Interfaces;
using Telerik.WinControls;
using Telerik.WinControls.Themes;
using Telerik.WinControls.UI;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning
{
    public partial class SuccessForm : ISuccessForm
    {
        private IContainer components;
        private RadLabel lblInformation;
        private RadLabel lblTitle;
        private RadLabel radLabel2;
        private OpenFileDialog openFileDialog1;
        private Office2010BlueTheme Office2010BlueTheme1;
        private RadButton btnOk;
        private RadLabel lblStatus;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        void IForm.Show()
        {
            base.Show();
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SuccessForm));
            this.lblInformation = new RadLabel();
            this.btnOk = new RadButton();
            this.lblTitle = new RadLabel();
            this.radLabel2 = new RadLabel();
            this.openFileDialog1 = new OpenFileDialog();
            this.Office2010BlueTheme1 = new Office2010BlueTheme();
            this.lblStatus = new RadLabel();
            ((ISupportInitialize)this.lblInformation).BeginInit();
            ((ISupportInitialize)this.btnOk).BeginInit();
            ((ISupportInitialize)this.lblTitle).BeginInit();
            ((ISupportInitialize)this.radLabel2).BeginInit();
            ((ISupportInitialize)this.lblStatus).BeginInit();
            ((ISupportInitialize)this).BeginInit();
            this.SuspendLayout();
            //
            // lblInformation
            //
            this.lblInformation.AutoSize = false;
            this.lblInformation.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.lblInformation.Location = new Point(170, 33);
            this.lblInformation.Name = "lblInformation";
            this.lblInformation.Size = new Size(475, 141);
            this.lblInformation.TabIndex = 14;
            this.lblInformation.Text = resources.GetString("lblInformation.Text");
            //
            // btnOk
            //
            this.btnOk.Image = Properties.Resources.ok;
            this.btnOk.Location = new Point(275, 180);
            this.btnOk.Name = "btnOk";
            ((RadControl)this.btnOk).Padding = new Padding(5, 0, 0, 0);
            this.btnOk.Size = new Size(110, 30);
            this.btnOk.TabIndex = 14;
            this.btnOk.Text = "&Ok";
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            //
            // lblTitle
            //
            this.lblTitle.Font = new Font("Segoe UI", 14f);
            this.lblTitle.Location = new Point(165, 3);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new Size(107, 29);
            this.lblTitle.TabIndex = 13;
            this.lblTitle.Text = "From Setup";
            //
            // radLabel2
            //
            this.radLabel2.AutoSize = false;
            this.radLabel2.Location = new Point(189, 12);
            this.radLabel2.MaximumSize = new Size(490, 0);
            this.radLabel2.Name = "radLabel2";
            ((RadElement)this.radLabel2.RootElement).MaxSize = new Size(490, 0);
            this.radLabel2.Size = new Size(300, 0);
            this.radLabel2.TabIndex = 9;
            this.radLabel2.Text = resources.GetString("radLabel2.Text");
            //
            // openFileDialog1
            //
            this.openFileDialog1.Filter = "Licentie bestanden|*.lic";
            //
            // lblStatus
            //
            this.lblStatus.BorderVisible = true;
            this.lblStatus.Font = new Font("Segoe UI", 80f);
            this.lblStatus.Location = new Point(0, 13);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new Size(229, 157);
            this.lblStatus.TabIndex = 16;
            this.lblStatus.Text = "\uF0ED    ";
            this.lblStatus.Paint += new PaintEventHandler(this.lblStatus_Paint);
            //
            // SuccessForm
            //
            this.AutoScaleDimensions = new SizeF(6, 13);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(655, 220);
            this.Controls.Add(btnOk);
            this.Controls.Add(lblInformation);
            this.Controls.Add(lblTitle);
            this.Controls.Add(radLabel2);
            this.Controls.Add(lblStatus);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Icon = ((Icon) (resources.GetObject("$this.Icon")));
            this.Name = "SuccessForm";
            //
            //
            //
            this.RootElement.ApplyShapeToControl = true;
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "From Setup";
            ((ISupportInitialize)this.lblInformation).EndInit();
            ((ISupportInitialize)this.btnOk).EndInit();
            ((ISupportInitialize)this.lblTitle).EndInit();
            ((ISupportInitialize)this.radLabel2).EndInit();
            ((ISupportInitialize)this.lblStatus).EndInit();
            ((ISupportInitialize)this).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        event EventHandler ISuccessForm.Closed
        {
            add
            {
                base.Closed += value;
            }

            remove
            {
                base.Closed -= value;
            }
        }
    }
}
