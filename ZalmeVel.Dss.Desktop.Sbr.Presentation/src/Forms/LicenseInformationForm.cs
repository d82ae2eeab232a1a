using System;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using ZalmeVel.Dss.Desktop.Sbr.Services.Signing;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms
{
    /// <summary>Shows the product, its version and where the licence file is kept.</summary>
    public class LicenseInformationForm : RadForm
    {
        private readonly RadLabel _lblInformation = new RadLabel { Location = new Point(12, 12), Size = new Size(440, 80) };

        public LicenseInformationForm()
        {
            Text = "Licentie informatie";
            ClientSize = new Size(464, 136);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            var btnOk = new RadButton { Location = new Point(342, 98), Size = new Size(110, 28), Text = "&Ok", Image = Properties.Resources.ok, DialogResult = DialogResult.OK };
            Controls.AddRange(new Control[] { _lblInformation, btnOk });
        }

        /// <summary>
        /// The text is built when the form is shown. The html tags make RadLabel show two
        /// paragraphs.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            // ProductVersion is the form's own property, taken from the assembly that holds this
            // form. The path is expanded the same way LicenseForm expands it when it stores the
            // file.
            _lblInformation.Text = $"<html><p>{Constants.ProductDisplayname} versie {ProductVersion}</p><p>Licentie bestand: {Environment.ExpandEnvironmentVariables(Constants.LicenseFilePath)}</p></html>";
            base.OnShown(e);
        }
    }
}
