/*
 * Exception that carries only a message, which it passes unchanged to System.Exception.
 */
using System;

namespace Com.Dallanix.ADSS.Client.API.Exceptions
{
    public class ParsingException : System.Exception
    {
        public ParsingException(String a_strMessage) : base(a_strMessage)
        {

        }
    }
}
