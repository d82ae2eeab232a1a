/*
 * Checks that the license validator refuses license files that are unsigned or signed with a
 * foreign key, and checks private behaviour of the main form. The two license tests build the same
 * XML through LicenseFile, letting each test sign the document or not, and pass the resulting temp
 * file to the validator. The form tests reach private fields and methods by reflection through
 * Field and Call. The last test points the update check at a slow local server and pumps UI
 * messages while the check runs on another thread.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using NetLicense.Logic.Classes;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using Xunit;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms;
using ZalmeVel.Dss.Desktop.Sbr.Services.Signing;

namespace ZalmeVelDesktop
{
    // Mono's WinForms is not safe with forms made on several threads at once: one collection with the automatic flow.
    [Collection(nameof(ZalmeVelAutomatic.TaskSigningServiceFixture))]
    public class LicenseAndMainFormTests
    {
        [Fact]
        public void UnsignedLicenceIsRefused()
        {
            // The empty action leaves the document without any signature.
            Assert.False(LicenseValidator.IsValid(LicenseFile(xml => { }), Constants.ProductName, LicenseCertificate.Certificate));
        }

        [Fact]
        public void LicenceSignedWithAnotherKeyIsRefused()
        {
            var file = LicenseFile(xml =>
            {
                // RSA.Create yields a fresh key, so the signature is well formed but cannot match
                // the license certificate.
                var signedXml = new SignedXml(xml) { SigningKey = RSA.Create() };
                // An empty URI references the whole document, and the enveloped transform leaves
                // the Signature element out of the digest, so appending it afterwards still gives
                // a consistent signature.
                var reference = new Reference(string.Empty);
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                signedXml.AddReference(reference);
                signedXml.ComputeSignature();
                // ImportNode makes a deep copy owned by xml, so it can be appended to the license
                // root.
                xml.DocumentElement.AppendChild(xml.ImportNode(signedXml.GetXml(), true));
            });
            Assert.False(LicenseValidator.IsValid(file, Constants.ProductName, LicenseCertificate.Certificate));
        }

        [Fact]
        public void InitGuiHidesBothDocumentPages()
        {
            using (var form = new MainForm())
            {
                Call(form, "InitGui");
                var pageView = (RadPageView)Field(form, "pgvDocuments");
                Assert.Equal(2, pageView.Pages.Count);
                Assert.All(pageView.Pages, page => Assert.Equal(ElementVisibility.Collapsed, page.Item.Visibility));
            }
        }

        [Fact]
        public void SignatureDataTakesTheStatementAsAuditStatement()
        {
            using (var form = new MainForm())
            {
                ((OpenFileDialog)Field(form, "openFinancialStatementDialog")).FileName = "/tmp/jaarrekening.xbrl";
                ((OpenFileDialog)Field(form, "openStatementDialog")).FileName = "/tmp/verklaring.xbrl";
                // The dialogs are crossed on purpose: the statement dialog must feed the audit
                // statement and the financial dialog the financial statement.
                var data = (ISignatureData)Call(form, "GetSignatureData", "AB12");
                Assert.Equal("verklaring.xbrl", data.AuditStatementDocument.Name);
                Assert.Equal("jaarrekening.xbrl", data.FinancialStatementDocument.Name);
            }
        }

        [Fact]
        public void UpdateCheckDoesNotHoldTheUiWhileTheServerIsSlow()
        {
            // The three-second delay means a check that blocked the UI thread would show up as one
            // long DoEvents call.
            string url = AdssClient.Tests.AdssClientTests.Serve(ctx =>
            {
                Thread.Sleep(3000);
                AdssClient.Tests.AdssClientTests.Write(ctx, "text/plain", "0.0");   // not newer, so no dialog
            });
            using (var form = new MainForm())
            {
                // Swapping the settings reader makes the form read its UpdateUrl from the local
                // server.
                form.GetType().GetField("_settingsReader", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, new UpdateUrlSetting(url));
                // Reading Handle creates the window before the check starts on a pool thread.
                Assert.NotEqual(IntPtr.Zero, form.Handle);
                var check = Task.Run(() => form.CheckForUpdates());
                var longest = TimeSpan.Zero;
                // Each DoEvents call is timed, and the longest one must stay below one second
                // while the server holds its answer for three.
                while (!check.IsCompleted)
                {
                    var watch = Stopwatch.StartNew();
                    Application.DoEvents();
                    if (watch.Elapsed > longest) longest = watch.Elapsed;
                    Thread.Sleep(20);
                }
                Assert.True(longest < TimeSpan.FromSeconds(1), "the UI thread was held for " + longest);
            }
        }

        private class UpdateUrlSetting : ISettingsReader
        {
            private readonly string _url;
            public UpdateUrlSetting(string url) { _url = url; }
            /// <summary>
            /// Every key other than UpdateUrl yields null.
            /// </summary>
            public string GetSetting(string key) => key == "UpdateUrl" ? _url : null;
        }

        private static string LicenseFile(Action<XmlDocument> sign)
        {
            var xml = new XmlDocument { PreserveWhitespace = true };
            // The expiry lies a year ahead and the product name matches, so only the signature can
            // make the validator refuse.
            xml.LoadXml($"<License><Product>{Constants.ProductName}</Product><ExpirationDate>{DateTime.Today.AddYears(1):yyyy-MM-dd}</ExpirationDate></License>");
            sign(xml);
            var path = Path.GetTempFileName();
            xml.Save(path);
            return path;
        }

        /// <summary>
        /// Only non-public instance fields are searched, so a renamed field makes GetField return
        /// null and the call fail.
        /// </summary>
        private static object Field(object o, string name) => o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        private static object Call(object o, string name, params object[] args) => o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
    }
}
