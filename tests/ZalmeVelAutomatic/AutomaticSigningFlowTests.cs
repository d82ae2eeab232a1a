/*
 * Drives the automatic signing flow end to end against the local task-signing service, replacing
 * only the start, certificate choice, message box or service client in the container. Run records
 * each step from the state's change events and starts the controller at Initialize. It then polls
 * conditions from the test thread and, after an optional user action, asks for Shutdown. One test
 * serves real files, confirms the signing question and checks the uploaded signature. The other
 * serves a zip whose entry escapes the folder and expects the Error step.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Windows.Forms;
using System.Xml;
using Ionic.Zip;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using Xunit;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Entities;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Util.Interfaces;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning.Interfaces;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.TaskSigningService;
using ZalmeVel.Dss.Desktop.Sbr.Services.Signing;
using static ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Entities.AutomaticSigningSteps;

namespace ZalmeVelAutomatic
{
    /// <summary>
    /// The automatic flow behind the licence check: the real container, state, controller, forms and
    /// service client; it enters at DownloadDocuments once the (hidden) main form owns the UI thread.
    /// </summary>
    [Collection(nameof(TaskSigningServiceFixture))]
    public class AutomaticSigningFlowTests
    {
        [Fact]
        public void DownloadsSignsAndUploadsASignatureThatVerifies()
        {
            using (var service = new TaskSigningServiceFixture())
            {
                // Both statements get the same minimal XBRL root, which is enough for the flow's
                // XBRL checks.
                var xbrl = "<xbrli:xbrl xmlns:xbrli=\"http://www.xbrl.org/2003/instance\"/>";
                File.WriteAllText(Path.Combine(service.Documents, "jaarrekening.xbrl"), xbrl);
                File.WriteAllText(Path.Combine(service.Documents, "verklaring.xbrl"), xbrl);
                File.WriteAllText(Path.Combine(service.Documents, "bijlage.txt"), "bijlage");
                // info.json maps the two statement kinds to their file names and lists bijlage.txt
                // as an extra file, so three documents go into the signature.
                File.WriteAllText(Path.Combine(service.Documents, "info.json"),
                    "{\"Documents\":{\"KVKSBRA.XBRL\":\"jaarrekening.xbrl\",\"NBA.XBRL\":\"verklaring.xbrl\"},\"ExtraFilesToSign\":[\"bijlage.txt\"]}");
                var certificate = ZalmeVelDesktop.SigningServiceTests.TestSigner(service.Root);
                var resolver = service.Resolver()
                    .Singleton<IMainFormCreatorAndStarter>(r => new StartBehindLicenseCheck())
                    .Singleton<ICertificateSelector>(r => new OneCertificate(certificate))
                    .Transient<ISignatureForm>(r => new ChosenCertificate(certificate.Thumbprint));
                // Waiting for the form as well as the step keeps the click from running before the
                // question form is in Application.OpenForms.
                var steps = Run(resolver, state => state.CurrentStep == SignDocumentsQuestion && OpenForm<SigningFormQuestion>() != null,
                    () =>
                    {
                        // The user confirms the question.
                        var question = OpenForm<SigningFormQuestion>();
                        // Invoke runs the click on the form's own UI thread, because WinForms
                        // controls may only be touched from the thread that created them; "&Ok" is
                        // the button text including its mnemonic ampersand.
                        question.Invoke(new Action(() => question.Controls.OfType<RadButton>().Single(b => b.Text == "&Ok").PerformClick()));
                    },
                    state => state.CurrentStep == Finished);

                // Shutdown comes last because Run calls GoToStep(Shutdown) after the Finished
                // condition is met.
                Assert.Equal(new[] { Initialize, DownloadDocuments, SignDocumentsQuestion, SigningDocuments, UploadDocuments, Finished, Shutdown }, steps);
                // The stored name carries the fixture's ExternalId 34 and UserId 12.
                var signatureFile = Path.Combine(service.Store, "34_12_signature.xml");
                var signature = new XmlDocument();
                signature.Load(signatureFile);
                // Four Reference elements are expected in the XML-DSig namespace; Verifies then
                // checks each file reference against the documents folder.
                Assert.Equal(4, signature.GetElementsByTagName("Reference", SignedXml.XmlDsigNamespaceUrl).Count);
                Assert.True(ZalmeVelDesktop.SigningServiceTests.Verifies(signatureFile, service.Documents, certificate));
            }
        }

        [Fact]
        public void ZipEntryOutsideTheFolderEndsInTheErrorStep()
        {
            using (var service = new TaskSigningServiceFixture())
            {
                // The archive is built in memory with an entry whose relative path climbs out of
                // the extraction folder.
                var zip = new MemoryStream();
                using (var package = new ZipFile())
                {
                    package.AddEntry("../outside.txt", "x");
                    package.Save(zip);
                }
                var messages = new RecordedMessageBox();
                var resolver = service.Resolver()
                    .Singleton<IMainFormCreatorAndStarter>(r => new StartBehindLicenseCheck())
                    .Singleton<IMessageBox>(r => messages)
                    .Singleton<IServiceClientFactory>(r => new ZipServiceFactory(zip.ToArray()));

                // With no user action Run only waits, so Shutdown here is reached by the flow
                // itself after Error, not requested by the test.
                var steps = Run(resolver, state => state.CurrentStep == Shutdown, null, null);

                Assert.Equal(new[] { Initialize, DownloadDocuments, Error, Shutdown }, steps);
                Assert.Contains("outside the extraction folder: ../outside.txt", resolver.Get<IAutomaticSigningState>().Error.Message);
                // The 7 comes from ZipServiceFactory, which returns 7 for every service call
                // except RetrieveDocumentsToSign, so the logged error number shown to the user is
                // 7.
                Assert.Contains("Foutnummer: 7.", messages.Texts.Single());
            }
        }

        /// <summary>
        /// Starts the controller, waits for the first condition, lets the user act, waits for the second,
        /// shuts down and returns the steps taken.
        /// </summary>
        private static AutomaticSigningSteps[] Run(ZalmeVel.Dss.Desktop.Sbr.Presentation.IoC.Resolver resolver,
            Func<IAutomaticSigningState, bool> first, Action userAction, Func<IAutomaticSigningState, bool> second)
        {
            // The state and controller come from the same resolver the replacements were
            // registered in, so the flow runs with them.
            var state = resolver.Get<IAutomaticSigningState>();
            var steps = new List<AutomaticSigningSteps>();
            // Every PropertyChanged adds the current step; the lock is needed because the flow
            // raises events on its own threads while the test thread later copies the list.
            state.PropertyChanged += (s, e) => { lock (steps) steps.Add(state.CurrentStep); };
            var controller = resolver.Get<ISigningUIController>();
            controller.GoToStep(Initialize);
            // WaitFor polls for up to its default 60 seconds and throws TimeoutException if the
            // condition never holds.
            TaskSigningServiceFixture.WaitFor(() => first(state));
            if (userAction != null)
            {
                userAction();
                TaskSigningServiceFixture.WaitFor(() => second(state));
                // Shutdown is requested only after a user action; without one, the caller's first
                // condition must already cover the flow's own shutdown.
                controller.GoToStep(Shutdown);
            }
            // The copy is taken under the same lock so a late event cannot change the list while
            // it is being read.
            lock (steps) return steps.ToArray();
        }

        private static T OpenForm<T>() where T : Form
        {
            // Enumerating Application.OpenForms throws InvalidOperationException if a form opens
            // or closes meanwhile; returning null lets the caller's polling try again.
            try { return Application.OpenForms.OfType<T>().FirstOrDefault(); }
            catch (InvalidOperationException) { return null; }
        }

        /// <summary>The real start, with the first step after the main form taken to DownloadDocuments.</summary>
        private class StartBehindLicenseCheck : IMainFormCreatorAndStarter, ISigningUIController
        {
            /// <summary>
            /// The real controller, kept so that every step request except StepDone passes straight
            /// through to it.
            /// </summary>
            private ISigningUIController _controller;

            public void CreateAndStart(IAutomaticSigningState state, ISigningUIController controller, ref IMainForm mainForm)
            {
                _controller = controller;
                // The real starter receives this object as its controller, so the main form's
                // StepDone calls land here.
                new MainFormCreatorAndStarter().CreateAndStart(state, this, ref mainForm);
            }

            /// <summary>
            /// Each StepDone moves to DownloadDocuments, whatever step the main form finished.
            /// </summary>
            public void StepDone() => _controller.GoToStep(DownloadDocuments);
            public void GoToStep(AutomaticSigningSteps step) => _controller.GoToStep(step);
        }

        private class OneCertificate : ICertificateSelector
        {
            private readonly X509Certificate2 _certificate;
            public OneCertificate(X509Certificate2 certificate) => _certificate = certificate;
            public IList<X509Certificate2> GetCertificates() => new[] { _certificate };
            /// <summary>
            /// Only an exact thumbprint match returns the certificate; anything else gives null,
            /// which also makes IsAvailable false.
            /// </summary>
            public X509Certificate2 GetCertificate(string thumbprint) => thumbprint == _certificate.Thumbprint ? _certificate : null;
            public bool IsAvailable(string thumbprint) => GetCertificate(thumbprint) != null;
        }

        private class ChosenCertificate : ISignatureForm
        {
            public ChosenCertificate(string thumbprint) => Thumbprint = thumbprint;
            /// <summary>
            /// Ready at once with a fixed thumbprint, and Start shows nothing, so signing continues
            /// without a certificate dialog.
            /// </summary>
            public bool IsReady => true;
            public string Thumbprint { get; }
            public void Start() { }
        }

        private class RecordedMessageBox : IMessageBox
        {
            public List<string> Texts { get; } = new List<string>();
            /// <summary>
            /// The short overload funnels into the full one, so every shown text is recorded and
            /// answered with OK.
            /// </summary>
            public DialogResult Show(string dependentFormText) => Show(dependentFormText, null, MessageBoxButtons.OK, RadMessageIcon.Info);
            public DialogResult Show(string dependentFormText, string dependentFormCaption, MessageBoxButtons buttons, RadMessageIcon icon)
            {
                Texts.Add(dependentFormText);
                return DialogResult.OK;
            }
        }

        /// <summary>A task-signing service that serves the given zip and gives every error log id 7.</summary>
        private class ZipServiceFactory : RealProxy, IServiceClientFactory
        {
            private readonly byte[] _zip;

            /// <summary>
            /// Passing the service interface type to RealProxy makes the transparent proxy
            /// implement ITaskSigningService, with every call arriving in Invoke.
            /// </summary>
            public ZipServiceFactory(byte[] zip) : base(typeof(ITaskSigningService)) => _zip = zip;

            public ITaskSigningService BuildTaskSigningService() => (ITaskSigningService)GetTransparentProxy();

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                // Each RetrieveDocumentsToSign call gets a fresh stream over the same zip bytes;
                // every other method answers with a boxed 7.
                var result = call.MethodName == nameof(ITaskSigningService.RetrieveDocumentsToSign) ? new MemoryStream(_zip) : (object)7;
                // The reply has no out arguments and reuses the call's context, so the proxy hands
                // back the result as the method's return value.
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
