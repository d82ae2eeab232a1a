/*
 * Uploads the signature file that the signing step wrote, then reports the product name and
 * assembly version that signed it.
 */
using System.IO;
using System.Threading.Tasks;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Entities;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.IoC;
using ZalmeVel.Dss.Desktop.Sbr.Services.Signing;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Tasks
{
    public class FileUploader : SigningStepBase
    {
        public FileUploader(IResolver resolutionRoot) : base(resolutionRoot)
        {
        }

        protected override async Task StartInternal()
        {
            byte[] data = File.ReadAllBytes(State.Documents.SignatureFile);
            var fileStorer = ClientFactory.BuildTaskSigningService();
            // Uploads the signature created by ZalmeVelSigner. A failure here fails the step.
            await fileStorer.StoreSignedDocumentsAsync(Arguments.ExternalId, Arguments.UserId, data);

            // The version report is best effort: any exception, from the call or from reading the
            // assembly version, is swallowed so the step still succeeds after a good upload.
            try
            {
                var assemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName();

                fileStorer.StoreSignedByVersion(Arguments.UserId, Arguments.UserToken, Arguments.ExternalId, $"{Constants.ProductDisplayname} {assemblyName.Version.ToString()}");
            }
            catch { ; }
        }
    }
}
