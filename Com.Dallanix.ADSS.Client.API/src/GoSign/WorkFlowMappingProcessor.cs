/*
 * Loads the workflow mapping XML into a static table keyed by workflow id, from which
 * GoSignHandler fetches one WorkFlow per request. Init empties the table and parses the file in
 * three levels. Each child of the root becomes a WorkFlow built from its id, name, class and
 * library attributes. Each child of that becomes a WorkFlowRequest from its type and method
 * attributes, and the children of its first Parameters element become a parameter table mapping id
 * to element text. Text and comment nodes are skipped at every level.
 */
using System;
using System.Xml;
using Com.Dallanix.ADSS.Client.API.Util;
using System.Collections;

namespace Com.Dallanix.ADSS.Client.API.GoSign
{
    public class WorkFlowMappingProcessor
    {

        private static string WORKFLOW = "WorkFlow";
        private static string REQUEST = "Request";
        private static string PARAMETERS = "Parameters";
        private static string PARAMETER = "Parameter";
        private static string ID_ATTR = "id";
        private static string NAME_ATTR = "name";
        private static string TYPE_ATTR = "type";
        private static string CLASS_ATTR = "class";
        private static string LIB_ATTR = "library";
        private static string METHOD_ATTR = "method";


        /// <summary>
        /// Shared by all callers in the process. Init clears it before parsing, so if parsing
        /// throws part-way, the table keeps the workflows added before the error.
        /// </summary>
        private static Hashtable m_htWorkFlows = new Hashtable();

        public static void Init(string a_strMappingFilePath)
        {
            m_htWorkFlows.Clear();
            Parse(a_strMappingFilePath);
        }

        /// <summary>
        /// Returns null for an unknown id rather than throwing; a null id would make
        /// Hashtable.ContainsKey throw ArgumentNullException.
        /// </summary>
        public static WorkFlow GetWorkFlowMapping(string a_strWorkFlowId)
        {
            if (m_htWorkFlows.ContainsKey(a_strWorkFlowId))
            {
                return (WorkFlow)m_htWorkFlows[a_strWorkFlowId];
            }
            return null;
        }

        private static void Parse(string a_strMappingFilePath)
        {
            try
            {                
                byte[] arrFile = Util.Util.ReadFile(a_strMappingFilePath);
                XmlDocument objXmlDoc = Util.Util.CreateXmlDocument(arrFile);
                XmlElement objRootElement = objXmlDoc.DocumentElement;
                XmlNodeList arrWorkFlowNodes = objRootElement.ChildNodes;

                XmlNode objItem = null;
                WorkFlow objWorkflow = null;
                XmlNode objSubItem = null;
                XmlAttributeCollection objSubItemAttrs = null;
                XmlAttributeCollection objAttrs = null;
                String strValue;

                foreach (XmlNode objWorkFlowNode in arrWorkFlowNodes)
                {
                    objItem = null;
                    objWorkflow = null;
                    objAttrs = null;
                    objSubItem = null;
                    objSubItemAttrs = null;
                    // Only XmlText and XmlComment nodes are filtered out, matched by type name;
                    // any other node reaching here is read as a workflow element.
                    if (!objWorkFlowNode.GetType().ToString().Equals("System.Xml.XmlText")
                        && !objWorkFlowNode.GetType().ToString().Equals("System.Xml.XmlComment"))
                    {
                        objWorkflow = new WorkFlow();
                        objSubItemAttrs = objWorkFlowNode.Attributes;
                        // GetNamedItem returns null for a missing attribute, so id, name, class
                        // and library are all required. Without one of them the InnerText read
                        // throws and the whole load fails.
                        objSubItem = objSubItemAttrs.GetNamedItem(ID_ATTR);
                        strValue = objSubItem.InnerText;
                        objWorkflow.SetID(strValue);

                        objSubItem = objSubItemAttrs.GetNamedItem(NAME_ATTR);
                        strValue = objSubItem.InnerText;
                        objWorkflow.SetName(strValue);

                        objSubItem = objSubItemAttrs.GetNamedItem(CLASS_ATTR);
                        strValue = objSubItem.InnerText;
                        objWorkflow.SetTargetClass(strValue);

                        objSubItem = objSubItemAttrs.GetNamedItem(LIB_ATTR);
                        strValue = objSubItem.InnerText;
                        objWorkflow.SetTargetLibrary(strValue);


                        XmlNodeList arrRequests = objWorkFlowNode.ChildNodes;
                        Hashtable htRequests = new Hashtable();

                        foreach (XmlNode objOperationNode in arrRequests)
                        {
                            WorkFlowRequest objWfRequest = null;
                            if (!objOperationNode.GetType().ToString().Equals("System.Xml.XmlText")
                                && !objOperationNode.GetType().ToString().Equals("System.Xml.XmlComment"))
                            {
                                objWfRequest = new WorkFlowRequest();
                                objSubItemAttrs = objOperationNode.Attributes;

                                objSubItem = objSubItemAttrs.GetNamedItem(TYPE_ATTR);
                                strValue = objSubItem.InnerText;
                                objWfRequest.SetType(strValue);

                                objSubItem = objSubItemAttrs.GetNamedItem(METHOD_ATTR);
                                strValue = objSubItem.InnerText;
                                objWfRequest.SetMethod(strValue);

                                // GetElementsByTagName searches all descendants, not just direct
                                // children, and only the first Parameters element found is used.
                                // When there is none, or it has no children, SetParameters is
                                // never called for this request.
                                XmlNodeList arrParamsNode = ((XmlElement)objOperationNode).GetElementsByTagName(PARAMETERS);
                                if (arrParamsNode != null && arrParamsNode.Count > 0)
                                {
                                    XmlNode objParamsNode = arrParamsNode.Item(0);
                                    if (objParamsNode != null)
                                    {
                                        XmlNodeList arrParams = objParamsNode.ChildNodes;
                                        if (arrParams != null && arrParams.Count > 0)
                                        {
                                            Hashtable htParams = new Hashtable();

                                            foreach (XmlNode objParam in arrParams)
                                            {
                                                if (!objParam.GetType().ToString().Equals("System.Xml.XmlText")
                                                    && !objParam.GetType().ToString().Equals("System.Xml.XmlComment"))
                                                {
                                                    objAttrs = objParam.Attributes; 
                                                    // Each parameter is keyed by its id attribute and
                                                    // valued by its element text. For example, an
                                                    // element with id "x" and text "y" adds x → y. A
                                                    // repeated id makes Hashtable.Add throw and aborts
                                                    // the load.
                                                    objSubItem = objAttrs.GetNamedItem(ID_ATTR);
                                                    string strParamName = objSubItem.InnerText;
                                                    string strParamValue = objParam.InnerText;                                                   
                                                    htParams.Add(strParamName, strParamValue);

                                                    // The same table object is passed on every pass, so
                                                    // once the loop ends the request holds all of its
                                                    // parameters.
                                                    objWfRequest.SetParameters(htParams);
                                                }
                                            }
                                        }
                                    }
                                }
                                // Entries are keyed by the value of objWfRequest.GetType(); a
                                // duplicate key makes Hashtable.Add throw.
                                htRequests.Add(objWfRequest.GetType(), objWfRequest);
                            }
                        }
                        objWorkflow.SetOperations(htRequests);
                        // A second workflow with the same id makes Add throw, which stops the load
                        // with the earlier workflows already in the table.
                        m_htWorkFlows.Add(objWorkflow.GetID(), objWorkflow);
                    }
                }
            }
            catch (Exception objEX)
            {
                // Rethrows to the caller, so GoSignHttpHandler's constructor sees the failure.
                throw objEX;
            }
        }
    }

}
