/*
 * Shows a titled waiting window with an animated bar while a long step runs, and closes it as soon
 * as the shared state moves to another step. A caller calls Init to attach the state and
 * controller, then Setup to fill in the title, message and icon glyph, and then Show. The cancel
 * button asks for confirmation and sends the controller to Cancelled. The hidden Ok and Error
 * buttons advance or fail the run.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Entities;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning.Interfaces;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.UIServices;
using Telerik.WinControls;
using Telerik.WinControls.Enumerations;
using Telerik.WinControls.UI;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning
{
    /// <summary>
    ///     Shows a waiting indicator while a signing step is in progress
    /// </summary>
    public partial class WaitForm : RadForm, IWaitForm
    {
        private IAutomaticSigningState State { get; set; }
        private ISigningUIController Controller { get; set; }

        /// <summary>
        ///     Sole constructor
        /// </summary>
        public WaitForm()
        {
            // The theme name is static and application-wide; it is set before InitializeComponent
            // so the controls pick it up as they are built.
            ThemeResolutionService.ApplicationThemeName = "Office2010Blue";
            InitializeComponent();
            radWaitingBar1.StartWaiting();
            // Replaces the designer's CenterParent setting.
            StartPosition = FormStartPosition.CenterScreen;
        }

        public void Init(IAutomaticSigningState state, ISigningUIController controller)
        {
            State = state;
            Controller = controller;
            // The buttons call Controller, so Init must run before the form is shown.
            State.PropertyChanged += HandleStateChanges;
        }

        public void Setup(string title, string message, string faLogo)
        {

            Text = title;
            lblTitle.Text = title;
            lblInformation.Text = message;
            // The glyph string is drawn through FAPainter whenever lblStatus paints.
            lblStatus.Text = faLogo + "   "; 
            WindowsManager.Setup(this);
        }

        public void SetWaitType(WaitingBarStyles style)
        {
            radWaitingBar1.WaitingStyle = style;
        }

        private void HandleStateChanges(object sender, PropertyChangedEventArgs e)
        {
            // Any change of CurrentStep closes the form, whichever step is entered.
            if (e.PropertyName != "CurrentStep") return;
            Action close = () =>
            {
                // Unsubscribing first keeps the closed form from reacting to later step changes.
                State.PropertyChanged -= HandleStateChanges;
                Hide();
                Close();
            };
            // The state may change on a thread-pool task, so closing is marshalled to the form's
            // thread.
            if (InvokeRequired)
                Invoke(close);
            else
                close();
        }



        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult dialogResult;
            using (new CenterFormDialogs(this))
            {
                dialogResult = RadMessageBox.Show(this,
                    "Weet u zeker dat u het onderteken wilt afbreken. U kan het onderteken proces altijd opnieuw starten vanaf het dashboard.",
                    "Annuleren", MessageBoxButtons.YesNo, RadMessageIcon.Error);
            }

            if (dialogResult == DialogResult.Yes)
            {
                // The form is hidden before the controller switches to Cancelled, and that step
                // change may close it through HandleStateChanges before Close runs here.
                Hide();
                Controller.GoToStep(AutomaticSigningSteps.Cancelled);
                Close();
            }
        }

        private void btnError_Click(object sender, EventArgs e)
        {

            Hide();

            Controller.GoToStep(AutomaticSigningSteps.Error);
            Close();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            Hide();
            Controller.StepDone();
            Close();
        }

        private void lblStatus_Paint(object sender, PaintEventArgs e)
        {
            FAPainter.Paint(sender, e);
        }

    }
}
