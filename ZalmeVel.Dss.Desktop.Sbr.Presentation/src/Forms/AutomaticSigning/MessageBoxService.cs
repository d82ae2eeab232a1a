using System.Windows.Forms;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning.Interfaces;
using ZalmeVel.Dss.Desktop.Sbr.Services.Signing;
using Telerik.WinControls;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning
{
    public class MessageBoxService : IMessageBox
    {
        /// <summary>
        /// Caption is the product name, with a single OK button and the info icon.
        /// </summary>
        public DialogResult Show(string dependentFormText)
        {
            return Show(dependentFormText, Constants.ProductDisplayname, MessageBoxButtons.OK, RadMessageIcon.Info);
        }

        public DialogResult Show(string dependentFormText, string dependentFormCaption, MessageBoxButtons buttons, RadMessageIcon icon)
        {
            // Returns the button the user pressed.
            return RadMessageBox.Show(dependentFormText, dependentFormCaption, buttons, icon);
        }
    }
}
