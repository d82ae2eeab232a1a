/*
 * Announces a newer version. The caller sets Version and DownloadUrl before showing the form. The
 * label and link text are filled in when the form is shown, and clicking the link opens
 * DownloadUrl.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms
{
    /// <summary>Announces a newer version and links to its setup.</summary>
    public class UpdateForm : RadForm
    {
        private readonly RadLabel _lblInformation = new RadLabel { Location = new Point(12, 12), Size = new Size(400, 40) };
        private readonly LinkLabel _lnkDownload = new LinkLabel { Location = new Point(12, 56), Size = new Size(400, 20) };

        public UpdateForm()
        {
            Text = "Nieuwe versie";
            ClientSize = new Size(424, 124);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            var btnClose = new RadButton { Location = new Point(302, 86), Size = new Size(110, 28), Text = "&Sluiten", Image = Properties.Resources.cancel, DialogResult = DialogResult.Cancel };
            // DownloadUrl is read when the link is clicked, not when the handler is attached, so a
            // value assigned after construction is the one that opens.
            _lnkDownload.LinkClicked += (s, e) => Process.Start(DownloadUrl);
            Controls.AddRange(new Control[] { _lblInformation, _lnkDownload, btnClose });
        }

        public string DownloadUrl { get; set; }

        public string Version { get; set; }

        /// <summary>
        /// The text is set here because Version and DownloadUrl are assigned after construction. If
        /// either is still null, interpolation leaves it empty, so the label reads "()" and the
        /// link shows no text.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            _lblInformation.Text = $"Er is een nieuwe versie ({Version}) beschikbaar. U kunt deze downloaden via:";
            _lnkDownload.Text = DownloadUrl;
            base.OnShown(e);
        }
    }
}
