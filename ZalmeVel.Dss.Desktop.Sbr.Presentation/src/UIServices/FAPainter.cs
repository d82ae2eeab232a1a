using System.Drawing;
using System.Windows.Forms;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.UIServices
{
    /// <summary>Paints a control's text (FontAwesomeStore glyphs) in the FontAwesome font, over what the control drew.</summary>
    public static class FAPainter
    {
        private const string FontFamilyName = "FontAwesome";

        /// <summary>Paints with the control's font size.</summary>
        public static void Paint(object sender, PaintEventArgs e)
        {
            var control = (Control)sender;
            Paint(control, e, control.Font.Size);
        }

        /// <summary>Paints with the given size in points. Without the font installed the system falls back to a default face.</summary>
        public static void Paint(object sender, PaintEventArgs e, float size)
        {
            var control = (Control)sender;
            using (var font = new Font(FontFamilyName, size))
            using (var background = new SolidBrush(control.BackColor))
            using (var foreground = new SolidBrush(control.ForeColor))
            {
                e.Graphics.FillRectangle(background, control.ClientRectangle);
                e.Graphics.DrawString(control.Text, font, foreground, PointF.Empty);
            }
        }
    }
}
