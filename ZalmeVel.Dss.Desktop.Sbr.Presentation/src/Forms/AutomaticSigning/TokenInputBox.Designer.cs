using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning
{
    public partial class TokenInputBox
    {
        private RadButton ButtonOk;
        internal RadTextBox TextBoxInput;
        internal RadLabel LabelQuestion;
        private RadButton ButtonCancel;
        internal RadLabel ErrorLabel;
        internal RadLabel ErrorSignLabel;
        internal RadLabel faLabel;

        [DebuggerStepThrough()]
        public void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TokenInputBox));
            this.ButtonOk = new RadButton();
            this.ButtonCancel = new RadButton();
            this.TextBoxInput = new RadTextBox();
            this.LabelQuestion = new RadLabel();
            this.ErrorLabel = new RadLabel();
            this.ErrorSignLabel = new RadLabel();
            this.faLabel = new RadLabel();
            ((ISupportInitialize)this.ButtonOk).BeginInit();
            ((ISupportInitialize)this.ButtonCancel).BeginInit();
            ((ISupportInitialize)this.TextBoxInput).BeginInit();
            ((ISupportInitialize)this.LabelQuestion).BeginInit();
            ((ISupportInitialize)this.ErrorLabel).BeginInit();
            ((ISupportInitialize)this.ErrorSignLabel).BeginInit();
            ((ISupportInitialize)this.faLabel).BeginInit();
            ((ISupportInitialize)this).BeginInit();
            this.SuspendLayout();
            // 
            // ButtonOk
            // 
            this.ButtonOk.Location = new System.Drawing.Point(342, 12);
            this.ButtonOk.Name = "ButtonOk";
            this.ButtonOk.Size = new System.Drawing.Size(97, 24);
            this.ButtonOk.TabIndex = 0;
            this.ButtonOk.Text = "Ok";
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.DialogResult = DialogResult.Cancel;
            this.ButtonCancel.Location = new System.Drawing.Point(342, 42);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(97, 24);
            this.ButtonCancel.TabIndex = 1;
            this.ButtonCancel.Text = "Cancel";
            // 
            // TextBoxInput
            // 
            this.TextBoxInput.Font = new Font("Segoe UI", 12.25f);
            this.TextBoxInput.Location = new System.Drawing.Point(13, 72);
            this.TextBoxInput.Name = "TextBoxInput";
            this.TextBoxInput.PasswordChar = '*';
            this.TextBoxInput.Size = new System.Drawing.Size(372, 27);
            this.TextBoxInput.TabIndex = 2;
            this.TextBoxInput.TabStop = false;
            this.TextBoxInput.TextChanged += TextBoxInput_TextChanged;
            // 
            // LabelQuestion
            // 
            this.LabelQuestion.AutoSize = false;
            this.LabelQuestion.Location = new System.Drawing.Point(13, 12);
            this.LabelQuestion.Name = "LabelQuestion";
            this.LabelQuestion.Size = new System.Drawing.Size(323, 54);
            this.LabelQuestion.TabIndex = 3;
            this.LabelQuestion.Text = "text";
            // 
            // ErrorLabel
            // 
            this.ErrorLabel.AutoSize = false;
            this.ErrorLabel.ForeColor = Color.Red;
            this.ErrorLabel.Location = new System.Drawing.Point(37, 105);
            this.ErrorLabel.Name = "ErrorLabel";
            this.ErrorLabel.Size = new System.Drawing.Size(402, 26);
            this.ErrorLabel.TabIndex = 4;
            this.ErrorLabel.Visible = false;
            // 
            // ErrorSignLabel
            // 
            this.ErrorSignLabel.AutoSize = false;
            this.ErrorSignLabel.ForeColor = Color.Red;
            this.ErrorSignLabel.Location = new System.Drawing.Point(11, 103);
            this.ErrorSignLabel.Name = "ErrorSignLabel";
            this.ErrorSignLabel.Size = new System.Drawing.Size(25, 26);
            this.ErrorSignLabel.TabIndex = 5;
            this.ErrorSignLabel.Text = "X";
            this.ErrorSignLabel.Visible = false;
            this.ErrorSignLabel.Paint += ErrorSignLabel_Paint;
            // 
            // radLabel1
            // 
            this.faLabel.AutoSize = false;
            this.faLabel.ForeColor = Color.DodgerBlue;
            this.faLabel.Location = new System.Drawing.Point(391, 73);
            this.faLabel.Name = "radLabel1";
            this.faLabel.Size = new System.Drawing.Size(44, 26);
            this.faLabel.TabIndex = 6;
            this.faLabel.Text = "X";
            this.faLabel.MouseDown += radLabel1_MouseDown;
            this.faLabel.MouseUp += radLabel1_MouseUp;
            // 
            // TokenInputBox
            // 
            this.AcceptButton = this.ButtonOk;
            this.AutoScaleDimensions = new SizeF(6, 13);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.ButtonCancel;
            this.ClientSize = new System.Drawing.Size(451, 129);
            this.Controls.Add(this.faLabel);
            this.Controls.Add(this.ErrorSignLabel);
            this.Controls.Add(this.ErrorLabel);
            this.Controls.Add(this.LabelQuestion);
            this.Controls.Add(this.TextBoxInput);
            this.Controls.Add(this.ButtonCancel);
            this.Controls.Add(this.ButtonOk);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = ((Icon) (resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TokenInputBox";
            // 
            // 
            // 
            this.RootElement.ApplyShapeToControl = true;
            this.Text = "TokenInputBox";
            ((ISupportInitialize)this.ButtonOk).EndInit();
            ((ISupportInitialize)this.ButtonCancel).EndInit();
            ((ISupportInitialize)this.TextBoxInput).EndInit();
            ((ISupportInitialize)this.LabelQuestion).EndInit();
            ((ISupportInitialize)this.ErrorLabel).EndInit();
            ((ISupportInitialize)this.ErrorSignLabel).EndInit();
            ((ISupportInitialize)this.faLabel).EndInit();
            ((ISupportInitialize)this).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
