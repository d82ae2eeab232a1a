using System;

namespace Com.Dallanix.ADSS.Client.API.Signing.PDF.VO
{
    /// <summary>
    /// Position of a visible signature as sent to the server (all values as text). The X1/Y1/X2/Y2
    /// accessors are aliases for X, Y, Width and Height and share their fields.
    /// </summary>
    public class GeneralVisibleSignaturePositionVO
    {
        private String m_strPageNo;
        private String m_strX;
        private String m_strY;
        private String m_strWidth;
        private String m_strHeight;

        public void SetPageNo(String a_strPageNo) { this.m_strPageNo = a_strPageNo; }
        public String GetPageNo() { return this.m_strPageNo; }

        public void SetX(String a_strX) { this.m_strX = a_strX; }
        public String GetX() { return this.m_strX; }

        public void SetY(String a_strY) { this.m_strY = a_strY; }
        public String GetY() { return this.m_strY; }

        public void SetWidth(String a_strWidth) { this.m_strWidth = a_strWidth; }
        public String GetWidth() { return this.m_strWidth; }

        public void SetHeight(String a_strHeight) { this.m_strHeight = a_strHeight; }
        public String GetHeight() { return this.m_strHeight; }

        public String GetX1() { return this.m_strX; }
        public String GetY1() { return this.m_strY; }
        public String GetX2() { return this.m_strWidth; }
        public String GetY2() { return this.m_strHeight; }
    }
}
