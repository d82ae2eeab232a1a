namespace ZalmeVel.Dss.Desktop.Sbr.Services.Signing
{
    public static class Constants
    {
        /// <summary>Product name a licence file must carry.</summary>
        public const string ProductName = "YouSignSbr";

        public const string ProductDisplayname = "YouSign Sbr";

        /// <summary>Where the licence file is kept; environment variables are expanded by the callers.</summary>
        public const string LicenseFilePath = @"%APPDATA%\YouSign Sbr\licentie.lic";

        /// <summary>Base of the download site; ends in "/" because callers append paths. Overridden by the UpdateUrl setting.</summary>
        public const string BaseUrl = "http://localhost:8000/";
    }
}
