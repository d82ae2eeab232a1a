using System;

namespace Com.Dallanix.ADSS.Client.API.Signing.PDF.VO
{
    /// <summary>
    /// Position of an empty PDF signature field. The X1/Y1/X2/Y2 accessors are aliases for X, Y,
    /// Width and Height and share their fields.
    /// </summary>
    public class EmptySignatureFieldVO
    {
        //name of the empty signature field
        private String m_strName;

        //page number of the pdf for the empty signature box
        private int m_iPageNo;

        //x origin point of the bounding box
        //Left X Axis
        private Single m_fX;

        //y origin point of the bounding box
        //Lower Y Axis
        private Single m_fY;

        //width of the bounding box
        //Upper X Axis
        private Single m_fWidth;

        //height of the bounding box
        //Upper Y Axis
        private Single m_fHeight;

        //location [page should be at beginning or at end 0-beginning / 1-end]
        private int m_iLocation;

        public EmptySignatureFieldVO()
        {
        }


        /*
         * name of the empty signature field
         */
        public void SetName(String a_strName) {
            this.m_strName = a_strName;
        }

        /*
         * name of the empty signature field
         */
        public String GetName() {
            return this.m_strName;
        }


        /*
         * page number of the pdf for the empty signature box
         */
        public void SetPageNo(int a_iPageNo) {
            this.m_iPageNo = a_iPageNo;
        }

        /*
         * page number of the pdf for the empty signature box
         */
        public int GetPageNo() {
            return this.m_iPageNo;
        }


        /*
         * x origin point of the bounding box
         * Left X Axis
         */
        public void SetX(Single a_fX) {
            this.m_fX = a_fX;
        }

        /*
         * x origin point of the bounding box
         * Left X Axis
         */
        public Single GetX() {
            return this.m_fX;
        }


        /*
         * Left X Axis
         */
        public void SetX1(Single a_fX1) {
            this.m_fX = a_fX1;
        }

        /*
         * Left X Axis
         */
        public Single GetX1() {
            return this.m_fX;
        }


        /*
         * y origin point of the bounding box
         * Lower Y Axis
         */
        public void SetY(Single a_fY) {
            this.m_fY = a_fY;
        }

        /*
         * y origin point of the bounding box
         * Lower Y Axis
         */
        public Single GetY() {
            return this.m_fY;
        }


        /*
         * Lower Y Axis
         */
        public void SetY1(Single a_fY1) {
            this.m_fY = a_fY1;
        }

        /*
         * Lower Y Axis
         */
        public Single GetY1() {
            return this.m_fY;
        }


        /*
         * width of the bounding box
         * Upper X Axis
         */
        public void SetWidth(Single a_fWidth) {
            this.m_fWidth = a_fWidth;
        }

        /*
         * width of the bounding box
         * Upper X Axis
         */
        public Single GetWidth() {
            return this.m_fWidth;
        }


        /*
         * Upper X Axis
         */
        public void SetX2(Single a_fX2) {
            // Writes the same field as SetWidth, so the value is used as the width, whichever
            // meaning the caller intends.
            this.m_fWidth = a_fX2;
        }

        /*
         * Upper X Axis
         */
        public Single GetX2() {
            return this.m_fWidth;
        }


        /*
         * height of the bounding box
         * Upper Y Axis
         */
        public void SetHeight(Single a_fHeight) {
            this.m_fHeight = a_fHeight;
        }

        /*
         * height of the bounding box
         * Upper Y Axis
         */
        public Single GetHeight() {
            return this.m_fHeight;
        }


        /*
         * Upper Y Axis
         */
        public void SetY2(Single a_fY2) {
            // Writes the same field as SetHeight.
            this.m_fHeight = a_fY2;
        }

        /*
         * Upper Y Axis
         */
        public Single GetY2() {
            return this.m_fHeight;
        }


        /*
         * location [page should be at beginning or at end 0-beginning / 1-end]
         */
        public void SetLocation(int a_iLocation) {
            this.m_iLocation = a_iLocation;
        }

        /**
         * location [page should be at beginning or at end 0-beginning / 1-end]
         */
        public int GetLocation() {
            return this.m_iLocation;
        }

        /*
         * Gets all atributes of signature field in an array
         */
        public Single[] GetPosition() {
            Single[] position = new Single[5];
            // The page number becomes a float. It is exact for any realistic page count.
            position[0] = m_iPageNo;
            position[1] = m_fX;
            position[2] = m_fY;
            position[3] = m_fWidth;
            position[4] = m_fHeight;

            return position;
        }
    }
}
