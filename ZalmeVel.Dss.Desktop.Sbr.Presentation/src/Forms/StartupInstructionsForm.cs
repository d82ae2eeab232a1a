/*
 * A white panel holding a single label that fills it and shows numbered Dutch start-up
 * instructions written as Telerik HTML-like markup.
 */
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms
{
    /// <summary>The instructions MainForm shows over its document area while no document is open.</summary>
    public class StartupInstructionsForm : RadPanel
    {
        public StartupInstructionsForm()
        {
            BackColor = Color.White;
            // The text starts with <html>, so RadLabel renders the <b>, <p> and <br/> tags as
            // formatting instead of showing them literally. Dock Fill with 20 padding keeps the
            // text inset whenever the panel is resized.
            Controls.Add(new RadLabel
            {
                Dock = DockStyle.Fill,
                Padding = new Padding(20),
                Font = new Font("Segoe UI", 11F),
                Text = "<html><p><b>Welkom bij YouSign Sbr ondertekenen</b></p><br/>" +
                       "<p>1. Klik op <b>Jaarrekening openen</b> en kies het XBRL bestand van de jaarrekening.</p>" +
                       "<p>2. Klik op <b>Verklaring openen</b> en kies het XBRL bestand van de verklaring.</p>" +
                       "<p>3. Klik op <b>Ondertekenen</b>, kies uw certificaat en sla het handtekening bestand op.</p><br/>" +
                       "<p>Onder <b>Instellingen</b> vindt u uw licentie en de identiteiten (certificaten) op deze computer. Druk op F1 voor hulp.</p></html>"
            });
        }
    }
}
