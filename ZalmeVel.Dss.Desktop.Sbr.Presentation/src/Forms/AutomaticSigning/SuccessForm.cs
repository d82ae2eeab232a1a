/*
 * Shows a fixed-size result dialog whose title, message and status glyph are filled in by Setup
 * before it is displayed; the OK button hides and closes it, which raises the Closed event that
 * ISuccessForm exposes to callers.
 */
using System;
using System.Windows.Forms;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning.Interfaces;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.UIServices;
using Telerik.WinControls;
using Telerik.WinControls.Themes;
using Telerik.WinControls.UI;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning
{
    /// <summary>
    ///     Class Success
    /// </summary>
    /// <seealso cref="Telerik.WinControls.UI.RadForm" />
    /// <seealso cref="ISuccessForm" />
    public partial class SuccessForm : RadForm, ISuccessForm
    {
        public SuccessForm()
        {
            // The theme name is application-wide, so it affects every Telerik control in the
            // process, not just this form.
            ThemeResolutionService.ApplicationThemeName = "Office2010Blue";
            InitializeComponent();
            // Overrides the CenterParent position the designer sets.
            StartPosition = FormStartPosition.CenterScreen;
        }

        /// <summary>
        ///     Setups the specified title.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="message">The message.</param>
        /// <param name="faLogo">The logo glyph.</param>
        public void Setup(string title, string message, string faLogo)
        {
            Text = title;
            lblTitle.Text = title;
            lblInformation.Text = message;
            // The glyph is followed by padding spaces, as in the designer default.
            lblStatus.Text = faLogo + "   ";
            WindowsManager.Setup(this);
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            Hide();
            Close();
        }

        private void lblStatus_Paint(object sender, PaintEventArgs e)
        {
            FAPainter.Paint(sender, e);
        }
    }
}
