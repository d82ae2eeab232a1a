using System;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning.Interfaces;
using ZalmeVel.Dss.Desktop.Sbr.Services.Signing;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms
{
    /// <summary>
    /// Lets the user choose the signing certificate. After closing, IsReady tells whether the user confirmed a
    /// choice and Thumbprint names the certificate.
    /// </summary>
    public class SignatureForm : RadForm, ISignatureForm
    {
        private readonly ICertificateSelector _certificateSelector;
        private readonly ListView _lstCertificates = new ListView { View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false, Location = new Point(12, 36), Size = new Size(520, 180) };

        public SignatureForm(ICertificateSelector certificateSelector)
        {
            _certificateSelector = certificateSelector;
            Text = "Ondertekenen";
            ClientSize = new Size(544, 264);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            _lstCertificates.Columns.Add("Certificaat", 300);
            _lstCertificates.Columns.Add("Geldig tot", 200);
            var lblInformation = new RadLabel { Location = new Point(12, 10), Size = new Size(520, 22), Text = "Kies het certificaat waarmee u wilt ondertekenen." };
            var btnSign = new RadButton { Location = new Point(306, 226), Size = new Size(110, 28), Text = "&Ondertekenen", Image = Properties.Resources.sign };
            var btnCancel = new RadButton { Location = new Point(422, 226), Size = new Size(110, 28), Text = "&Annuleren", Image = Properties.Resources.cancel, DialogResult = DialogResult.Cancel };
            btnSign.Click += btnSign_Click;
            // A double click goes through the same handler as the button, so the same
            // empty-selection check applies.
            _lstCertificates.DoubleClick += btnSign_Click;
            Controls.AddRange(new Control[] { lblInformation, _lstCertificates, btnSign, btnCancel });
            // Enter runs btnSign_Click and does nothing without a selection. Escape closes the
            // form with IsReady false.
            AcceptButton = btnSign;
            CancelButton = btnCancel;
        }

        /// <summary>
        /// True only after btnSign_Click closed the form with a row selected. Cancel, Escape or the
        /// close box leave it false and Thumbprint null.
        /// </summary>
        public bool IsReady { get; private set; }

        public string Thumbprint { get; private set; }

        /// <summary>
        /// Blocks until the form closes. Read IsReady and Thumbprint afterwards.
        /// </summary>
        public void Start()
        {
            ShowDialog();
        }

        /// <summary>
        /// The store is read when the form loads, not when it is built. An empty result leaves the
        /// list empty, and then signing cannot be confirmed.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            foreach (var certificate in _certificateSelector.GetCertificates())
            {
                // The thumbprint is kept in Tag. Two certificates with the same subject look alike
                // in the list and differ only by Tag.
                _lstCertificates.Items.Add(new ListViewItem(new[] { certificate.Subject, certificate.NotAfter.ToShortDateString() }) { Tag = certificate.Thumbprint });
            }
            base.OnLoad(e);
        }

        private void btnSign_Click(object sender, EventArgs e)
        {
            // Without a selection the dialog stays open and nothing is set.
            if (_lstCertificates.SelectedItems.Count == 0)
            {
                return;
            }
            Thumbprint = (string)_lstCertificates.SelectedItems[0].Tag;
            IsReady = true;
            Close();
        }
    }
}
