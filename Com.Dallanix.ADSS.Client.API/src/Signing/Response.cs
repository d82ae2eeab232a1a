/*
 * Abstract base for signing-protocol responses, passing either signing certificates (success) or
 * an error message and exception (failure) on to the general API response.
 */
using System;
using Com.Dallanix.ADSS.Client.API;
using Com.Dallanix.ADSS.Client.API.Signing;
using System.Security.Cryptography.X509Certificates;

namespace Com.Dallanix.ADSS.Client.API.Signing
{
    abstract public class Response : Com.Dallanix.ADSS.Client.API.Response
    {
        /// <summary>
        /// Starts in XML mode; subclasses can read or change it.
        /// </summary>
        protected int m_iRequestMode = Request.XML;

        //Success Response
        protected internal Response(X509Certificate[] a_objSigningCertificates) : base(a_objSigningCertificates)
        {}

        //Error Response
        protected internal Response(String a_strErrorMessage, System.Exception ex) : base(a_strErrorMessage, ex)
        {}
    }
}
