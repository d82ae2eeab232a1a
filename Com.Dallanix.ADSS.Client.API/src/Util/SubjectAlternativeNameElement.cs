using System;

namespace Com.Dallanix.ADSS.Client.API.Util
{
	/* Provides method(s) to set and retreive Subject Alternative Name elements*/
    class SubjectAlternativeNameElement
    {
        /// <summary>
        /// Plain name/value pair that neither checks its input nor rejects null on construction or
        /// when set.
        /// </summary>
        string elementName;
        string elementValue;

        /* Class Constructor : 
        * @param elementName, name of the Subject Alternative name element
        * @param elementValue, value of the Subject Alternative name element */
        public SubjectAlternativeNameElement(String elementName, String elementValue)
	    {
		    this.elementName = elementName;
		    this.elementValue = elementValue;
	    }

        /* returns name of the Subject Alternative name element */
	    public String GetElementName()
        {
            return elementName;
        }

        /* returns value of the Subject Alternative name element */
        public String GetElementValue()
        {
            return elementValue;
        }

        /* to set name of the Subject Alternative name element */
        public void SetElementName(String elementName)
        {
            // The name is stored as given, without validation.
            this.elementName = elementName;
        }

        /* to set value of the Subject Alternative name element */
        public void SetElementValue(String elementValue)
        {
            this.elementValue = elementValue;
        }
    }
}
