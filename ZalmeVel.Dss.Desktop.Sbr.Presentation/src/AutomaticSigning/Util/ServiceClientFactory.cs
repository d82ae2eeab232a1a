/*
 * Builds a task signing service client for the DSUrl in the shared startup arguments, picking the
 * transport from the URL scheme. A new client is made on each call, so each carries the token held
 * at that moment.
 */
using System.ServiceModel;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Entities;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Util.Interfaces;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.TaskSigningService;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.TaskSigningServiceNoHttps;
using ITaskSigningService = ZalmeVel.Dss.Desktop.Sbr.Presentation.TaskSigningService.ITaskSigningService;
using TaskSigningServiceClient = ZalmeVel.Dss.Desktop.Sbr.Presentation.TaskSigningService.TaskSigningServiceClient;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Util
{
    public class ServiceClientFactory : IServiceClientFactory
    {
        private readonly IAutomaticSigningState _state;

        public ServiceClientFactory(IAutomaticSigningState state)
        {
            this._state = state;
        }
        public ITaskSigningService BuildTaskSigningService()
        {

            // Without startup arguments there is no URL or credentials, so the factory fails at
            // once; DigitalServicesSUrl throws too when the DSUrl key is absent.
            if (_state.StartupArguments == null)
            {
                throw new System.NullReferenceException("State.StartupArguments");
            }

            if (_state.StartupArguments.DigitalServicesSUrl().StartsWith("http://"))
            {
                return new TaskSigningServiceProxy(new TaskSigningServiceNoHttps.TaskSigningServiceClient
                {
                    Endpoint = { Address = new EndpointAddress(_state.StartupArguments.DigitalServicesSUrl()) }
                });
            }
            else
            {
                return new TaskSigningService.TaskSigningServiceClient
                {
                    Endpoint = { Address = new EndpointAddress(_state.StartupArguments.DigitalServicesSUrl()) }
                    , ClientCredentials = { UserName = { UserName = _state.StartupArguments.UserId.ToString(), Password = _state.StartupArguments.UserToken } }
                };
            }
        }
    }
}
