/*
 * Dispatches one parsed GoSign request to a handler that is configured per workflow. A
 * workflow-type request skips the lookup and returns the contents of the workflow file, whose path
 * GoSignHttpHandler keeps in a static field. Any other request is checked against the WorkFlow
 * loaded by WorkFlowMappingProcessor. Its target class is then created by reflection from the
 * named library, cached in the HTTP session under the class name, and the configured method is
 * called with the context, the request and the operation's parameter table. Failures, including
 * exceptions, come back as FAILED responses carrying the request id rather than being thrown.
 */
using System;
using System.Collections;
using System.Web;
using Com.Dallanix.ADSS.Client.API.GoSign.Protocol;
using Com.Dallanix.ADSS.Client.API.Util;
using System.Reflection;

namespace Com.Dallanix.ADSS.Client.API.GoSign
{
    public class GoSignHandler
    {
        /// <summary>
        /// Context of the current HTTP call. Its Session holds the cached handler instances, and it
        /// is passed on as the first argument of the invoked method.
        /// </summary>
        private HttpContext m_objServletRequest;
        private GoSignRequest m_objGoSignRequest;

        public GoSignHandler(HttpContext a_objServletRequest, GoSignRequest a_objGoSignRequest)
        {
            this.m_objServletRequest = a_objServletRequest;
            this.m_objGoSignRequest = a_objGoSignRequest;
        }

        /// <summary>
        /// The checks run in order: workflow listing, workflow found, id match, request type
        /// configured. The first check that fails sets the FAILED message.
        /// </summary>
        public GoSignResponse Process()
        {
            GoSignResponse objGoSignRes = null;
            try
            {                
                string strRequestType = this.m_objGoSignRequest.GetRequestType();
                LogManager.LogDebug(GetType(), "Request Type : " + strRequestType);
               
                // A workflow request needs no workflow id, so it returns before the mapping lookup
                // below.
                if (this.m_objGoSignRequest.GetRequestType().Equals(GoSignRequest.REQUEST_TYPE_WORKFLOW))
                {
                    return GenerateWorkflowXmlResponse();
                }

                // Null when the id is not among the workflows loaded when the HTTP handler was
                // constructed, which leads to the first FAILED branch.
                WorkFlow objWkFlow = WorkFlowMappingProcessor.GetWorkFlowMapping(this.m_objGoSignRequest.GetWorkFlowId());
                LogManager.LogDebug(GetType(), "Loading Workflow configuration...");
                if (objWkFlow == null)
                {
                    objGoSignRes = new GoSignResponse("FAILED");
                    objGoSignRes.SetRequestId(this.m_objGoSignRequest.GetRequestId());
                    objGoSignRes.SetResultMessage("Workflow configuration is not available, so required operation can't be performed");
                    return objGoSignRes;
                }

                LogManager.LogDebug(GetType(), "Matching Workflow Id...");
                if (!objWkFlow.GetID().Equals(this.m_objGoSignRequest.GetWorkFlowId()))
                {
                    objGoSignRes = new GoSignResponse("FAILED");
                    objGoSignRes.SetRequestId(this.m_objGoSignRequest.GetRequestId());
                    objGoSignRes.SetResultMessage("Workflow Id mismatching, so required operation can't be performed");
                    return objGoSignRes;
                }

                LogManager.LogDebug(GetType(), "Matching  Workflow request type: " + strRequestType);
                // The operations table is keyed by request type, so a type not listed for this
                // workflow is refused here before any class is loaded.
                if (!objWkFlow.GetOperations().ContainsKey(strRequestType))
                {
                    objGoSignRes = new GoSignResponse("FAILED");
                    objGoSignRes.SetRequestId(this.m_objGoSignRequest.GetRequestId());
                    objGoSignRes.SetResultMessage("Workflow Request Type configuration mismatching, so required operation can't be performed");
                    return objGoSignRes;
                }

                WorkFlowRequest objWFRequest = (WorkFlowRequest)objWkFlow.GetOperations()[strRequestType];
                String strTargetLibrary = objWkFlow.GetTargetLibrary();
                String strTargetClass = objWkFlow.GetTargetClass();
                String strMethod = objWFRequest.GetMethod();
                LogManager.LogDebug(GetType(), "Target library: " + strTargetLibrary);
                LogManager.LogDebug(GetType(), "Target class: " + strTargetClass);
                LogManager.LogDebug(GetType(), "Target method: " + strMethod);

                AssemblyName asm = new AssemblyName(strTargetLibrary);
                LogManager.LogDebug(GetType(), "Loading class: " + strTargetClass);
                object objHandler = null;

                // The cache key is the class name alone. One instance per class is reused across
                // all requests of the same session, and two workflows naming the same class share
                // that instance even if their libraries differ. Any state the instance keeps
                // therefore persists between calls.
                objHandler = m_objServletRequest.Session[strTargetClass];
                if (objHandler == null)
                {
                    // Assembly.CreateInstance needs a public parameterless constructor and returns
                    // null when the type is not found. A null here makes the GetType call below
                    // throw, and the catch turns that into a FAILED response.
                    objHandler = System.Reflection.Assembly.Load(asm).CreateInstance(strTargetClass);
                    m_objServletRequest.Session[strTargetClass] = objHandler;
                    LogManager.LogDebug(GetType(), "Handler Object created and stored in session: " + strTargetClass);
                }
                else
                {
                    LogManager.LogDebug(GetType(), "Handler Object loaded from session: " + strTargetClass);
                }

                
                // GetMethod matches the signature exactly, so the target method must declare these
                // three parameter types in this order. If nothing matches, GetMethod returns null
                // and Invoke then throws into the catch.
                Type[] parameterTypes = new Type[3];
                parameterTypes[0] = typeof(HttpContext);
                parameterTypes[1] = typeof(GoSignRequest);
                parameterTypes[2] = typeof(Hashtable);

                object[] parameters = new object[3];
                parameters[0] = m_objServletRequest;
                parameters[1] = m_objGoSignRequest;
                parameters[2] = objWFRequest.GetParameters();

                LogManager.LogDebug(GetType(), "Invoking method: " + strMethod);
                MethodInfo objMethodInfo = objHandler.GetType().GetMethod(strMethod, parameterTypes);
                // Exceptions raised inside the invoked method arrive wrapped in a
                // TargetInvocationException, so the catch reports the wrapper's message. A null
                // return makes the logging below throw and also ends as FAILED.
                objGoSignRes = (GoSignResponse)objMethodInfo.Invoke(objHandler, parameters);
                LogManager.LogDebug(GetType(), "Method invoked successfully: "+strMethod );
                LogManager.LogDebug(GetType(), "Custom handler response status: " + objGoSignRes.GetResultMajor());
                LogManager.LogDebug(GetType(), "Custom handler response message: " + objGoSignRes.GetResultMessage());
            }
            catch (Exception objEx)
            {
                objGoSignRes = new GoSignResponse("FAILED");
                objGoSignRes.SetRequestId(this.m_objGoSignRequest.GetRequestId());
                objGoSignRes.SetResultMessage("An internal error occurred while processing the request ," + objEx.Message);
                LogManager.LogException(GetType(), objEx);
            }
            return objGoSignRes;
           
        }

        /// <summary>
        /// Reads the whole workflow file into the response document. A missing or unreadable file
        /// gives a FAILED response with the exception message. The path is only set once a
        /// GoSignHttpHandler has been constructed.
        /// </summary>
        private GoSignResponse GenerateWorkflowXmlResponse()
        {
            GoSignResponse objGoSignRes = null;
            try
            {
                string strFilePath = GoSignHttpHandler.m_strWorkFlowFilePath;
                LogManager.LogDebug(GetType(), "Loading Work Flow file from : " + strFilePath);
                objGoSignRes = new GoSignResponse(GoSignResponse.SUCCESS);
                objGoSignRes.SetRequestId(this.m_objGoSignRequest.GetRequestId());
                objGoSignRes.SetDocument(Util.Util.ReadFile(strFilePath));
                return objGoSignRes;
            }
            catch (Exception objEx)
            {
                LogManager.LogException(GetType(), objEx);
                objGoSignRes = new GoSignResponse(GoSignResponse.FAILED);
                objGoSignRes.SetRequestId(this.m_objGoSignRequest.GetRequestId());
                objGoSignRes.SetResultMessage("An Internal error occurred while processing the request , " + objEx.Message);
                return objGoSignRes;
            }
        }
    }
}
