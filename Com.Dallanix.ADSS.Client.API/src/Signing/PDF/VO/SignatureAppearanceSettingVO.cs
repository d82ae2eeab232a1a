/*
 * Describes an overall signature appearance: a name, a height and width, an RGB colour, a border
 * switch and a table of appearance fields. The properties are plain accessors over private fields,
 * so the object does no checking and returns exactly what was stored. The Hashtable is the only
 * collection; it is exposed by reference and its keys and values are untyped, so the code that
 * fills it and the code that reads it must agree on what goes in.
 */
using System.Collections;

namespace Com.Dallanix.ADSS.Client.API.Signing.PDF.VO
{
    public class SignatureAppearanceSettingVO
    {
        /// <summary>
        /// Defaults to true through its field initialiser, so a border is on unless a caller turns
        /// it off.
        /// </summary>
        public bool SigAppearanceBorder
        {
            get
            {
                #region Handling collection object
                return m_bSigAppearanceBorder;
                #endregion
            }
            set
            {
                #region Handling collection object
                m_bSigAppearanceBorder = value;
                #endregion
            }
        }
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
            get
            {
                #region Handling collection object
                return m_iB;
                #endregion
            }
            set
            {
                #region Handling collection object
                m_iB = value;
                #endregion
            }
        }
        /// <summary>
        /// Returns the stored Hashtable itself rather than a copy; it stays null until a table is
        /// assigned, so callers adding entries need to check for null first.
        /// </summary>
        public Hashtable SigAppearanceFields
        {
            get
            {
                #region Handling collection object
                return m_htSigAppearanceFields;
                #endregion
            }
            set
            {
                #region Handling collection object
                m_htSigAppearanceFields = value;
                #endregion
            }
        }

        #region Private Member Variables
        /// <summary>
        /// The only field with a non-default initial value; every other field starts as null or 0.
        /// </summary>
        private bool m_bSigAppearanceBorder = true;
        private string m_strName;
        private float m_fHeight;
        private float m_fWidth;
        private int m_iR;
        private int m_iG;
        private int m_iB;
        private Hashtable m_htSigAppearanceFields;
        #endregion
    }
}
