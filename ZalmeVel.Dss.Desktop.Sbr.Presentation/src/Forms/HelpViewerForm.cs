using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms
{
    /// <summary>Shows a help document.</summary>
    public class HelpViewerForm : RadForm
    {
        /// <summary>
        /// Multiline with only a vertical scroll bar, so long lines wrap to the form's width.
        /// </summary>
        private readonly TextBox _txtDocument = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, BackColor = Color.White, Font = new Font("Segoe UI", 10F) };

        public HelpViewerForm()
        {
            Text = "Help";
            // CenterParent only takes effect when the form is shown with an owner, as with
            // ShowDialog.
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(_txtDocument);
        }

        public string Document
        {
            get => _txtDocument.Text;
            set => _txtDocument.Text = value;
        }
    }

    /// <summary>The program's help text.</summary>
    public static class HelpDocumentation
    {
        /// <summary>
        /// CRLF is needed for a Windows TextBox to break lines; each empty string gives a blank
        /// line.
        /// </summary>
        public static string Document => string.Join("\r\n", new[]
        {
            "YouSign Sbr ondertekenen",
            "",
            "Met dit programma ondertekent u de verklaring en waarmerkt u de jaarrekening (beide XBRL bestanden) met uw certificaat.",
            "",
            "Jaarrekening openen / Verklaring openen (tabblad Start): kies het XBRL bestand. Een bestand dat geen XML of geen XBRL is wordt geweigerd.",
            "Een geopend document sluit u via het snelmenu (rechtermuisknop) van de tabbladen.",
            "Ondertekenen: kan zodra beide documenten open zijn. Kies uw certificaat en de plaats van het handtekening bestand.",
            "Licentie (tabblad Instellingen): toont de licentie informatie.",
            "Identiteiten (tabblad Instellingen): toont de certificaten op deze computer.",
        });
    }
}
