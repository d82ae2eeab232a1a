using System;

namespace Com.Dallanix.ADSS.Client.API.Exception
{
    /// <summary>
    /// Thrown when parsing fails.
    /// </summary>
    public class ParsingException : System.Exception
    {
        public ParsingException(String a_strMessage) : base(a_strMessage)
        {

        }
    }
}
