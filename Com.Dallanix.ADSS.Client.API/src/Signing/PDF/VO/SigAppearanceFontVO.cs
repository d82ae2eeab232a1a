/*
 * Carries the font settings for signature appearance text: a font size, a font name and a colour
 * split into separate R, G and B ints. Each property only reads or writes its backing field with
 * no range check, so a size of 0 or a colour component outside 0 to 255 is stored exactly as
 * given.
 */
namespace Com.Dallanix.ADSS.Client.API.Signing.PDF.VO
{
    public class SigAppearanceFontVO
    {
        public int FontSize
        {
            get
            {
                #region Handling collection object
                return m_iFontSize;
                #endregion
            }
            set
            {
                #region Handling collection object
                m_iFontSize = value;
                #endregion
            }
        }
        public string FontName
        {
            get
            {
                #region Handling collection object
                return m_strFontName;
                #endregion
            }
            set
            {
                #region Handling collection object
                m_strFontName = value;
                #endregion
            }
        }
        /// <summary>
        /// R, G and B are independent values; nothing here ties them together or clamps them.
        /// </summary>
        public int R
        {
            get
            {
                #region Handling collection object
                return m_iR;
                #endregion
            }
            set
            {
                #region Handling collection object
                m_iR = value;
                #endregion
            }
        }
        public int G
        {
            get
            {
                #region Handling collection object
                return m_iG;
                #endregion
            }
            set
            {
                #region Handling collection object
                m_iG = value;
                #endregion
            }
        }
        public int B
        {
            get { return m_iB; }
            set { m_iB = value; }
        }

        #region Private Member Variables
        /// <summary>
        /// Until set, the size and colour components are 0 and the font name is null.
        /// </summary>
        private int m_iFontSize;
        private string m_strFontName;
        private int m_iR;
        private int m_iG;
        private int m_iB;
        #endregion
    }
}
