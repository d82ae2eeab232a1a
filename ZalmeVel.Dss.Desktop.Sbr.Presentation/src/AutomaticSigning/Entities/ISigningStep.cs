using System.Threading.Tasks;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Entities
{
    public interface ISigningStep
    {
        /// <summary>
        /// Starts one stage of the automatic signing flow.
        /// </summary>
        Task Start();
    }
}
