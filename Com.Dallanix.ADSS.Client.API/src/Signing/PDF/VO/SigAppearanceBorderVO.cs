namespace Com.Dallanix.ADSS.Client.API.Signing.PDF.VO
{
    /// <summary>
    /// Border of a signature appearance field: an R, G, B colour and its box (X, Y, Width, Height
    /// in the units of the field).
    /// </summary>
    public class SigAppearanceBorderVO
    {
        public int R { get; set; }
        public int G { get; set; }
        public int B { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
    }
}
