using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NetLicense.Logic.Classes;
using Telerik.WinControls.UI;
using ZalmeVel.Dss.Desktop.Sbr.Services.Signing;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms
{
    /// <summary>
    /// Lets the user pick a licence file. A valid licence (checked by LicenseValidator against LicenseCertificate) is
    /// kept at Constants.LicenseFilePath and closes the form with IsValid set.
    /// </summary>
    public class LicenseForm : RadForm
    {
        private readonly RadLabel _lblStatus = new RadLabel { Location = new Point(12, 50), Size = new Size(440, 40) };

        public LicenseForm()
        {
            Text = "Licentie";
            ClientSize = new Size(464, 140);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            var lblInformation = new RadLabel { Location = new Point(12, 12), Size = new Size(440, 36), Text = "Er is geen geldige licentie gevonden. Kies uw licentie bestand." };
            var btnOpen = new RadButton { Location = new Point(196, 100), Size = new Size(140, 28), Text = "Licentie &kiezen", Image = Properties.Resources.license };
            var btnClose = new RadButton { Location = new Point(342, 100), Size = new Size(110, 28), Text = "&Sluiten", Image = Properties.Resources.cancel };
            btnOpen.Click += btnOpen_Click;
            // Closing here keeps IsValid as it stands, so it is false when no file was picked or
            // the last pick failed.
            btnClose.Click += (s, e) => Close();
            Controls.AddRange(new Control[] { lblInformation, _lblStatus, btnOpen, btnClose });
        }

        /// <summary>
        /// False until a chosen file passes validation. Every pick sets it again, so an invalid
        /// later pick clears an earlier valid one.
        /// </summary>
        public bool IsValid { get; private set; }

        private void btnOpen_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog { Filter = "Licentie bestanden|*.lic", Title = "Selecteer het licentie bestand" })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                // Any exception while reading or checking the file counts as an invalid licence. A
                // damaged or unreadable file only changes the status text.
                try
                {
                    IsValid = LicenseValidator.IsValid(dialog.FileName, Constants.ProductName, LicenseCertificate.Certificate);
                }
                catch (Exception)
                {
                    IsValid = false;
                }

                if (!IsValid)
                {
                    _lblStatus.Text = "Het gekozen bestand is geen geldige licentie.";
                    return;
                }

                // The path may hold %VARIABLE% references, so it is expanded before the folder is
                // made and the file copied.
                string licenseFile = Environment.ExpandEnvironmentVariables(Constants.LicenseFilePath);
                // This does nothing when the folder exists. Without it, the first copy would fail
                // on a missing folder.
                Directory.CreateDirectory(Path.GetDirectoryName(licenseFile));
                // Overwriting lets a new licence replace the one already kept at the same path.
                File.Copy(dialog.FileName, licenseFile, true);
                Close();
            }
        }
    }
}
