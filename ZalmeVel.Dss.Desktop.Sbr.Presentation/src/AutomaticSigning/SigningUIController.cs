/*
 * Drives the signing run as a state machine over AutomaticSigningSteps: each call to GoToStep
 * records the new step in the shared state and starts that step's work. Steps advance either
 * through StepDone, which asks StepUtil for the step that follows the current one, or by jumping
 * straight to a step such as Cancelled, Error or Shutdown. Initialize must run first, because it
 * starts the STA thread that builds the main form and stores it in _mainForm. Every later UI
 * action is marshalled onto that form's thread by InvokeOnUI. Long work such as downloading,
 * signing and uploading runs on thread-pool tasks while wait or question forms are shown, and any
 * failure to reach the UI ends the application through FatalError.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Entities;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Tasks;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Util;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Util.Interfaces;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning.Interfaces;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.IoC;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.UIServices;
using ZalmeVel.Dss.Desktop.Sbr.Services.LicenseValidation;
using log4net;
using Telerik.WinControls;
using Application = System.Windows.Forms.Application;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning
{
    /// <summary>
    /// Class that manages the application. It's working as a state machine and decides next steps using State property
    /// </summary>
    public class SigningUIController : ISigningUIController
    {
        /// <summary>
        /// Shared step state, passed on to the main form creator and to the wait and question
        /// forms, which read or watch CurrentStep.
        /// </summary>
        private IAutomaticSigningState State { get; }

        private readonly IEventLogger _logger;
        private readonly IApplicationSettings _settings;
        private readonly IResolver _resolver;
        private readonly IHearthBeatTimer _heartbeatTimer;
        private readonly ISplashForm _splashForm;
        private readonly IZalmeVelLicenseValidator _validator;

        /// <summary>
        /// Set through a ref argument by the main form creator on the UI thread and null until
        /// then, so an InvokeOnUI call before that point ends in FatalError.
        /// </summary>
        private IMainForm _mainForm;

        /// <summary>
        /// Thread on which the main form is created and started; it is set to STA because Windows
        /// Forms controls need a single-threaded apartment.
        /// </summary>
        private Thread UIThread { get; set; }

        /// <summary>
        /// Creates the controller
        /// </summary>
        /// <param name="state">AutomaticSigningState to manage</param>
        public SigningUIController(IAutomaticSigningState state, IEventLogger logger, IApplicationSettings settings, IResolver resolver, IHearthBeatTimer timer, ISplashForm splashForm, IZalmeVelLicenseValidator validator)
        {
            _logger = logger;
            _settings = settings;
            _resolver = resolver;
            _heartbeatTimer = timer;
            _splashForm = splashForm;
            _validator = validator;
            _logger.Debug("--> Application startup");
            State = state;
        }

        /// <summary>
        ///  Goes to the step that follows the current Step
        /// </summary>
        public void StepDone()
        {
            var nextStep = StepUtil.NextStep(State.CurrentStep);

            GoToStep(nextStep);
        }

        /// <summary>
        /// Goes to the step given as parameter
        /// </summary>
        public void GoToStep(AutomaticSigningSteps step)
        {
            // do not leave Error step, except to shut down
            if (State.CurrentStep == AutomaticSigningSteps.Error && step != AutomaticSigningSteps.Shutdown)
            {
                // Example: a StepDone call made while in Error resolves some next step and is
                // dropped here, so the error dialog's Shutdown is the only way out.
                return;
            }
            var previousStep = State.CurrentStep;
            // The step is stored before its work starts, so anything reading CurrentStep,
            // including StepUtil.NextStep in a later StepDone, already sees the new step.
            State.CurrentStep = step;
            _logger.Debug($"Switching from {previousStep} to {step}");

            switch (step)
            {
                case AutomaticSigningSteps.Initialize:
                    _splashForm.ShowAsync();
                    // The main form is built on its own thread so this call returns at once; later
                    // steps depend on _mainForm having been set by then.
                    UIThread = new Thread(() =>
                    {
                        _resolver.Get<IMainFormCreatorAndStarter>().CreateAndStart(State, this, ref _mainForm);
                    });
                    UIThread.SetApartmentState(ApartmentState.STA);
                    UIThread.Name = "UIThread";
                    UIThread.Start();
                    break;
                case AutomaticSigningSteps.CheckForUpdate:
                    // No update check is done here; the step is passed on through a thread-pool
                    // task so the next step does not run on this caller's stack.
                    Task.Run(() => { StepDone(); });
                    break;
                case AutomaticSigningSteps.CheckLicense:

                    // Validation runs synchronously on whichever thread entered this step, and the
                    // splash is hidden whatever the result.
                    var valid = _validator.IsLicenseValid();

                    _splashForm.HideAsync();
                    if (!valid)
                    {
                        // An invalid license stops the automatic chain here: the license form is
                        // shown on the UI thread, and nothing in this method advances further.
                        InvokeOnUI(()=> _resolver.Get<Util.Interfaces.ILicenseUIController>().ShowLicenseForm());
                    }
                    else
                    {
                        Task.Run(() => { StepDone(); });
                    }
                    break;
                case AutomaticSigningSteps.CheckDallanixLicense:
                    InvokeOnUI(() =>
                    {
                        // This runs on the UI thread, so the heartbeat timer is started there, and
                        // the StepDone call inside the delegate makes the next step start on the
                        // UI thread too.
                        _heartbeatTimer.StartHeartBeat();
                        StepDone();
                    });
                    break;

                case AutomaticSigningSteps.DownloadDocuments:
                    InvokeOnUI(() =>
                        {
                            // Invoke waits until the wait form is shown, so it is subscribed to
                            // the state before the retriever starts and can close itself on the
                            // next step change.
                            var window = _resolver.Get<IWaitForm>();
                            window.Init(State, this);
                            window.Setup("Downloaden documenten", "<html><p><strong>Welkom</strong> bij de YouSign Sbr onderteken applicatie. U heeft het onderteken proces gestart en momenteel worden de documenten gedownload.</p><p></p><p>Het downloaden kan enige minuten duren.</p></html>", FontAwesomeStore.Download);
                            window.Show();
                        }
                    );

                    var fileRetriever = new DocumentsToSignRetriever(_resolver);
                    // Retrieval runs on a thread-pool task so the UI thread stays free to paint
                    // the wait form.
                    Task.Run(() => fileRetriever.Start());

                    break;
                case AutomaticSigningSteps.SignDocumentsQuestion:

                    InvokeOnUI(() =>
                    {
                        var SBRForm = _resolver.Get<ISignatureForm>();
                        // The question form is shown only when the signature form reports ready
                        // with a non-empty thumbprint; in every other case the run is cancelled.
                        SBRForm.Start();
                        if (SBRForm.IsReady && !string.IsNullOrEmpty(SBRForm.Thumbprint))
                        {
                            // The chosen certificate's thumbprint is kept in the shared state,
                            // where later steps can read it.
                            State.SuppliedCertificateThumbprint = SBRForm.Thumbprint;

                            var signingForm = new SigningFormQuestion(State, this, _resolver.Get<IFileInfoParser>()) { StartPosition = FormStartPosition.CenterScreen};
                            signingForm.Show();
                        }
                        else
                        {
                            // This nested GoToStep runs on the UI thread, so the InvokeOnUI call
                            // in the Cancelled step runs its dialog directly on that thread.
                            GoToStep(AutomaticSigningSteps.Cancelled);
                        }

                    });

                    break;
                case AutomaticSigningSteps.SigningDocuments:
                     var signer = new ZalmeVelSigner(_resolver, _logger );
                    // No form is opened for this step; the signer runs on a thread-pool task.
                    Task.Run(() => signer.Start());
                    break;
                case AutomaticSigningSteps.UploadDocuments:
                    InvokeOnUI(() =>
                        {
                            var window = _resolver.Get<IWaitForm>();
                            window.Init(State, this);
                            window.Setup("Uploaden documenten", "<html><p>De documenten worden momenteel geupload. Een moment geduld aub.</p></html>", FontAwesomeStore.Upload);
                            window.Show();
                        }
                    );
                    // As with downloading, the wait form is already shown when the uploader starts
                    // on a thread-pool task.
                    var uploader = new FileUploader(_resolver);
                    Task.Run(() => uploader.Start());
                    break;
                case AutomaticSigningSteps.Finished:
                    // show info form
                    InvokeOnUI(() =>
                    {
                        var form = _resolver.Get<ISuccessForm>();
                        form.Setup("Waarmerken en ondertekenen succesvol",
                            "<html><p>Het waarmerken van de publicatiejaarrekening en het ondertekenen van de accountantsverklaring was succesvol.<br/><br/>Klik op OK om dit venster te sluiten</p></html>",
                            FontAwesomeStore.Success);
                        // Closing the success form, by OK or any other way, is what leads to
                        // Shutdown.
                        form.Closed += (s, a) => { GoToStep(AutomaticSigningSteps.Shutdown); };
                        form.Show();

                    });
                    break;
                case AutomaticSigningSteps.Cancelled:
                    _logger.Info("Cancelled");
                    InvokeOnUI(() =>
                    {
                        _resolver.Get<IMessageBox>().Show("Ondertekenen gestopt, klik op ok om de applicatie af te sluiten. U kunt het ondertekenen vanuit het dashboard opnieuw starten");
                        // Shutdown is entered once the message box call returns.
                        GoToStep(AutomaticSigningSteps.Shutdown);
                    });
                    break;
                case AutomaticSigningSteps.Error:
                    _splashForm.HideAsync();
                    // Logs State.Error and shows the error dialog; from here on the guard at the
                    // top lets only Shutdown through.
                    Error();
                    break;
                case AutomaticSigningSteps.Shutdown:
                    // Destroy everything
                    _splashForm.HideAsync();
                    _heartbeatTimer.StopHeartBeat();
                    // Temporary files are cleared before the main form is closed, and InvokeOnUI
                    // waits for the close to finish on the UI thread.
                    _settings.ClearTempDirectory();

                    InvokeOnUI(() => { _mainForm.Close(); });
                    break;
            }
        }

        /// <summary>
        /// Method called when an error is reached
        /// </summary>
        private void Error()
        {
            try
            {
                // Logs the stored exception, or a placeholder exception when none was recorded.
                // The returned id is shown only when it is greater than zero: an id of 42 appears
                // as "Foutnummer: 42", while 0 shows the fallback text.
                var logId = _logger.Error(State.Error ?? new Exception("No error information available"));
                var errorLogId = logId > 0 ? $"{logId}" : "Geen foutnummer beschikbaar";
                var errorMessage = $"Er is een fout opgetreden tijdens het onderteken proces. Start het ondertekenen vanuit het dashboard opnieuw of neem contact op met de servicedesk. Foutnummer: {errorLogId}.";
                InvokeOnUI(() =>
                {
                    _resolver.Get<IMessageBox>().Show(errorMessage, "Fout in applicatie",
                        MessageBoxButtons.OK, RadMessageIcon.Error);
                    GoToStep(AutomaticSigningSteps.Shutdown);
                });
            }
            catch (Exception exception)
            {
                // Reached when logging or building the message fails; InvokeOnUI handles its own
                // failures.
                FatalError(exception);
            }
        }

        /// <summary>
        /// Execute the action given as parameter on UI thread 
        /// </summary>
        private void InvokeOnUI(Action a)
        {
            try
            {
                // Control.Invoke runs the delegate on the main form's thread and waits for it. If
                // _mainForm is null or its handle is not yet created, the exception ends the
                // application through FatalError.
                _mainForm.Invoke(a);
            }
            catch (Exception mainFormException)
            {
                FatalError(mainFormException);
            }
        }

        /// <summary>
        /// Fatal unrecoverable error
        /// </summary>
        private void FatalError(Exception exception)
        {
            // Uses the plain Windows Forms message box, which needs neither the main form nor the
            // resolver, and then exits the application.
            MessageBox.Show($"Fatale fout in YouSign SBR No UI :\n\r{exception.Message}");
            Application.Exit();
        }

    }
}
