/*
 * Reads a CompoundResult reply. The root's attributes give the id, service and result codes, and
 * on success each direct ValidateResult child becomes a ValidateResult object. Parse fills the
 * fields and the results list, while the getters and ToXML only read them back. Until Parse runs,
 * they return nulls or an empty list.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Com.Dallanix.ADSS.Client.API.Util;
using System.Collections.Generic;
namespace Com.Dallanix.ADSS.Client.API.XKMS
{
    public class CompoundResult : Response
    {
        private XmlDocument m_objDocument;
        private string m_strId;
        private string m_strService;
        private string m_strResultMajor;
        private string m_strResultMinor;

        public string GetId() { return m_strId; }
        public string GetResultMajor() { return m_strResultMajor; }
        public string GetResultMinor() { return m_strResultMinor; }

        /// <summary>
        /// Only a successful Parse fills this list, and calling Parse again appends to the same
        /// list.
        /// </summary>
        private List<ValidateResult> m_lstResults = new List<ValidateResult>();
        
        /// <summary>
        /// Returns the live list, so changes made by callers are visible here.
        /// </summary>
        public List<ValidateResult> GetResults()
        {
            return this.m_lstResults;
        }

        protected internal CompoundResult(X509Certificate[] a_objSigningCertificates)
            : base(a_objSigningCertificates)
        {

        }

        /// <summary>
        /// Error form: no document is set, so ToXML returns null and GetResults returns an empty
        /// list.
        /// </summary>
        protected internal CompoundResult(String a_strErrorMessage, Exception a_ex) : base(a_strErrorMessage, a_ex)
        {

        }

        public override void Parse(Object a_objDocument)
        {
            try
            {
                // Keeps the document so ToXML can return it; an argument that is not an
                // XmlDocument throws InvalidCastException.
                this.m_objDocument = (XmlDocument)a_objDocument;

                XmlNode rootNode = ((XmlDocument)a_objDocument).DocumentElement;
                XmlAttributeCollection rootAttributeCollection = rootNode.Attributes;

                if (rootAttributeCollection["Id"] != null)
                {
                    m_strId = rootAttributeCollection["Id"].Value;
                }

                if (rootAttributeCollection["ResultMajor"] != null)
                {
                    m_strResultMajor = rootAttributeCollection["ResultMajor"].Value;
                }

                if (rootAttributeCollection["ResultMinor"] != null)
                {
                    m_strResultMinor = rootAttributeCollection["ResultMinor"].Value;
                }

                if (rootAttributeCollection["Service"] != null)
                {
                    m_strService = rootAttributeCollection["Service"].Value;
                }

                // Contains is an ordinal, case-sensitive substring test, so a value such as one
                // ending in #Success counts as success. A missing ResultMajor goes to the failure
                // branch.
                if (m_strResultMajor != null && m_strResultMajor.Contains("Success"))
                {
                    m_strResponseStatus = "Success";

                    XmlNodeList childNodes = rootNode.ChildNodes;

                    foreach (XmlNode childnode in childNodes)
                    {
                        // Only direct children are checked, and only by local name, so a
                        // ValidateResult under any prefix matches and deeper nested ones are
                        // ignored.
                        if (childnode != null && childnode.LocalName.Equals("ValidateResult"))
                        {
                            // Each child result gets the signing certificates this compound result
                            // was built with.
                            ValidateResult objValidateResult = new ValidateResult(GetSigningCertificates());
                            objValidateResult.GetValidateResultType(childnode);
                            m_lstResults.Add(objValidateResult);
                        }
                    }
                }
                else
                {
                    // Null codes concatenate as empty text, giving "Major Result:  Minor Result: "
                    // when both are absent.
                    m_strErrorMessage = "Major Result: " + m_strResultMajor + " Minor Result: " + m_strResultMinor;
                    m_strResponseStatus = "FAILED";
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Returns the parsed document itself, or null if Parse has not run.
        /// </summary>
        public override XmlDocument ToXML()
        {
            return this.m_objDocument;
        }
    }
}
