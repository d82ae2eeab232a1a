using System;
using System.ComponentModel;
using ZalmeVel.Dss.Desktop.Sbr.Services.SBB;
using ZalmeVel.Dss.Desktop.Sbr.Shared.YouSignSbrArgument;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Entities
{
    /// <summary>
    /// State shared by the steps of the automatic signing flow; raises PropertyChanged for CurrentStep.
    /// </summary>
    public interface IAutomaticSigningState : INotifyPropertyChanged
    {
        AutomaticSigningSteps CurrentStep { get; set; }
        YouSignSbrArguments StartupArguments { get; set; }
        Exception Error { get; set; }
        string ZippedDocumentsToSignPath { get; set; }
        string ExtractedDocumentsToSignPath { get; set; }
        DocumentsToSignInfo Documents { get; set; }
        string SuppliedCertificateThumbprint { get; set; }
        string SuppliedPincode { get; set; }
    }
}
