namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Entities
{
    /// <summary>
    /// Steps of the automatic signing flow. StepUtil.NextStep adds 1, so the steps up to Finished
    /// stay in the order they run.
    /// </summary>
    public enum AutomaticSigningSteps
    {
        Initialize,
        CheckForUpdate,
        CheckLicense,
        CheckDallanixLicense,
        DownloadDocuments,
        SignDocumentsQuestion,
        SigningDocuments,
        UploadDocuments,
        Finished,
        Cancelled,
        Error,
        Shutdown
    }
}
