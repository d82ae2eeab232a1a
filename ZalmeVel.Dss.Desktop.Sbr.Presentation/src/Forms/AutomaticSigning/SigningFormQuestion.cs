/*
 * Shows a themed confirmation dialog for the automatic signing flow. The constructor parses the
 * extracted documents path and builds an HTML list of the file to seal, any extra files and the
 * file to sign. Ok moves the shared controller forward. With remote signing, the user is first
 * asked for a PIN, which is stored in State. Cancel and window close both ask for confirmation
 * before sending the controller to the Cancelled step. Code paths that close the form on purpose
 * first detach the FormClosing handler so the question is not asked twice.
 */
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Entities;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Util.Interfaces;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning.Interfaces;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.Properties;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.UIServices;
using ZalmeVel.Dss.Desktop.Sbr.Services.Signing;
using System.Linq;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.Themes;
using Telerik.WinControls.UI;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning
{
    /// <summary>
    /// Confirmation dialog before sealing the annual accounts and signing the auditor's report.
    /// Confirming hands control to the controller's next step. Cancelling, or closing, sends it to
    /// the Cancelled step.
    /// </summary>
    public class SigningFormQuestion : RadForm
    {
        /// <summary>
        /// State is shared with the controller. It is read for the documents path and startup
        /// arguments, and written with the supplied PIN.
        /// </summary>
        private IAutomaticSigningState State { get; }
        private ISigningUIController Controller { get; }
        private RadLabel lblInformation;
        private RadLabel lblTitle;
        private RadLabel radLabel2;
        private OpenFileDialog openFileDialog1;
        private Office2010BlueTheme Office2010BlueTheme1;
        private RadButton btnCancel;
        private IContainer components;
        private RadButton btnOk;
        private RadLabel lblStatus;
        private RadButton btnHelp;

        public SigningFormQuestion(IAutomaticSigningState state, ISigningUIController controller, IFileInfoParser parser)
        {
            State = state;
            Controller = controller;
            // This static setting changes the theme for the whole application, not just this form.
            // It is set before the controls are created.
            ThemeResolutionService.ApplicationThemeName = "Office2010Blue";
            // This must run before the message is built, because lblInformation is created here
            // and is null until then.
            InitializeComponent();

            var documentsToSignPath = State.ExtractedDocumentsToSignPath;
            // The parsed result provides Documents, which are looked up by Key and shown by Value,
            // and ExtraFilesToSign.
            var documentsToSign = parser.Parse(documentsToSignPath);

            var documentMessage = "";
            // First throws if no entry has the key "KVKSBRA.XBRL". The "NBA.XBRL" lookup below
            // behaves the same way, so the parsed list must hold both.
            var document = documentsToSign.Documents.First(d => d.Key == "KVKSBRA.XBRL");
            // If the entry's Value is "a.xbrl", this adds one list item reading "a.xbrl" under the
            // sealing sentence.
            documentMessage += string.Format("De volgende publicatiejaarrekening zal door u worden gewaarmerkt:<ul><li>{0}</li></ul>", document.Value);

            if (documentsToSign.ExtraFilesToSign.Any())
            {
                documentMessage += "<br/><br/>Met de volgende extra bestanden:";
                // ToList forces the lazy Select to run. Without it, no extra file would be
                // appended to the message.
                documentsToSign.ExtraFilesToSign.Select(d => (documentMessage += string.Format("<ul><li>{0}</li></ul>", d))).ToList();

                // The form grows by a fixed 150 pixels, however many extra files are listed.
                Height += 150;
            }

            document = documentsToSign.Documents.First(d => d.Key == "NBA.XBRL");
            documentMessage += string.Format("<br/><br/>De volgende accountantsverklaring zal door u worden ondertekend:<ul><li>{0}</li></ul>", document.Value);

            // The constructed HTML replaces the "{documents}" placeholder. The label's designer
            // text is overwritten here.
            lblInformation.Text = "<html><p><p>{documents}</p><br/><p>Klik op Ok om het waarmerken en ondertekenen uit te voeren.</p></html>".Replace("{documents}", documentMessage);
            WindowsManager.Setup(this);

            // The handler is attached last. From here on, every close attempt asks for
            // confirmation unless the handler has been detached.
            FormClosing += SigningFormQuestion_FormClosing;
        }

        /// <summary>
        /// Runs on every close attempt. Any answer other than Yes cancels the close and keeps the
        /// dialog open.
        /// </summary>
        private void SigningFormQuestion_FormClosing(object sender, FormClosingEventArgs e)
        {
            DialogResult choice;
            using (new UIServices.CenterFormDialogs(this))
            {
                choice = RadMessageBox.Show(this,
                    "Weet u zeker dat u het onderteken wilt afbreken. " +
                    "U kan het onderteken proces altijd opnieuw starten vanaf het dashboard.",
                    "Annuleren", MessageBoxButtons.YesNo, RadMessageIcon.Error);
            }

            // Answering No, or dismissing the message box without Yes, leaves the form open.
            if (choice != DialogResult.Yes)
            {
                e.Cancel = true;
                return;
            }

            // The form is hidden before the step changes, so it is not visible during the
            // Cancelled step.
            Hide();
            Controller.GoToStep(AutomaticSigningSteps.Cancelled);
            Close();
        }

        /// <summary>
        /// This asks the same question as the close handler. On Yes it detaches that handler so
        /// Close neither asks again nor moves to Cancelled a second time.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            using (new UIServices.CenterFormDialogs(this))
            {
                var choice = RadMessageBox.Show(this, "Weet u zeker dat u het onderteken wilt afbreken. U kan het onderteken proces altijd opnieuw starten vanaf het dashboard.",
                    "Annuleren", MessageBoxButtons.YesNo, RadMessageIcon.Error);

                if (choice != DialogResult.Yes)
                {
                    return;
                }
            }

            Hide();
            Controller.GoToStep(AutomaticSigningSteps.Cancelled);
            FormClosing -= SigningFormQuestion_FormClosing;
            Close();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Remote signing needs a PIN. This form is closed, not only hidden, before the
            // controller moves on.
            if (State.StartupArguments.DallanixDSSRequested())
            {
                Hide();
                var enteredPincode = TokenInputBox.Show("Voor het ondertekenen met Dallanix moet u een pincode opgeven om uw identiteit te bewijzen", "Pincode opgeven", string.Empty, "");
                // Detached so the programmatic Close below does not trigger the cancel
                // confirmation.
                FormClosing -= SigningFormQuestion_FormClosing;
                Close();

                // A null or empty PIN counts as a cancel, and nothing is stored in State.
                if (string.IsNullOrEmpty(enteredPincode))
                {
                    Controller.GoToStep(AutomaticSigningSteps.Cancelled);
                    return;
                }

                // The PIN is stored before StepDone so the following step can read it from State.
                State.SuppliedPincode = enteredPincode;
                Controller.StepDone();
                return;
            }

            // Without remote signing, the form is only hidden here, not closed.
            Hide();
            // The form stays hidden but is not closed or disposed, and its FormClosing handler
            // stays attached.
            Controller.StepDone();
        }

        /// <summary>
        /// Painting of the large status glyph label is handed to FAPainter.
        /// </summary>
        private void lblStatus_Paint(object sender, PaintEventArgs e)
        {
            FAPainter.Paint(sender, e);
        }

        /// <summary>
        /// btnHelp is created with Visible set to false, so this handler runs only if the button is
        /// made visible. The info form is shown modelessly.
        /// </summary>
        private void btnHelp_Click(object sender, EventArgs e)
        {
            var info = new SuccessForm();
            info.Setup(Constants.ProductDisplayname + " informatie", string.Format("<html><p>{0} maakt gebruik van het onderteken beleid zoals opgesteld door het NBA<br/><br/>{1} maakt gebruik van de OpenSBR / SBRAssurance oplossing (licentie beschikbaar op https://github.com/OpenSBR/SBRAssurance/blob/master/LICENSE)<br/><br/><br/>Klik op OK om dit venster te sluiten</p></html>", Constants.ProductDisplayname, Constants.ProductDisplayname), FontAwesomeStore.Question);
            info.Show();
        }

        /// <summary>
        /// components is disposed only when disposing is true, and only if it was created.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. btnOk and btnCancel sit at y 175 and are anchored to the bottom.
        /// lblInformation, at height 136, is anchored on all four sides. When the constructor adds
        /// 150 to Height, the buttons move down by 150 and the label grows to about 286. The
        /// label's placeholder text is replaced in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(SigningFormQuestion));
            lblInformation = new RadLabel();
            btnOk = new RadButton();
            lblTitle = new RadLabel();
            radLabel2 = new RadLabel();
            openFileDialog1 = new OpenFileDialog();
            Office2010BlueTheme1 = new Office2010BlueTheme();
            lblStatus = new RadLabel();
            btnCancel = new RadButton();
            btnHelp = new RadButton();
            ((ISupportInitialize)lblInformation).BeginInit();
            ((ISupportInitialize)btnOk).BeginInit();
            ((ISupportInitialize)lblTitle).BeginInit();
            ((ISupportInitialize)radLabel2).BeginInit();
            ((ISupportInitialize)lblStatus).BeginInit();
            ((ISupportInitialize)btnCancel).BeginInit();
            ((ISupportInitialize)btnHelp).BeginInit();
            ((ISupportInitialize)this).BeginInit();
            SuspendLayout();

            lblInformation.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lblInformation.AutoSize = false;
            lblInformation.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblInformation.Location = new Point(170, 33);
            lblInformation.Name = "lblInformation";
            lblInformation.Size = new Size(475, 136);
            lblInformation.TabIndex = 14;
            lblInformation.Text = "zie constructor";

            btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOk.Image = Resources.ok;
            btnOk.Location = new Point(416, 175);
            btnOk.Name = "btnOk";
            btnOk.Padding = new Padding(5, 0, 0, 0);
            btnOk.Size = new Size(110, 30);
            btnOk.TabIndex = 14;
            btnOk.Text = "&Ok";
            btnOk.Click += btnOk_Click;

            lblTitle.Font = new Font("Segoe UI", 14F);
            lblTitle.Location = new Point(165, 3);
            lblTitle.Name = "lblTitle";
            lblTitle.Size = new Size(294, 32);
            lblTitle.TabIndex = 13;
            lblTitle.Text = "Waarmerken en ondertekenen";

            radLabel2.AutoSize = false;
            radLabel2.Location = new Point(189, 12);
            radLabel2.MaximumSize = new Size(490, 0);
            radLabel2.Name = "radLabel2";
            radLabel2.RootElement.MaxSize = new Size(490, 0);
            radLabel2.Size = new Size(300, 0);
            radLabel2.TabIndex = 9;
            radLabel2.Text = resources.GetString("radLabel2.Text");

            openFileDialog1.Filter = "Licentie bestanden|*.lic";

            lblStatus.BorderVisible = true;
            lblStatus.Font = new Font("Segoe UI", 80F);
            lblStatus.Location = new Point(0, 13);
            lblStatus.Name = "lblStatus";
            lblStatus.Size = new Size(253, 173);
            lblStatus.TabIndex = 15;
            lblStatus.Text = "\uF046    ";
            lblStatus.Paint += lblStatus_Paint;

            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            btnCancel.Image = Resources.cancel;
            btnCancel.Location = new Point(535, 175);
            btnCancel.Name = "btnCancel";
            btnCancel.Padding = new Padding(5, 0, 0, 0);
            btnCancel.Size = new Size(110, 30);
            btnCancel.TabIndex = 12;
            btnCancel.Text = "&Annuleren";
            btnCancel.Click += btnCancel_Click;

            btnHelp.DisplayStyle = DisplayStyle.Image;
            btnHelp.Image = Resources.ok;
            btnHelp.Location = new Point(640, 3);
            btnHelp.Name = "btnHelp";
            btnHelp.Padding = new Padding(5, 0, 0, 0);
            btnHelp.Size = new Size(18, 24);
            btnHelp.TabIndex = 15;
            btnHelp.Text = "?";
            btnHelp.Visible = false;
            btnHelp.Click += btnHelp_Click;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(655, 210);
            Controls.Add(btnOk);
            Controls.Add(btnHelp);
            Controls.Add(lblTitle);
            Controls.Add(radLabel2);
            Controls.Add(btnCancel);
            Controls.Add(lblInformation);
            Controls.Add(lblStatus);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            HelpButton = true;
            Name = "SigningFormQuestion";
            RootElement.ApplyShapeToControl = true;
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Waarmerken en ondertekenen";
            ((ISupportInitialize)lblInformation).EndInit();
            ((ISupportInitialize)btnOk).EndInit();
            ((ISupportInitialize)lblTitle).EndInit();
            ((ISupportInitialize)radLabel2).EndInit();
            ((ISupportInitialize)lblStatus).EndInit();
            ((ISupportInitialize)btnCancel).EndInit();
            ((ISupportInitialize)btnHelp).EndInit();
            ((ISupportInitialize)this).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
