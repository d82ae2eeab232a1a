/*
 * Wires the services of the automatic signing flow into one Resolver. Every registration is a
 * factory that runs on first Get, so the order of the calls below does not matter. A dependency
 * only has to be registered before something that needs it is first resolved.
 */
using log4net;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Entities;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Util;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Util.Interfaces;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning.Interfaces;
using ZalmeVel.Dss.Desktop.Sbr.Services.LicenseValidation;
using ZalmeVel.Dss.Desktop.Sbr.Services.Signing;
using ZalmeVel.Dss.Desktop.Sbr.Shared.YouSignSbrArgument;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.IoC
{
    /// <summary>
    /// Builds the container of the automatic signing flow. One state, controller, logger, timer and
    /// splash serve the whole run; every window is new on each Get.
    /// </summary>
    public static class Registrations
    {
        /// <summary>
        /// The resolver registers itself as IResolver, which lets SigningUIController fetch new
        /// windows later. The arguments are captured once in the state singleton, so every service
        /// reading IAutomaticSigningState sees the same StartupArguments.
        /// </summary>
        public static Resolver Build(YouSignSbrArguments arguments)
        {
            var resolver = new Resolver();
            // The controller needs the logger, settings, timer, splash and licence validator. None
            // of them needs the controller back, so resolving it cannot recurse into its own Lazy.
            // ISignatureForm builds its own CertificateSelector rather than using the
            // ICertificateSelector singleton.
            return resolver
                .Singleton<IResolver>(r => resolver)
                .Singleton<IAutomaticSigningState>(r => new AutomaticSigningState { StartupArguments = arguments })
                .Singleton<ISigningUIController>(r => new SigningUIController(r.Get<IAutomaticSigningState>(), r.Get<IEventLogger>(),
                    r.Get<IApplicationSettings>(), r, r.Get<IHearthBeatTimer>(), r.Get<ISplashForm>(), r.Get<IZalmeVelLicenseValidator>()))
                .Singleton<IEventLogger>(r => new EventLogger(LogManager.GetLogger(typeof(SigningUIController)), r.Get<IAutomaticSigningState>(), r.Get<IServiceClientFactory>()))
                .Singleton<IApplicationSettings>(r => new ApplicationSettings())
                .Singleton<IServiceClientFactory>(r => new ServiceClientFactory(r.Get<IAutomaticSigningState>()))
                .Singleton<IHearthBeatTimer>(r => new HearthBeatTimer(r.Get<IApplicationSettings>(), r.Get<IServiceClientFactory>(), r.Get<IAutomaticSigningState>(), r.Get<IEventLogger>()))
                .Singleton<IFileInfoParser>(r => new FileInfoParser())
                .Singleton<IZalmeVelLicenseValidator>(r => new ZalmeVelLicenseValidator())
                .Singleton<ICertificateSelector>(r => new CertificateSelector())
                .Singleton<ILicenseUIController>(r => new LicenseUIController(r.Get<ISigningUIController>(), r.Get<IMessageBox>()))
                .Singleton<IMessageBox>(r => new MessageBoxService())
                .Singleton<IMainFormCreatorAndStarter>(r => new MainFormCreatorAndStarter())
                .Singleton<ISplashForm>(r => new SplashForm())
                .Transient<IWaitForm>(r => new WaitForm())
                .Transient<ISuccessForm>(r => new SuccessForm())
                .Transient<ISignatureForm>(r => new SignatureForm(new CertificateSelector(new AllowEverythingValidator())));
        }
    }
}
