/*
 * Modal prompt for a numeric PIN. The static Show builds the form, shows it with ShowDialog and
 * returns the typed text only when the dialog ends with OK. Each text change rechecks the input
 * and enables OK only for a non-empty, all-digit value, and holding the mouse on the eye glyph
 * unmasks the input for as long as it is held.
 */
using System;
using System.Windows.Forms;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.UIServices;
using Telerik.WinControls.UI;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning
{
    public partial class TokenInputBox : RadForm
    {
        public TokenInputBox()
        {
            InitializeComponent();

            Shown += this.TokenInputBox_Shown;
            ButtonCancel.Click += ButtonCancel_Click;
            ButtonOk.Click += ButtonOk_Click;

            // Both labels take their glyphs from FontAwesomeStore in place of the designer's
            // placeholder X, and FAPainter draws them at a fixed size.
            ErrorSignLabel.Text = FontAwesomeStore.Error;
            this.faLabel.Text = FontAwesomeStore.EyeSlash;
            faLabel.Paint += (s, e) => FAPainter.Paint(s, e, 20);

            WindowsManager.Setup(this);
        }

        private string ValidationRegex { get; set; }

        private void TokenInputBox_Shown(object sender, EventArgs e)
        {
            // The input has TabStop false, so it is focused explicitly once the form is visible.
            TextBoxInput.SelectionLength = 0;
            TextBoxInput.Focus();
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void ButtonOk_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        public static string Show(
            string Prompt,
            string Title,
            string validationRegex,
            string DefaultResponse = ""
        )
        {
            TokenInputBox frmInputBox = new TokenInputBox();
            // This runs after the constructor's WindowsManager.Setup has chosen CenterScreen, so
            // the dialog ends up centred on its parent.
            frmInputBox.StartPosition = FormStartPosition.CenterParent;
            frmInputBox.LabelQuestion.Text = Prompt;
            frmInputBox.Text = Title;
            frmInputBox.ValidationRegex = validationRegex;
            // Cancel, the Escape key or closing the window all return DefaultResponse, which is an
            // empty string unless the caller passes one.
            DialogResult r = frmInputBox.ShowDialog();
            if (r == DialogResult.OK)
            {
                return frmInputBox.TextBoxInput.Text;
            }

            return DefaultResponse;
        }

        private void TextBoxInput_TextChanged(object sender, EventArgs e)
        {
            // The checks run in order: empty text first, then anything that is not only digits.
            // For example, "12a4" fails the ^[0-9]*$ match and shows the second message, while
            // "0451" enables OK.
            if (String.IsNullOrEmpty(TextBoxInput.Text))
            {
                ButtonOk.Enabled = false;
                ErrorSignLabel.Visible = true;
                ErrorLabel.Visible = true;
                ErrorLabel.Text = "Geef een pincode op";
            }
            else if (
                !System.Text.RegularExpressions.Regex.IsMatch(TextBoxInput.Text, @"^[0-9]*$")
            )
            {
                ButtonOk.Enabled = false;
                ErrorSignLabel.Visible = true;
                ErrorLabel.Visible = true;
                ErrorLabel.Text = "Geef een geldige pincode op";
            }
            else
            {
                ButtonOk.Enabled = true;
                ErrorSignLabel.Visible = false;
                ErrorLabel.Visible = false;
            }
        }

        private void ErrorSignLabel_Paint(object sender, PaintEventArgs e)
        {
            FAPainter.Paint(ErrorSignLabel, e, 18);
        }

        private void radLabel1_MouseDown(object sender, MouseEventArgs e)
        {
            // A zero PasswordChar shows the text in plain form, and MouseUp puts the mask back.
            TextBoxInput.PasswordChar = (char) 0;
            this.faLabel.Text = FontAwesomeStore.Eye;
        }

        private void radLabel1_MouseUp(object sender, MouseEventArgs e)
        {
            TextBoxInput.PasswordChar = '*';
            this.faLabel.Text = FontAwesomeStore.EyeSlash;
        }
    }
}
