namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.UIServices
{
    /// <summary>Glyphs of the FontAwesome icon font (its code points), drawn by FAPainter.</summary>
    public static class FontAwesomeStore
    {
        public const string Download = "\uF019";
        public const string Upload = "\uF093";
        public const string Success = "\uF058";
        public const string Question = "\uF059";
        public const string Error = "\uF057";
        public const string Eye = "\uF06E";
        public const string EyeSlash = "\uF070";
    }
}
