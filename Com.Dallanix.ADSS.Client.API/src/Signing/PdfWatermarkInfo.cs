namespace Com.Dallanix.ADSS.Client.API.Signing
{
    /**
  * Defines the watermark appearance on PDF document.
  *
  */
    public class PdfWatermarkInfo
    {

        /**
		 * text watermark used by PAdESToBeSignedDocument
		 * only one of watermark Text or watermarkImage are used.
		 * watermarkText is used if both are set. 
		 */
        private string m_strWatermarkText;

        /**
		 * image watermark used by PAdESToBeSignedDocument
		 * only one of watermark Text or watermarkImage are used.
		 * watermarkText is used if both are set. 
		 */
        private byte[] m_byteWatermarkImage;

        /**
		 * page numbers in which watermark will be placed.
		 */
        private int[] m_iPageNumbers;

        /**
		 * x-coordinate of watermark within doc-page
		 */
        private int m_iX;

        /**
		 * y-coordinate of watermark within doc-page
		 */
        private int m_iY;

        /**
		 * width of watermark in points (1/72 inch).
		 */
        private int m_iWidth;

        /**
		 * height of watermark in points (1/72 inch)
		 */
        private int m_iHeight;

        /**
		 * font name of watermark.
		 */
        private string m_strFontName;

        /**
		 * font size of watermark.
		 */
        private int m_iFontSize;

        /**
		 * Red component of color
		 */
        private float m_fRed;

        /**
		 * Green component of color
		 */
        private float m_fGreen;

        /**
		 * Blue component of color
		 */
        private float m_fBlue;

        /**
		 * opacity of the watermark, float can be between 0.0 to 1.0 where 
		 * 1 means 100% opaque and 0 means 0% (transparent).
		 */
        private float m_fOpacity;

        /**
		 * watermark inserted over the PDF content or under the PDF content.
		 */
        private int m_iOverOrUnderContent;

        /**
		 * text rotation in degrees
		 */
        private int m_itextRotation;

        /**
		 * Instantiate a watermark defining what text to add into it
		 * This constructor sets the watermark to be text based watermark
		 * @param watermarkText watermark text to be used. 
		 */
        public PdfWatermarkInfo(string a_strWatermarkText)
        {
            // Only the text is set here, so the image stays null. Every other setting keeps its
            // default until a setter is called: numbers are 0 and the page numbers and font name
            // are null.
            this.m_strWatermarkText = a_strWatermarkText;
        }

        /**
		 * Instantiate a watermark defining what  image to add into it
		 *  This constructor sets the watermark to be image based.
		 * @param a_byteWatermarkImage image watermark used.  
		 */
        public PdfWatermarkInfo(byte[] a_byteWatermarkImage)
        {
            // Only the image bytes are set here, so the text stays null. An instance built by
            // either constructor therefore carries just one of the two.
            this.m_byteWatermarkImage = a_byteWatermarkImage;
        }

        /**
		 * Gets the watermark text 
		 * @return m_strWatermarkText the watermark text
		 */
        protected internal string GetWatermarkText()
        {
            return this.m_strWatermarkText;
        }

        /**
		 * Gets the watermark image bytes
		 * @return m_byteWatermarkImage the watermark image bytes
		 */
        protected internal byte[] GetWatermerkImage()
        {
            // Returns the same array the caller passed in, not a copy.
            return this.m_byteWatermarkImage;
        }

        /**
		 * Sets the page numbers in which watermark (image or text) be placed.
		 * @param a_iPagerNumbers page numbers.
		 */
        public void SetPageNumbers(int[] a_iPageNumbers)
        {
            // The array is stored by reference and not checked, so null or empty is kept as given.
            // Later changes the caller makes to the array show up here.
            this.m_iPageNumbers = a_iPageNumbers;
        }

        /**
		 * Gets the page numbers in which watermark (image or text) will be placed.
		 * @return m_iPageNumber the page number
		 */
        protected internal int[] GetPageNumbers()
        {
            // Returns the stored array itself, so a caller that changes it changes this setting.
            return this.m_iPageNumbers;
        }

        /**
		 * Sets the x-coordinate of the watermark.  
		 * @param a_iX x-coordinate of the watermark.
		 */
        public void SetX(int a_iX)
        {
            // Stored as given with no range check against the page size.
            this.m_iX = a_iX;
        }

        /**
		 * Gets the x-coordinate of the watermark 
		 * @return m_iX the x-coordinate
		 */
        protected internal int GetX()
        {
            return this.m_iX;
        }

        /**
		 * Sets the y-coordinate of the watermark.  
		 * @param a_iY y-coordinate of the watermark.
		 */
        public void SetY(int a_iY)
        {
            // Stored as given with no range check against the page size.
            this.m_iY = a_iY;
        }

        /**
		 * Gets the y-coordinate of the watermark 
		 * @return m_iY the y-coordinate
		 */
        protected internal int GetY()
        {
            return this.m_iY;
        }

        /**
		 * Sets the width of watermark
		 * @param m_iWidth the width of watermark
		 */
        public void SetWidth(int a_iWidth)
        {
            // Stored as given. Zero is also the value when this is never called.
            this.m_iWidth = a_iWidth;
        }

        /**
		 * Gets the width of watermark
		 * @return m_iWidth the width of watermark
		 */
        protected internal int GetWidth()
        {
            return this.m_iWidth;
        }

        /**
		 * Sets the height of watermark 
		 * @param m_iHeight the height of watermark
		 */
        public void SetHeight(int a_iHeight)
        {
            // Stored as given. Zero is also the value when this is never called.
            this.m_iHeight = a_iHeight;
        }

        /**
		 * Gets the height of watermark 
		 * @return m_iHeight the height of watermark
		 */
        protected internal int GetHeight()
        {
            return this.m_iHeight;
        }

        /**
		 * Sets the font name being used to draw watermark
		 * @param a_strFontName the font name of watermark.
		 */
        public void SetFontName(string a_strFontName)
        {
            // Stored as given, and null is kept. Nothing here checks that the font exists.
            this.m_strFontName = a_strFontName;
        }

        /**
		 * Gets the font name of watermark 
		 * @return m_strFontName the font name of watermark
		 */
        protected internal string GetFontName()
        {
            return this.m_strFontName;
        }

        /**
		 * Sets font size when watermark is text based.
		 * @param a_iFontSize the font size of watermark.
		 */
        public void SetFontSize(int a_iFontSize)
        {
            // Stored as given. Zero is also the value when this is never called.
            this.m_iFontSize = a_iFontSize;
        }

        /**
		 * Gets the font size of watermark 
		 * @return m_iFontSize the font size of watermark
		 */
        protected internal int GetFontSize()
        {
            return this.m_iFontSize;
        }

        /**
		 * Sets the watermark color defining the r g b components of color.
		 * @param a_fRed red component.
		 * @param a_fGreen green component.
		 * @param a_fBlue blue component
		 */
        public void SetColor(float a_fRed, float a_fGreen, float a_fBlue)
        {
            // The three components are stored as given, with no clamping or scaling. If this is
            // never called, all three stay 0.
            this.m_fRed = a_fRed;
            this.m_fGreen = a_fGreen;
            this.m_fBlue = a_fBlue;
        }

        /**
		 * Gets the watermark red component of color.
		 * @return m_fRed the red component of color. 
		 */
        protected internal float GetRed()
        {
            return this.m_fRed;
        }

        /**
		 * Gets the watermark green component of color.
		 * @return m_fGreen the green component of color. 
		 */
        protected internal float GetGreen()
        {
            return this.m_fGreen;
        }

        /**
		 * Gets the watermark blue component of color.
		 * @return m_fBlue the blue component of color. 
		 */
        protected internal float GetBlue()
        {
            return this.m_fBlue;
        }

        /**
		 * Sets the the watermark opacity
		 * This can be between 0.0 to 1.0 where 1 means 100% opaque and 0 means 0%
		 * i.e transparent.
		 * @param a_fOpacity opacity of the watermark. 
		 */
        public void SetOpacity(float a_fOpacity)
        {
            // Stored without clamping, so a value such as 1.5 or -0.2 is kept unchanged. If this
            // is never called, the value stays 0.0.
            this.m_fOpacity = a_fOpacity;
        }

        /**
		 * Gets the opacity of the watermark defining it's transparancy. This value can be from 
		 * 0.0 to 1.0 where 1 will show watermark 100% while 0.0 will make watermark transparent.
		 * @return opacity the opacity of watermark
		 */
        protected internal float GetOpacity()
        {
            return this.m_fOpacity;
        }

        /**
		 * Sets the location of watermark that it should be placed either
		 * over the document contents or under the document contents.
		 * Setting this value to 0 makes watermark to be placed under the 
		 * document content. any other value will place watermark
		 * over the document contents.
		 * @param a_iOverOrUnderContent watermark's location.  
		 */
        public void SetUnderOrOverContent(int a_iOverOrUnderContent)
        {
            // Only zero versus non-zero carries meaning, so 1 and 5 both mean over the content.
            this.m_iOverOrUnderContent = a_iOverOrUnderContent;
        }

        /**
		 * Gets the value that indicates whether watermark should be placed under of over the contents.
		 * If the value is 0 then watermark will be placed under the document content otherwise over the
		 * document contents.
		 * @return m_iOverOrUnderContent watermark's location.
		 */
        protected internal int GetUnderOrOverContent()
        {
            return this.m_iOverOrUnderContent;
        }

        /**
		 * Sets the text rotation of watermark.
		 * @param m_itextRotation  text rotation in degrees
		 */
        public void SetTextRotation(int a_itextRotation)
        {
            // Degrees are stored without normalising, so 370 stays 370 rather than becoming 10.
            this.m_itextRotation = a_itextRotation;
        }

        /**
		 * Gets the rotation angle of text 
		 * @return m_itextRotation rotation angle of text
		 */
        protected internal int GetTextRotation()
        {
            return this.m_itextRotation;
        }

    }
}
