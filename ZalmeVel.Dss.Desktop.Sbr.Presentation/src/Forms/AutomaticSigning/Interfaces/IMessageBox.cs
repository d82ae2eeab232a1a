using System.Windows.Forms;
using Telerik.WinControls;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning.Interfaces
{
    public interface IMessageBox
    {
        /// <summary>
        /// Short form; MessageBoxService fills in caption, OK button and info icon.
        /// </summary>
        DialogResult Show(string dependentFormText);
        DialogResult Show(string dependentFormText, string dependentFormCaption, MessageBoxButtons buttons, RadMessageIcon icon);
    }
}
