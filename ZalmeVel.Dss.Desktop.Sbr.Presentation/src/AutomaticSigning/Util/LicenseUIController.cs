/*
 * Shows the license form without blocking and turns its closing into a move of the signing flow: a
 * valid license completes the current step, otherwise the user is asked whether to enter one now.
 * Answering yes keeps the form open; answering no cancels signing.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Forms;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Entities;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Util.Interfaces;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning.Interfaces;
using ZalmeVel.Dss.Desktop.Sbr.Services.LicenseValidation;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Util
{
   internal class LicenseUIController : ILicenseUIController
   {
      private readonly ISigningUIController _signingUIController;
      private readonly IMessageBox _messageBox;
      public LicenseUIController( ISigningUIController signingUIController, IMessageBox messageBox)
      {
         _signingUIController = signingUIController;
         this._messageBox = messageBox;
      }
      public void ShowLicenseForm()
      {
         var licenseForm = new LicenseForm();
         // Closing, not Closed, is handled so the close can be cancelled when the user wants to
         // try again.
         licenseForm.Closing += LicenseFormOnClosed;
         licenseForm.WindowState = FormWindowState.Normal;
         licenseForm.StartPosition = FormStartPosition.CenterScreen;
         licenseForm.Show();
         WindowsManager.Setup(licenseForm);
      }

      private void LicenseFormOnClosed(object sender, CancelEventArgs cancelEventArgs)
      {
         var form = (LicenseForm)sender;
         if (form.IsValid)
         {
            // The controller runs on the thread pool so the form's closing handler returns without
            // waiting for the next step.
            Task.Run(() => _signingUIController.StepDone());
         }
         else if (!form.IsValid)
         {
            if (_messageBox.Show(dependentFormText: "U dient te beschikken over een geldige licentie. Wilt u deze nu opgeven?",
                dependentFormCaption: "Licentie", buttons: MessageBoxButtons.YesNo, icon: Telerik.WinControls.RadMessageIcon.Question) == DialogResult.Yes)
            {
               // Cancelling the close leaves the form open for another license entry, and this
               // handler runs again on the next close.
               cancelEventArgs.Cancel = true;
            }
            else
            {
               Task.Run(() => _signingUIController.GoToStep(AutomaticSigningSteps.Cancelled));
            }
         }
      }
   }
}
