/*
 * A fixed-size confirmation dialog with one message and one button, which closes the dialog with
 * DialogResult.OK.
 */
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms
{
    /// <summary>Tells the user the signature file has been saved.</summary>
    public class SigningSucceededForm : RadForm
    {
        public SigningSucceededForm()
        {
            Text = "Ondertekenen gelukt";
            ClientSize = new Size(384, 110);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            var lblInformation = new RadLabel { Location = new Point(12, 12), Size = new Size(360, 50), Text = "De documenten zijn ondertekend en het handtekening bestand is opgeslagen." };
            var btnOk = new RadButton { Location = new Point(262, 72), Size = new Size(110, 28), Text = "&Ok", Image = Properties.Resources.ok, DialogResult = DialogResult.OK };
            Controls.AddRange(new Control[] { lblInformation, btnOk });
            // Because btnOk carries DialogResult.OK and is also the AcceptButton, ShowDialog
            // returns OK both when the button is clicked and when Enter is pressed.
            AcceptButton = btnOk;
        }
    }
}
