/*
 * Holds the position, size, text and styling of one element of a PDF signature appearance, and
 * orders such elements by their Y coordinate. Every property is a plain get/set over a private
 * field with no validation, so zero, negative or null values pass through unchanged. Font and
 * Border hold references to SigAppearanceFontVO and SigAppearanceBorderVO objects that are shared
 * with the caller, not copied. CompareTo lets a collection of these fields be sorted by any sort
 * routine that relies on IComparable.
 */
using System;

namespace Com.Dallanix.ADSS.Client.API.Signing.PDF.VO
{
    public class SigAppearanceFieldVO : IComparable
    {
        public string Name
        {
            get
            {
                #region Handling collection object
                return m_strName;
                #endregion
            }
            set
            {
                #region Handling collection object
                m_strName = value;
                #endregion
            }
        }
        public bool ShowLabel
        {
            get
            {
                #region Handling collection object
                return m_bShowLabel;
                #endregion
            }
            set
            {
                #region Handling collection object
                m_bShowLabel = value;
                #endregion
            }
        }
        public string LabelName
        {
            get
            {
                #region Handling collection object
                return m_strLabelName;
                #endregion
            }
            set
            {
                #region Handling collection object
                m_strLabelName = value;
                #endregion
            }
        }
        public bool ShowBorder
        {
            get
            {
                #region Default mode 
                return m_bShowBorder;
                #endregion
            }
            set
            {
                #region Default mode
                m_bShowBorder = value;
                #endregion
            }
        }
        /// <summary>
        /// Height, Width, X and Y are floats with no range check, and of the four only Y takes part
        /// in CompareTo.
        /// </summary>
        public float Height
        {
            get
            {
                #region Handling collection object
                return m_fHeight;
                #endregion
            }
            set
            {
                #region Handling collection object
                m_fHeight = value;
                #endregion
            }
        }
        public float Width
        {
            get
            {
                #region Handling collection object
                return m_fWidth;
                #endregion
            }
            set
            {
                #region Handling collection object
                m_fWidth = value;
                #endregion
            }
        }
        /// <summary>
        /// X is ignored by CompareTo, so two fields on the same row compare as equal whatever their
        /// horizontal positions.
        /// </summary>
        public float X
        {
            get
            {
                #region Handling collection object
                return m_fX;
                #endregion
            }
            set
            {
                #region Handling collection object
                m_fX = value;
                #endregion
            }
        }
        public float Y
        {
            get
            {
                #region Handling collection object 
                return m_fY;
                #endregion
            }
            set
            {
                #region Handling collection object
                m_fY = value;
                #endregion
            }
        }
        public string Value
        {
            get { return m_strValue; }
            set { m_strValue = value; }
        }
        public string ImageName
        {
            get { return m_strImageName; }
            set { m_strImageName = value; }
        }
        /// <summary>
        /// Stores the caller's object reference, so changing that font object later also changes
        /// this field's font.
        /// </summary>
        public SigAppearanceFontVO Font
        {
            get
            {
                #region Handling collection object
                return m_objSigAppearanceFont;
                #endregion
            }
            set
            {
                #region Handling collection object
                m_objSigAppearanceFont = value;
                #endregion
            }
        }
        /// <summary>
        /// Like Font, the border object is held by reference and stays null until assigned.
        /// </summary>
        public SigAppearanceBorderVO Border
        {
            get
            {
                #region Handling collection object
                return m_objSigAppearanceBorder;
                #endregion
            }
            set
            {
                #region Handling collection object
                m_objSigAppearanceBorder = value;
                #endregion
            }
        }
        /// <summary>
        /// Orders fields by ascending Y: with this.Y = 10 and the other Y = 20 the other is larger,
        /// so -1 is returned and this field sorts first; with 20 against 10 the result is 1.
        /// </summary>
        public int CompareTo(
            #region Parameters
            object a_objSigAppField
            #endregion
            )
        {
            #region Method Implementation
            // A null argument also fails the is test, so null and objects of any other type both
            // raise the same System.Exception.
            if (!(a_objSigAppField is SigAppearanceFieldVO))
            {
                throw new Exception("Signature Appearance Field object expected");
            }
            float fSigAppFieldOneYCoordinate = Y;
            float fSigAppFieldTwoYCoordinate = ((SigAppearanceFieldVO)a_objSigAppField).Y;
            // Ties are decided by exact float equality, so values that differ only slightly, such
            // as 10.0 and 10.000001, are not treated as equal.
            if (fSigAppFieldOneYCoordinate == fSigAppFieldTwoYCoordinate)
            {
                // same Y, return 0
                return 0;
            }
            // sigAppFieldTwo > sigAppFieldOne
            if (fSigAppFieldTwoYCoordinate > fSigAppFieldOneYCoordinate)
            {
                return -1;
            }
            // sigAppFieldTwo < sigAppFieldOne
            return 1;
            #endregion
        }

        #region Private Member Variables
        /// <summary>
        /// Until the properties are set, all fields keep their CLR defaults: null strings and
        /// objects, false flags and 0 for the floats.
        /// </summary>
        private string m_strName;
        private bool m_bShowLabel;
        private string m_strLabelName;
        private bool m_bShowBorder;
        private float m_fHeight;
        private float m_fWidth;
        private float m_fX;
        private float m_fY;
        private string m_strValue;
        private string m_strImageName;
        private SigAppearanceFontVO m_objSigAppearanceFont;
        private SigAppearanceBorderVO m_objSigAppearanceBorder;
        #endregion
    }
}
