using System;
using System.Security.Cryptography.X509Certificates;


namespace Com.Dallanix.ADSS.Client.API
{
	/// <summary>
	/// 
	/// The Response class provides a mechanism to abstract the details of the SAOP over 
	/// HTTP protocol used by the underlying communications architecture. It also
	/// provides a facility to abstract cryptographic operations on the requests and 
	/// responses.
	/// 
	/// This is an abstract base class from which the classes to represent the various 
	/// responses from SAOP over HTTP have to subclass.
	/// 
	/// </summary>
	public abstract class Response:Message
	{

        /// <summary>
        /// This variable hold the reference of the exception 
        /// if any thing unexpectd happen during communication
        /// with ADSS Server.
        /// </summary>
		protected System.Exception m_objException;

        /// <summary>
        /// This variable hold the array of X509 Certificate returned
        /// from ADSS Server.
        /// </summary>
        protected X509Certificate[] m_objSigningCertificates;

        /// <summary>
        /// This variable holds the request id reference
        /// if its available in the response
        /// </summary>
        protected string m_strRequestId = "";

        /// <summary>
        /// This variable holds the response status. Valid
        /// response statuses are as below.
        /// Success Or
        /// Failed
        /// </summary>
        protected string m_strResponseStatus = "";

        /// <summary>
        /// This variable hold the error message
        /// returned from ADSS Server
        /// </summary>
        protected string m_strErrorMessage="";

        /// <summary>
        /// This variable hold the error code
        /// returned from ADSS Server
        /// </summary>
        protected int m_iErrorCode = -1;

        /// <summary>
        /// This method can be used to parse the response
        /// object coming from ADSS Server.
        /// Sub classes should implement this method accordingly
        /// </summary>
        /// <param name="a_objObject">The response object as returned from ADSS Server.</param>
        public abstract void Parse(System.Object a_objObject);

        /// <summary>
        /// This constructor should be used specifically by sub classes
        /// for creating responses.
        ///
        /// Initializes the object with the supplied parameters
        /// </summary>
        /// <param name="a_objSigningCertificates">The array of X509 certificates</param>
		protected internal Response(X509Certificate[] a_objSigningCertificates)
		{
            // Starts as "SUCCESS" so IsSuccessful() is true until a subclass Parse overwrites the
            // status or calls SetError.
            m_strResponseStatus = "SUCCESS";
			m_objSigningCertificates = a_objSigningCertificates;
		}

        /// <summary>
        /// This constructor should be used specifically by sub classes
        /// for creating responses.
        ///
        /// Initializes the object with the supplied parameters
        ///
        /// </summary>
        /// <param name="a_strErrorMessage">The error message.</param>
        /// <param name="ex">The exception reference.</param>
        protected internal Response(System.String a_strErrorMessage, System.Exception ex)
		{
            // Sets the status directly rather than calling SetError, because SetError is not
            // available to the base constructor chain in the same way; the error code stays -1.
            m_strResponseStatus = "FAILED";
            m_strErrorMessage = a_strErrorMessage;
			m_objException = ex;
		}

        /// <summary>
        /// Sets the error message and the exception object. This method also 
        /// sets the <c>ResponseStatus</c> to FAILED.
        /// </summary>
        /// <param name="a_strErrorMessage">The error message.</param>
        /// <param name="ex">The exception reference.</param>
        protected void SetError(System.String a_strErrorMessage, System.Exception ex)
		{
            // Leaves m_iErrorCode at its current value, -1 unless set earlier, so callers cannot
            // tell a server error code from "none supplied".
            m_strResponseStatus = "FAILED";
            m_strErrorMessage = a_strErrorMessage;
			m_objException = ex;
		}

        /// <summary>
        /// Sets the error message, exception object and error code. This method also 
        /// sets the <c>ResponseStatus</c> to FAILED.
        /// </summary>
        /// <param name="a_strErrorMessage">The error message.</param>
        /// <param name="a_strErrorCode">The error code returned from ADSS Server.</param>
        /// <param name="ex">The exception object reference.</param>
        protected void SetError(string a_strErrorMessage,int  a_strErrorCode, Exception ex)
        {
            // The status text "FAILED" matters: IsSuccessfull() checks for words such as
            // "success", and "FAILED" contains none of them.
            m_strResponseStatus = "FAILED";
            m_strErrorMessage = a_strErrorMessage;
            m_iErrorCode = a_strErrorCode;
            m_objException = ex;
        }

        /// <summary>
        /// Gets the signing certificates as array.
        /// </summary>
        /// <returns>The array of <c>X509Certificate</c> object retrieved from the SAOP response.</returns>
		public X509Certificate[] GetSigningCertificates()
		{
            return m_objSigningCertificates;
		}

        /// <summary>
        /// Checks the response of the request <para></para>
        /// If the response was success, the returned value is true otherwise false
        /// </summary>
        /// <returns>boolean</returns>
        [Obsolete("This method has been marked as obsolete because of typo in method name. This metod would be removed from API in Client SDK v4.5 or later so use the method IsSuccessful() instead.")]
        public bool IsSuccessfull()
        {
            // Substring checks, mostly lowercased, so "SUCCESS", "Success" and "successful" all
            // pass. "pending" and "declined" also count as true here. "InsufficientInformation" is
            // matched case-sensitively, unlike the others. A null status throws
            // NullReferenceException.
            if (m_strResponseStatus.ToLower().Contains("success") || m_strResponseStatus.ToLower().Contains("granted") || m_strResponseStatus.ToLower().Contains("grantedwithmods") || m_strResponseStatus.ToLower().Contains("successful") || m_strResponseStatus.ToLower().Contains("okay") || m_strResponseStatus.Contains("InsufficientInformation") || m_strResponseStatus.ToLower().Contains("pending") || m_strResponseStatus.ToLower().Contains("declined") )
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// Checks the response of the request <para></para>
        /// If the response was success, the returned value is true otherwise false
        /// </summary>
        /// <returns>boolean</returns>
        public bool IsSuccessful()
        {
            // Delegates so both names keep the same status rules until the obsolete one is
            // removed.
            return IsSuccessfull();
        }

        /// <summary>
        /// This method can be used to retrieve the 
        /// status of response
        /// </summary>
        /// <returns>Status of the response. Valid values are success or failed</returns>
        public string GetStatus()
        {
            return m_strResponseStatus;
        }

        /// <summary>
        /// This method can be used to retrieve the 
        /// The error message returned from ADSS Server if any 
        /// occure during the communication or at the server side. 
        /// </summary>
        /// <returns>Error message.</returns>
        public string GetErrorMessage()
        {
            return m_strErrorMessage;
        }

        /// <summary>
        /// This method can be used to retrieve the 
        /// The error code returned from ADSS Server at the server side if any 
        /// occured during the promcess at the Server.
        /// </summary>
        /// <returns>Error Code.</returns>
        public int GetErrorCode()
        {
            return m_iErrorCode;
        }

        /// <summary>
        /// This method can be used to retrieve the reference
        /// of the exception object if any occure during the communication with
        /// ADSS Server
        /// </summary>
        /// <returns>Reference of the exception object returned back to caller application</returns>
        public Exception GetException()
        {
            return m_objException;
        }

        /// <summary>
        /// Checks whether this response has encountered an error because of
        /// the invalid parameters to the service. 
        /// </summary>
        /// <returns>true, if the service encountered an error while processing the parameters, false otherwise.</returns>
        public bool ContainsException()
        {
            // Only reports whether an exception object was stored. SetError calls made with a null
            // exception leave this false even though the status is FAILED.
            return (m_objException == null) ? false : true;
        }

        /// <summary>
        /// 
        /// Returns the request identifier supplied by the web service in the
        /// response. 
        /// 
        /// If the response from web service does not contain any request identifier, 
        /// this method returns an empty string.
        /// 
        /// </summary>
        /// <returns>The request identifier as supplied by the service.</returns>
        public System.String GetRequestId()
        {
            return m_strRequestId;
        }



	}
}
