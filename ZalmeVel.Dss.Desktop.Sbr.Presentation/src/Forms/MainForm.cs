/*
 * A ribbon main window loads two XBRL files, a financial statement and a statement, checks each
 * one, shows them in browser tabs, and signs them together with a certificate the user picks. Both
 * page tabs start collapsed and become visible as files load; the sign button is enabled only
 * while both are visible. Signing runs on a task: it waits for the certificate, then switches back
 * to the UI thread to write the signature file. When the form is shown, the license is checked,
 * and two extra threads check for license revocation and for a newer version; both can end the
 * process or open dialogs through Invoke.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning.Interfaces;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.Properties;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.UIServices;
using ZalmeVel.Dss.Desktop.Sbr.Services.LicenseValidation;
using ZalmeVel.Dss.Desktop.Sbr.Services.Signing;
using ZalmeVel.Dss.Desktop.Sbr.Shared.SbrSignaturePolicy;
using NetLicense.Logic.Classes;
using Telerik.WinControls;
using Telerik.WinControls.Themes;
using Telerik.WinControls.UI;
using Constants = ZalmeVel.Dss.Desktop.Sbr.Services.Signing.Constants;
using Timer = System.Timers.Timer;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms
{
    public partial class MainForm : RadRibbonForm, IMainForm
    {
        /// <summary>
        /// File checks run in this order: first that the file is well-formed XML, then the basic
        /// XBRL check.
        /// </summary>
        private readonly IBasicValidator _xmlWellFormedValidator = new XmlWellFormedValidator();
        private readonly IBasicValidator _xbrlBasicValidator = new XbrlBasicValidator();
        /// <summary>
        /// Finds certificates by thumbprint when signing. The selector inside the signature form is
        /// built with AllowEverythingValidator instead.
        /// </summary>
        private readonly ICertificateSelector _certificateSelector = new CertificateSelector();

        private readonly ISbbLicenseInitiator
            _sbbLicenseInitiator = new SbbLicenseInitiator();

        private readonly ISettingsReader _settingsReader = new SettingsReader();
        private readonly IdentitiesForm _identitiesForm = new IdentitiesForm();
        private readonly LicenseInformationForm _licenseInformationForm = new LicenseInformationForm();
        private readonly StartupInstructionsForm _startupInstructionsForm = new StartupInstructionsForm();
        private readonly SigningSucceededForm _signingSucceededForm = new SigningSucceededForm();
        private readonly UpdateForm _updateForm = new UpdateForm();
        /// <summary>
        /// Replaced by a new instance on every sign click. Sign reads IsReady and Thumbprint from
        /// whichever instance the field holds when it runs.
        /// </summary>
        private SignatureForm _signatureForm = new SignatureForm(new CertificateSelector(new AllowEverythingValidator()));

        /// <summary>
        /// Only other code can set this; when true, MainForm_Shown skips the startup instructions,
        /// the license checks and the update check.
        /// </summary>
        public bool HeadLess { private get; set; }

        /// <summary>
        /// Main form constructor
        /// </summary>
        public MainForm()
        {
            #region ThemeResolutionService
            // Sets the application-wide theme to the same theme as the Office2010BlueTheme
            // component that InitializeComponent creates.
            ThemeResolutionService.ApplicationThemeName = "Office2010Blue";
            #endregion

            InitializeComponent();
        }

        /// <summary>
        /// Hides the startup instructions form
        /// </summary>
        private void HideStartupInstructionsForm()
        {
            _startupInstructionsForm.Hide();
        }

        /// <summary>
        /// Shows the startup instruction form
        /// </summary>
        private void ShowStartupInstructionsForm()
        {
            // only show if no documents are opened
            if (pgvDocuments.Pages.Any(p => p.Item.Visibility == ElementVisibility.Visible))
            {
                // Any visible page tab means a document is open, so the instructions stay hidden.
                return;
            }

            // should only be shown when the settings allows it
            string showStartUp = _settingsReader.GetSetting("ShowStartUp");
            // A missing or empty setting counts as true. "True" or "TRUE" shows the form, while
            // "false" or "no" skips it.
            if (!string.IsNullOrEmpty(showStartUp) && !showStartUp.ToLower().Equals(bool.TrueString.ToLower()))
            {
                return;
            }

            // size it relative to the mainform
            _startupInstructionsForm.Left = 0;
            // 162 is the ribbon bar height set in InitializeComponent, so the form fills the area
            // below the ribbon. A 965x748 window gives a 965x586 panel.
            _startupInstructionsForm.Top = 162;
            _startupInstructionsForm.Width = Width;
            _startupInstructionsForm.Height = Height - 162;
            // A Form added as a child control needs TopLevel off. That must be set before this,
            // because Controls.Add throws for a top-level form.
            _startupInstructionsForm.Visible = true;

            // make it look like a panel and not a form
            _startupInstructionsForm.Text = string.Empty;
            _startupInstructionsForm.PanelElement.PanelBorder.Visibility = ElementVisibility.Collapsed;

            // add to mainform, show it as "top" item
            if (!Controls.Contains(_startupInstructionsForm))
            {
                // Runs again from PageRemoving and Shown, so the check stops the form from being
                // added twice.
                Controls.Add(_startupInstructionsForm);
            }
            _startupInstructionsForm.BringToFront();
        }

        /// <summary>
        /// Initializes the application
        /// </summary>
        private void Initialize()
        {
            // Runs from Load, before Shown, so the page tabs are already collapsed when the
            // startup instructions check for visible pages.
            InitGui();

            SetHelpButton();

            _sbbLicenseInitiator.Init();
        }

        /// <summary>
        /// Sets the help button in the main form
        /// </summary>
        private void SetHelpButton()
        {
            radRibbonBar1.HelpButton.Click += HelpButtonOnClick;
            // The handler is attached but the button is hidden, so help stays reachable through F1
            // in ProcessCmdKey.
            radRibbonBar1.HelpButton.Visibility = ElementVisibility.Hidden;
        }

        /// <summary>
        /// Init the gui
        /// </summary>
        private void InitGui()
        {
            // hide tab pages
            pgvDocuments.Pages[0].Item.Visibility = ElementVisibility.Collapsed;
            // Pages[0] is the financial statement page and Pages[1] is the statement page, in the
            // order the designer added them. Both tabs stay collapsed until a file loads.
            pgvDocuments.Pages[1].Item.Visibility = ElementVisibility.Collapsed;
            pgvDocuments.Pages[0].Hide();
            pgvDocuments.Pages[1].Hide();

            // remove application button
            radRibbonBar1.RibbonBarElement.ApplicationButtonElement.Visibility = ElementVisibility.Collapsed;

            // show startup instructions
            ShowStartupInstructionsForm();
        }

        private void ValidateLicense()
        {
            try
            {
                // The license file path is expanded for environment variables before the check. A
                // false result and any exception both lead to the license form.
                if (!LicenseValidator.IsValid(Environment.ExpandEnvironmentVariables(Services.Signing.Constants.LicenseFilePath), Services.Signing.Constants.ProductName, Services.Signing.LicenseCertificate.Certificate))
                {
                    ShowLicenseForm();
                }
            }
            catch(Exception)
            {
                ShowLicenseForm();
            }
        }

        private void ShowLicenseForm()
        {
            LicenseForm licenseForm = new LicenseForm();
            // Hooks Closing, not Closed, so the handler can cancel the close and keep the dialog
            // open.
            licenseForm.Closing += LicenseFormOnClosed;
            licenseForm.ShowDialog();
        }

        private void LicenseFormOnClosed(object sender, CancelEventArgs cancelEventArgs)
        {
            if (!((LicenseForm) sender).IsValid)
            {
                // When the user says Yes, the close is cancelled and the license form stays up for
                // another try. Otherwise the process exits with code 0 after a notice.
                if (RadMessageBox.Show("U dient te beschikken over een geldige licentie. Wilt u deze nu opgeven?", "Licentie", MessageBoxButtons.YesNo, RadMessageIcon.Question) == DialogResult.Yes)
                {
                    cancelEventArgs.Cancel = true;
                    return;
                }
                RadMessageBox.Show("De applicatie zal worden afgesloten", "Applicatie", MessageBoxButtons.OK, RadMessageIcon.Info);
                Environment.Exit(0);
            }
        }
        
        /// <summary>
        /// Open financial statement button
        /// </summary>
        private void btnOpenFinancialStatement_Click(object sender, EventArgs e)
        {
            // Cancelling the file dialog leaves the current page and loading state as they were.
            if (openFinancialStatementDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            ShowLoading("Bezig met het openen van de jaarrekening");
            // ShowLoading only posts its UI changes with BeginInvoke. Pumping messages here lets
            // the waiting bar appear before the validators block the UI thread.
            Application.DoEvents();

            // Each failed check shows an error and calls HideLoading before returning, so the
            // ribbon groups and pages are enabled again.
            if (!_xmlWellFormedValidator.IsValid(openFinancialStatementDialog.FileName))
            {
                RadMessageBox.Show(
                    this,
                    "Het opgegeven jaarrekening bestand is ongeldig",
                    "Ongeldige bestandsindeling",
                    MessageBoxButtons.OK,
                    RadMessageIcon.Error);
                HideLoading();
                return;
            }

            if (!_xbrlBasicValidator.IsValid(openFinancialStatementDialog.FileName))
            {
                RadMessageBox.Show(
                    this,
                    "Het opgegeven jaarrekening bestand is geen XBRL bestand",
                    "Ongeldige bestandsindeling",
                    MessageBoxButtons.OK,
                    RadMessageIcon.Error);
                HideLoading();
                return;
            }

            // Makes the tab visible before navigating, which can also enable the sign button when
            // the statement is already open.
            UpdatePageview(pgFinancialStatement);

            brwFinancialStatement.Navigate(openFinancialStatementDialog.FileName);
            // Forces a full reload, so reopening the same path shows the file's current content.
            brwFinancialStatement.Refresh(WebBrowserRefreshOption.Completely);

            HideLoading();
        }

        /// <summary>
        /// Open statement button
        /// </summary>
        private void btnOpenStatement_Click(object sender, EventArgs e)
        {
            if (openStatementDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            ShowLoading("Bezig met het openen van de verklaring");
            Application.DoEvents();

            // Runs the same two checks in the same order as the financial statement handler, with
            // statement-specific messages.
            if (!_xmlWellFormedValidator.IsValid(openStatementDialog.FileName))
            {
                RadMessageBox.Show(
                    this,
                    "Het opgegeven verklaring bestand is ongeldig",
                    "Ongeldige bestandsindeling",
                    MessageBoxButtons.OK,
                    RadMessageIcon.Error);
                HideLoading();
                return;
            }

            if (!_xbrlBasicValidator.IsValid(openStatementDialog.FileName))
            {
                RadMessageBox.Show(
                    this,
                    "Het opgegeven verklaring bestand is geen XBRL bestand",
                    "Ongeldige bestandsindeling",
                    MessageBoxButtons.OK,
                    RadMessageIcon.Error);
                HideLoading();
                return;
            }

            UpdatePageview(pgStatement);

            brwStatement.Navigate(openStatementDialog.FileName);
            brwStatement.Refresh(WebBrowserRefreshOption.Completely);

            HideLoading();
        }

        /// <summary>
        /// Updates the page view
        /// </summary>
        private void UpdatePageview(RadPageViewPage radPageViewPage)
        {
            // Finds the page in the view's collection by Name, which must match the designer page
            // name.
            pgvDocuments.Pages[radPageViewPage.Name].Item.Visibility = ElementVisibility.Visible;
            pgvDocuments.Pages[radPageViewPage.Name].Show();
            pgvDocuments.SelectedPage = radPageViewPage;

            UpdateSignButton();
            // A loaded document replaces the instructions panel.
            HideStartupInstructionsForm();
        }

        /// <summary>
        /// Enables/disables the signing button
        /// </summary>
        private void UpdateSignButton()
        {
            // True only when the statement tab and the financial statement tab are both visible.
            // Closing either tab through PageRemoving disables signing again.
            btnSign.Enabled = pgvDocuments.Pages.Any(p => p.Item.Visibility == ElementVisibility.Visible && p.Name == pgStatement.Name) &&
                              pgvDocuments.Pages.Any(p => p.Item.Visibility == ElementVisibility.Visible && p.Name == pgFinancialStatement.Name);
        }

        private void btnIdentities_Click(object sender, EventArgs e)
        {
            _identitiesForm.ShowDialog(this);
        }

        private void btnSign_Click(object sender, EventArgs e)
        {
            _signatureForm = new SignatureForm(new CertificateSelector(new AllowEverythingValidator()));
            // Sign runs however the dialog closes. Sign then relies on the form's IsReady to
            // decide whether to do anything.
            _signatureForm.Closed += (o, args) => { Sign(); };
            _signatureForm.ShowDialog();
        }

        private void ShowLoading(string status)
        {
            // Posts to the UI thread, so this can be called from the signing task as well as from
            // handlers. Every ribbon group and the page view are disabled until HideLoading.
            BeginInvoke(new Action(() =>
            {
                radRibbonBarGroup1.Enabled = false;
                radRibbonBarGroup2.Enabled = false;
                radRibbonBarGroup3.Enabled = false;
                pgFinancialStatement.Enabled = false;
                pgStatement.Enabled = false;
                pgvDocuments.Enabled = false;
                brWaiting.Visibility = ElementVisibility.Visible;
                brWaiting.StartWaiting();
                brWaiting.Text = status;
            }));
        }

        private void HideLoading()
        {
            // Also posted, so calls from the signing task re-enable the controls and collapse the
            // waiting bar on the UI thread.
            BeginInvoke(new Action(() =>
            {
                radRibbonBarGroup1.Enabled = true;
                radRibbonBarGroup2.Enabled = true;
                radRibbonBarGroup3.Enabled = true;
                pgFinancialStatement.Enabled = true;
                pgStatement.Enabled = true;
                pgvDocuments.Enabled = true;
                brWaiting.Visibility = ElementVisibility.Collapsed;
                brWaiting.StopWaiting();
            }));
        }

        /// <summary>
        /// Signs the XBRL documents
        /// </summary>
        private void Sign()
        {
            // Runs on the UI thread from the dialog's Closed handler. The loop below then runs on
            // a thread-pool task.
            ShowLoading("Bezig met ondertekenen");

            Action signingAction = () =>
            {
                // If the signature form is not ready, the loop never runs and only HideLoading
                // follows.
                while (_signatureForm.IsReady)
                {
                    ISignatureData signatureData = GetSignatureData(_signatureForm.Thumbprint);

                    // Retry goes back to the top of the loop and builds the signature data again
                    // for a new availability check. Cancel clears the loading state and ends the
                    // task.
                    if (!_certificateSelector.IsAvailable(signatureData.SigningCertificateThumbprint))
                    {
                        if (RadMessageBox.Show("Het certificaat is niet beschikbaar. Controleer of de kaartlezer is aangesloten", "Certificaat niet gevonden", MessageBoxButtons.RetryCancel, RadMessageIcon.Error) == DialogResult.Retry)
                        {
                            continue;
                        }
                        HideLoading();
                        return;
                    }

                    // Leaves the loop on the first pass where the certificate is available, once the
                    // documents are signed and the signature is saved.
                    Invoke(new Action(() => SaveSignature(signatureData)));
                    break;
                }

                // Reached after a signature save attempt, or when IsReady was false.
                HideLoading();
            };
            // Starting a task keeps the retry prompts off the thread that handled the button
            // click.
            Task.Factory.StartNew(signingAction);
        }

        /// <summary>
        /// Signs both documents, saves the signature where the user chooses and reports success.
        /// </summary>
        private void SaveSignature(ISignatureData signatureData)
        {
            // Cancelling the save dialog skips signing entirely, and the success form is not
            // shown.
            if (saveSignatureDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            try
            {
                // The two document streams, the returned signature stream and the output file are
                // disposed in reverse order when the block ends. The signature is built from the
                // statement as the audit statement, the financial statement and the chosen
                // certificate, under signature policy 2.1.
                using (var auditStatement = File.OpenRead(signatureData.AuditStatementDocument.FileName))
                using (var financialStatement = File.OpenRead(signatureData.FinancialStatementDocument.FileName))
                using (var signature = new SbrAssuranceSignatureService().Sign(new SbrAssuranceSignatureModel
                {
                    Policy = new SignaturePolicy2_1(),
                    AuditStatement = new DocumentModel { Filename = signatureData.AuditStatementDocument.Name, Content = auditStatement },
                    FinancialStatement = new DocumentModel { Filename = signatureData.FinancialStatementDocument.Name, Content = financialStatement },
                    Certificate = new CertificateModel { Certificate = _certificateSelector.GetCertificate(signatureData.SigningCertificateThumbprint) }
                }))
                using (var signatureFile = File.Create(saveSignatureDialog.FileName))
                {
                    // Copies the signature stream into the file the user picked, overwriting any
                    // existing file of that name.
                    signature.CopyTo(signatureFile);
                }
            }
            catch (Exception exception)
            {
                // Any failure while opening files, signing or writing is reported with its
                // message, and the success form is skipped.
                RadMessageBox.Show(this, "Het ondertekenen is mislukt: " + exception.Message, "Ondertekenen", MessageBoxButtons.OK, RadMessageIcon.Error);
                return;
            }

            _signingSucceededForm.ShowDialog(this);
        }

        private ISignatureData GetSignatureData(string thumbprint)
        {
            // Reads the last file each open dialog returned, so the paths are the files currently
            // shown in the tabs.
            string financialStatementDocument = openFinancialStatementDialog.FileName;
            string statementDocument = openStatementDialog.FileName;

            // Name keeps only the file name. For example, a path ending in folder\report.xbrl
            // gives report.xbrl, while FileName keeps the full path for opening.
            return new SignatureData
            {
                AuditStatementDocument = new StatementDocument
                {
                    Name = Path.GetFileName(statementDocument),
                    FileName = statementDocument
                },
                FinancialStatementDocument = new FinancialStatementDocument
                {
                    Name = Path.GetFileName(financialStatementDocument),
                    FileName = financialStatementDocument
                },
                SigningCertificateThumbprint = thumbprint
            };
        }

        /// <summary>
        /// Shows the license information form
        /// </summary>
        private void btnLicense_Click(object sender, EventArgs e)
        {
            _licenseInformationForm.ShowDialog(this);
        }

        private void MainForm_Shown(object sender, EventArgs e)
        {
            if (!HeadLess)
            {
                ShowStartupInstructionsForm();
                ValidateLicense();
                // Revocation and update checks each get their own thread, so Shown returns while
                // they wait on the network.
                LicenseRevocationCheckAsync();
                CheckForUpdatesAsync();
            }
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            Initialize();
        }

        private void CheckForUpdatesAsync()
        {
            // Created with default thread settings, which makes it a foreground thread.
            var thread = new Thread(() => CheckForUpdates());
            thread.Start();
        }


        public void CheckForUpdates()
        {
            try
            {
                var flag = _settingsReader.GetSetting("CheckForUpdates");
                // Uses the same rule as ShowStartUp: empty or any casing of "true" allows the
                // check.
                if (!string.IsNullOrEmpty(flag) && !flag.ToLower().Equals(bool.TrueString.ToLower()))
                {
                    return;
                }
                using (var client = new HttpClient())
                {
                    var url = _settingsReader.GetSetting("UpdateUrl");
                    if (string.IsNullOrEmpty(url))
                    {
                        url = Constants.BaseUrl;
                    }
                    // Paths are appended directly, so UpdateUrl and BaseUrl need a trailing slash.
                    var retriever = client.GetStringAsync(url + "Download/Version.txt");
                    // The download is awaited on this checking thread, so a slow or unreachable
                    // server does not block the UI. The UpdateForm dialog is then owned by the UI
                    // thread.
                    retriever.Wait();
                    string version = retriever.Result;
                    Invoke(new Action(() =>
                    {
                        // A Version.txt that cannot be parsed throws here. Invoke passes the
                        // exception back to this thread, where the empty catch ends the check.
                        var availableVersion = new Version(version);
                        var installedVersion = new Version(ProductVersion);
                        if (availableVersion <= installedVersion)
                        {
                            return;
                        }
                        // The download link is always built from Constants.BaseUrl, even when the
                        // UpdateUrl setting was used for the version file.
                        _updateForm.DownloadUrl = Constants.BaseUrl + "Download/" + availableVersion + "/Setup.exe";
                        _updateForm.Version = version;
                        _updateForm.ShowDialog();
                    }));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Checks for license revocation async
        /// </summary>
        private void LicenseRevocationCheckAsync()
        {
            var thread = new Thread(() => LicenseRevocationCheck());
            thread.Start();
        }

        /// <summary>
        /// Checks for license revocation
        /// </summary>
        private void LicenseRevocationCheck()
        {
            try
            {
                var activator = new LicenseActivator();
                // A fixed subscription code is sent with the hash of the license file.
                var subscriptionCode = "START";

                var sha256 = new Sha256HashUtility();
                bool isActivated;
                using (FileStream licenseFile = File.OpenRead(Environment.ExpandEnvironmentVariables(Constants.LicenseFilePath)))
                {
                    string hash = sha256.CalculateHash(licenseFile);
                    // Removes the separators from the hash text. For example, AB-CD-EF becomes
                    // ABCDEF.
                    hash = hash.Replace("-", string.Empty);

                    var activationCheck = activator.ActivateLicense(hash, subscriptionCode);
                    activationCheck.Wait();
                    isActivated = activationCheck.Result;
                }

                if (!isActivated)
                {
                    // Invoke blocks this thread until the user dismisses the message, so the
                    // delete and exit follow after it.
                    Invoke(new Action(() =>
                    {
                        RadMessageBox.Show("De licentie is ingetrokken", "Licentie ingetrokken", MessageBoxButtons.OK, RadMessageIcon.Error);
                    }));
                    try
                    {
                        // A failed delete is ignored, so the process exits anyway.
                        File.Delete(Environment.ExpandEnvironmentVariables(Constants.LicenseFilePath));
                    }
                    catch (Exception)
                    {
                    }

                    // Only a confirmed false result exits. A missing file, a network error or any
                    // other exception falls into the outer catch and lets the application keep
                    // running.
                    Environment.Exit(0);
                }
            }
            catch (Exception)
            {
            }
        }

        private void pgvDocuments_PageRemoving(object sender, RadPageViewCancelEventArgs e)
        {
            // The removal is always cancelled, so the page object and its browser stay in the
            // view. Closing a tab only collapses and hides it, and loading a file shows it again.
            e.Cancel = true;

            // hide
            e.Page.Item.Visibility = ElementVisibility.Collapsed;
            e.Page.Hide();

            // switch
            RadPageViewPage p = pgvDocuments.Pages.FirstOrDefault(page => page.Item.Visibility == ElementVisibility.Visible);
            // With no visible tab left, the selection is unchanged and the startup instructions
            // return below.
            if (p != null)
            {
                pgvDocuments.SelectedPage = p;
            }

            UpdateSignButton();
            ShowStartupInstructionsForm();
        }

        private static void ShowHelp()
        {
            // Opens modally at 800x600 in normal state, whatever the main window state is.
            var documentationViewer = new HelpViewerForm
            {
                Document = HelpDocumentation.Document,
                WindowState = FormWindowState.Normal,
                Width = 800,
                Height = 600
            };
            documentationViewer.ShowDialog();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.F1)
            {
                // The help window is modal, so this returns only after it closes. The key still
                // goes on to the base handling afterwards.
                ShowHelp();
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void HelpButtonOnClick(object sender, EventArgs eventArgs)
        {
            ShowHelp();
        }
    }
}
