using ZalmeVel.Dss.Desktop.Sbr.Presentation.TaskSigningService;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Util.Interfaces
{
    public interface IServiceClientFactory
    {
        /// <summary>
        /// Gives callers a task signing service client.
        /// </summary>
        ITaskSigningService BuildTaskSigningService();
    }
}
