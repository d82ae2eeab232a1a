using System;
using System.IO;

using iTextSharp.text.pdf;

namespace Com.Dallanix.ADSS.Client.API.Signing.PDF
{
    /**
	 * The <code>FormFieldSetter</code> class has methods to set a pdf (form field)
	 * acroform field value
	 *
	 */
    internal class FormFieldSetter
    {

        /**
		 * the document to be signed
		 */
        private byte[] m_bytePdfDocument;
        /**
         * the field to be filled
         */
        private string m_strFieldName;
        
        /**
         * the value of field to be filled in 
         */
        private string m_strFieldValue;

        /**
         * Constructor
         * @param a_bytePdfDocument the PDF document.
         */
        public FormFieldSetter(byte[] a_bytePdfDocument)
        {
            this.m_bytePdfDocument = a_bytePdfDocument;
        }

        /**
         * Sets the field name to be be filled in.
         * @param a_strFieldName field name.
         */
        public void SetFieldName(string a_strFieldName)
        {
            this.m_strFieldName = a_strFieldName;
        }

        /**
         * Sets the field's value
         * @param a_strFieldValue value to be set.
         */
        public void SetFieldValue(string a_strFieldValue)
        {
            this.m_strFieldValue = a_strFieldValue;
        }

        /**
         * 
         * Gets the document after field is filled in.
         * @return bytes of PDF document with field value set in.
         * @throws Exception if exception 
         */
        public byte[] GetDocument()
        {
            MemoryStream msOut = new MemoryStream();

            // The reader parses the whole byte array passed to the constructor. The name and value
            // are used as last set, and each is null if its setter was never called.
            PdfReader pdfReader = new PdfReader(this.m_bytePdfDocument);
            // '\0' keeps the source PDF version. The final true opens the stamper in append mode,
            // so the original bytes stay unchanged and the field value is written as an added
            // revision. This is what leaves earlier signatures in the document intact.
            PdfStamper pdfStamper = new PdfStamper(pdfReader, msOut, '\0', true);
            // The bool result of SetField is ignored. If no field has this name, the document is
            // still returned, just without the value set.
            pdfStamper.AcroFields.SetField(m_strFieldName, m_strFieldValue);
            // Close writes the stamped PDF into msOut and also closes the stream. It has to run
            // before ToArray, which still works on a closed MemoryStream.
            pdfStamper.Close();

            return msOut.ToArray();
        }
    }
}
