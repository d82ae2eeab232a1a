using System;

namespace Com.Dallanix.ADSS.Client.API.Util
{
    /* Provides method(s) to set and retreive Meta Data element of Authorisation Data */
    class MetaDataElement
    {
        /// <summary>
        /// AuthorisationData writes the name as an XML element name and the value as that element's
        /// text.
        /// </summary>
        string elementName;
        string elementValue;

        /* Class Constructor : 
        * @param elementName, name of the meta data element
        * @param elementValue, value of the meta data element */
        public MetaDataElement(String elementName, String elementValue)
	    {
		    this.elementName = elementName;
		    this.elementValue = elementValue;
	    }

        /* returns name of the meta data element */
	    public String GetElementName()
        {
            return elementName;
        }

        /* returns value of the meta data element */
	    public String GetElementValue()
        {
            return elementValue;
        }

        /* to set name of the meta data element */
	    public void SetElementName (String elementName)
        {
            // Nothing is checked here. An invalid name only fails later, when the XML element is
            // created.
            this.elementName = elementName;
        }

        /* to set value of the meta data element */
	    public void SetElementValue (String elementValue)
        {
            this.elementValue = elementValue;
        }
    }
}
