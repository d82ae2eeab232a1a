using System;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using ZalmeVel.Dss.Desktop.Sbr.Services.Signing;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms
{
    /// <summary>Lists the identities (certificates of the current user's personal store) that can sign.</summary>
    public class IdentitiesForm : RadForm
    {
        private readonly ListView _lstIdentities = new ListView { View = View.Details, FullRowSelect = true, Location = new Point(12, 12), Size = new Size(640, 240) };

        public IdentitiesForm()
        {
            Text = "Identiteiten";
            ClientSize = new Size(664, 300);
            StartPosition = FormStartPosition.CenterParent;
            _lstIdentities.Columns.Add("Naam", 240);
            _lstIdentities.Columns.Add("Uitgever", 200);
            _lstIdentities.Columns.Add("Geldig tot", 80);
            _lstIdentities.Columns.Add("Vingerafdruk", 300);
            // DialogResult OK closes the form when shown as a dialog, without a click handler.
            var btnOk = new RadButton { Location = new Point(542, 262), Size = new Size(110, 28), Text = "&Ok", Image = Properties.Resources.ok, DialogResult = DialogResult.OK };
            Controls.AddRange(new Control[] { _lstIdentities, btnOk });
        }

        protected override void OnShown(EventArgs e)
        {
            // Cleared first so the list holds only the certificates read now.
            _lstIdentities.Items.Clear();
            foreach (var certificate in new CertificateSelector().GetCertificates())
            {
                // Cells must follow the column order set in the constructor: subject name, issuer
                // name (forIssuer true), expiry date in the current culture's short format,
                // thumbprint.
                _lstIdentities.Items.Add(new ListViewItem(new[] { certificate.GetNameInfo(System.Security.Cryptography.X509Certificates.X509NameType.SimpleName, false),
                    certificate.GetNameInfo(System.Security.Cryptography.X509Certificates.X509NameType.SimpleName, true), certificate.NotAfter.ToShortDateString(), certificate.Thumbprint }));
            }
            base.OnShown(e);
        }
    }
}
