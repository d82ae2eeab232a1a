/*
 * Builds an XKMS CompoundRequest that wraps a list of validate requests, and turns the reply into
 * a CompoundResult. ToXML calls Generate, which writes the envelope as text into a StringBuilder
 * and then reparses that text into an XmlDocument. For each inner request, Generate reads the Id
 * and Service from that request's own XML form, then lets the request write its body straight into
 * the shared writer. AddRequest accepts any Request, but every list entry must be a
 * ValidateRequest.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using Com.Dallanix.ADSS.Client.API.Util;
using System.Collections;
using System.IO;
using System.Xml.Serialization;


namespace Com.Dallanix.ADSS.Client.API.XKMS
{
    public class CompoundRequest : Request
    {
        private ArrayList m_lstRequests = new ArrayList();

        /// <summary>
        /// Uses the caller's list as is, replacing the empty default. A null list makes AddRequest
        /// and ToXML fail with NullReferenceException, and AddRequest also grows the caller's list.
        /// </summary>
        public CompoundRequest(ArrayList a_listRequest) : base(null)
        {
            m_lstRequests = a_listRequest;
        }

        /// <summary>
        /// Accepts any Request, but Generate casts each entry to ValidateRequest, so any other type
        /// fails later inside ToXML.
        /// </summary>
        public void AddRequest(Request a_objRequest)
        {
            m_lstRequests.Add(a_objRequest);
        }

        public override XmlDocument ToXML()
        {
            XmlDocument xDoc = new XmlDocument();

            string strCompoundRequest = Generate();

            // Reparsing gives callers a DOM instead of text, and it throws if the generated text
            // is not well-formed.
            xDoc.LoadXml(strCompoundRequest);

            return xDoc;
        }

        private string Generate()
        {
            StringBuilder adssCompoundRequest = new StringBuilder();

            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = Encoding.UTF8;
                // An XmlWriter that writes to a StringBuilder produces UTF-16 text, so the
                // Encoding setting does not change the output; the declaration below names UTF-8
                // explicitly.
                XmlWriter objCompoundRequest = XmlWriter.Create(adssCompoundRequest, settings);

                objCompoundRequest.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\"");
                // Declaring ns2, ns4, ns5 and ns6 on the root puts those prefixes in scope for
                // everything the inner requests write below it.
                objCompoundRequest.WriteStartElement("ns3", "CompoundRequest", "http://www.w3.org/2002/03/xkms#");
                objCompoundRequest.WriteAttributeString("xmlns", "ns2", null, "http://www.w3.org/2000/09/xmldsig#");
                objCompoundRequest.WriteAttributeString("xmlns", "ns4", null, "http://www.w3.org/2001/04/xmlenc#");
                objCompoundRequest.WriteAttributeString("xmlns", "ns5", null, "http://www.lsp.eu/2009/04/xkmsExt#");
                objCompoundRequest.WriteAttributeString("xmlns", "ns6", null, "http://www.dallanix.com/xkms");

                // Id and Service are written only when they are set and non-empty.
                if (m_strRequestId != null && !m_strRequestId.Equals(""))
                {
                    objCompoundRequest.WriteAttributeString("Id", m_strRequestId);
                }
                if (m_strRespondAddress != null && !m_strRespondAddress.Equals(""))
                {
                    objCompoundRequest.WriteAttributeString("Service", m_strRespondAddress);
                }

                for (int iCount = 0; iCount < m_lstRequests.Count; iCount++)
                {
                    // Any entry that is not a ValidateRequest throws InvalidCastException here,
                    // and the catch below wraps it.
                    ValidateRequest objValidateRequest = (ValidateRequest)m_lstRequests[iCount];

                    // Passing a null namespace with prefix ns3 resolves to the XKMS namespace
                    // declared on the root.
                    objCompoundRequest.WriteStartElement("ns3", "ValidateRequest", null);
                    // Each inner request carries its own Id and Service, taken from the inner
                    // request's own XML form.
                    XmlElement xInnerRequest = objValidateRequest.ToXML().DocumentElement;
                    string strInnerId = xInnerRequest.GetAttribute("Id");
                    string strInnerService = xInnerRequest.GetAttribute("Service");
                    // GetAttribute returns an empty string for a missing attribute, so the
                    // empty-string checks are what skip absent values.
                    if (strInnerId != null && !strInnerId.Equals(""))
                    {
                        objCompoundRequest.WriteAttributeString("Id", strInnerId);
                    }
                    if (strInnerService != null && !strInnerService.Equals(""))
                    {
                        objCompoundRequest.WriteAttributeString("Service", strInnerService);
                    }
                    // The inner request writes its child content into this open element, so this
                    // call must come after the attributes and before WriteEndElement.
                    objValidateRequest.GetValidateRequestType(objCompoundRequest);

                    objCompoundRequest.WriteEndElement();
                }


                objCompoundRequest.WriteEndElement();

                objCompoundRequest.Flush();
                // Close pushes all buffered output into the StringBuilder, so ToString must run
                // after it to see the full document.
                objCompoundRequest.Close();
            }
            catch (Exception ex)
            {
                // Every failure, including a bad cast or an error from an inner request, surfaces
                // as this one exception, with the original kept as the inner exception.
                throw new Exception("Unable to create signing request soap envelope", ex);
            }

            return adssCompoundRequest.ToString();
        }

        protected override Response ParseResponse(object a_objDocument)
        {
            // The new result carries this request's response signing certificates, which each
            // parsed ValidateResult then receives.
            CompoundResult objCompoundResult = new CompoundResult(m_objResponseSigningCertificates);
            objCompoundResult.Parse(a_objDocument);

            return objCompoundResult;
        }

        protected override Response ParseResponse(String a_strErrorMessage, Exception a_ex)
        {
            // Error path: builds a result from the message and exception without parsing any
            // document.
            CompoundResult objCompoundResult = new CompoundResult(a_strErrorMessage, a_ex);
            return objCompoundResult;
        }
    }
}
