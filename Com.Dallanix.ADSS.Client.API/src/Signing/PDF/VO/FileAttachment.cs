using System;
using iTextSharp.text.pdf;

namespace Com.Dallanix.ADSS.Client.API.Signing.PDF.VO
{
    /// <summary>
    /// This class is used to save attachment data(name and bytes)
    /// </summary>
    public class FileAttachment
    {
        /// <summary>
        /// Name and data stay null until their setters are called.
        /// </summary>
        private String m_strName;
        private String m_strType;
        private byte[] m_byteArrData;

        /// <summary>
        /// These are public static fields, not constants, so any code can reassign them; the
        /// constructor accepts any string as the type.
        /// </summary>
        public static String ATTACHMENT_TYPE_DOCUMENT = "DOCUMENT_ATTACHMENT";
        public static String ATTACHMENT_TYPE_ANNOTATION = "ANNOTATION_ATTACHMENT";

        /// <summary>
        /// Created an instance of FileAttachment and initialize TYPE
        /// </summary>
        /// <param name="a_strType">String containing type of attachment(DOCUMENT_ATTACHMENT or ANNOTATION_ATTACHMENT)</param>
        public FileAttachment(String a_strType)
        {
            // The type is fixed at construction, since there is no setter for it.
            m_strType = a_strType;
        }

        /// <summary>
        /// Returns the bytes of attachment
        /// </summary>
        /// <returns>Bytes of attachment</returns>
        public byte[] GetData()
        {
            // This returns the same array that was set, so changes made by a caller affect this
            // attachment.
            return m_byteArrData;
        }


        /// <summary>
        /// Sets the bytes of attachment
        /// </summary>
        /// <param name="a_byteArrData">Bytes of attachment</param>
        public void SetData(byte[] a_byteArrData)
        {
            m_byteArrData = a_byteArrData;
        }


        /// <summary>
        /// Returns the name of attachment
        /// </summary>
        /// <returns>Name of attachment</returns>
        public String GetName()
        {
            return m_strName;
        }


        /// <summary>
        /// Sets the name of attachment
        /// </summary>
        /// <param name="a_strName">Name of attachment</param>
        public void SetName(String a_strName)
        {
            m_strName = a_strName;
        }

        /// <summary>
        /// Returns the type of attachment(DOCUMENT_ATTACHMENT or ANNOTATION_ATTACHMENT)
        /// </summary>
        /// <returns>String containing type of attachment</returns>
        public String GetType()
        {
            // This method hides object.GetType, so through an object-typed reference the runtime
            // type is returned instead of this string.
            return m_strType;
        }
    }
}
