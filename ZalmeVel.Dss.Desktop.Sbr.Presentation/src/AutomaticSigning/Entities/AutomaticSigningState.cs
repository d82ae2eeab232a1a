using System;
using System.ComponentModel;
using ZalmeVel.Dss.Desktop.Sbr.Services.SBB;
using ZalmeVel.Dss.Desktop.Sbr.Shared.YouSignSbrArgument;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Entities
{
    /// <summary>
    /// Only CurrentStep raises PropertyChanged, so set the other properties before changing the
    /// step if listeners read them when it fires.
    /// </summary>
    public class AutomaticSigningState : IAutomaticSigningState
    {
        private AutomaticSigningSteps _currentStep;

        public event PropertyChangedEventHandler PropertyChanged;

        public AutomaticSigningSteps CurrentStep
        {
            get => _currentStep;
            set
            {
                _currentStep = value;
                // Raised on every assignment, even when the new step equals the current one.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentStep)));
            }
        }

        public YouSignSbrArguments StartupArguments { get; set; }
        public Exception Error { get; set; }
        public string ZippedDocumentsToSignPath { get; set; }
        public string ExtractedDocumentsToSignPath { get; set; }
        public DocumentsToSignInfo Documents { get; set; }
        public string SuppliedCertificateThumbprint { get; set; }
        public string SuppliedPincode { get; set; }
    }
}
