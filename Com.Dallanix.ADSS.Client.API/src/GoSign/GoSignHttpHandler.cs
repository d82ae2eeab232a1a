/*
 * Serves GoSign requests over HTTP as an ASP.NET handler. The constructor reads three appSettings:
 * an optional log path, the workflow mapping file (handed to WorkFlowMappingProcessor.Init), and
 * the workflow file, whose full path it publishes in a static field for GoSignHandler. Each
 * request body is read as multipart with a GoSignRequest part and an optional Document part,
 * passed to GoSignHandler, and answered with a multipart body holding the XML response plus the
 * returned document when one is set. ServletHttpConnection adapts the HttpContext to the
 * HttpConnection interface that the multipart parser and composer use.
 */
using System;
using System.Web;
using Com.Dallanix.ADSS.Client.API.GoSign.Protocol;
using Com.Dallanix.ADSS.Client.API.Multipart;
using Com.Dallanix.ADSS.Client.API.Util;
using System.Web.Configuration;
using System.Web.SessionState;

namespace Com.Dallanix.ADSS.Client.API.GoSign
{
    public class GoSignHttpHandler : IHttpHandler , IRequiresSessionState
    {
        private static string DOCUMENT                  = "Document";
        private static string GOSIGN_REQUEST             = "GoSignRequest";
        private static string GOSIGN_RESPONSE            = "GoSignResponse";
        private static string GOSIGN_HANDLER_MAPPINGS    = "GOSIGN_HANDLER_MAPPINGS";
        private static string GOSIGN_HANDLER_LOG_PATH    = "GOSIGN_HANDLER_LOG_PATH";
        private static string GOSIGN_WORKFLOW = "GOSIGN_WORKFLOW";
        /// <summary>
        /// Set by the constructor and read by GoSignHandler when a workflow listing is requested;
        /// it stays null until a handler has been created.
        /// </summary>
        public static string m_strWorkFlowFilePath = null;

        public GoSignHttpHandler()
        {           
            try
            {
                // LogManager.Init is only called for a non-empty setting; otherwise it is skipped.
                string LogPath = WebConfigurationManager.AppSettings.Get(GOSIGN_HANDLER_LOG_PATH);
                if (LogPath != null && !LogPath.Equals(""))
                {
                    LogManager.Init(LogPath);                   
                }
                LogManager.LogDebug(GetType(), "Initializing HttpHandler...");

                string strPath = WebConfigurationManager.AppSettings.Get(GOSIGN_HANDLER_MAPPINGS);
                // The settings hold paths relative to the application's physical root. A missing
                // setting concatenates as empty, which leaves just the root path.
                string actualPath = System.Web.Hosting.HostingEnvironment.ApplicationPhysicalPath + strPath;
                LogManager.LogDebug(GetType(), "Mapping file path: " + actualPath);

                LogManager.LogDebug(GetType(), "Hosting Enviornment : " + System.Web.Hosting.HostingEnvironment.ApplicationPhysicalPath);

                string strWorkFlowFilePath = WebConfigurationManager.AppSettings.Get(GOSIGN_WORKFLOW);
                m_strWorkFlowFilePath = System.Web.Hosting.HostingEnvironment.ApplicationPhysicalPath + strWorkFlowFilePath;
                LogManager.LogDebug(GetType(), "WorkFlow file path :" + m_strWorkFlowFilePath);
              
                // Clears and reloads the static workflow table, so every construction of this
                // handler rereads the mapping file. A parse error is logged and rethrown, which
                // fails the handler's creation.
                WorkFlowMappingProcessor.Init(actualPath);
                LogManager.LogDebug(GetType(), "HttpHandler initialized successfully");
            }
            catch (Exception objEx)
            {
                LogManager.LogException(GetType(), objEx);
                throw objEx;
            }
        }

        #region IHttpHandler Members

        /// <summary>
        /// True lets ASP.NET reuse one instance for many requests. The instance has only static
        /// fields, and all request state lives in locals.
        /// </summary>
        public bool IsReusable
        {
            get { return true; }
        }

        /// <summary>
        /// Implementing IRequiresSessionState is what gives context.Session a value here, and that
        /// lets GoSignHandler cache handler objects in it.
        /// </summary>
        public void ProcessRequest(System.Web.HttpContext context)
        {  
           try
            {
                LogManager.LogDebug(GetType(), "Request received...");
                LogManager.LogDebug(GetType(), "Request Session Id: " + context.Session.SessionID);

                ServletHttpConnection conn = new ServletHttpConnection(context);
                HttpMultipartParser parser = new HttpMultipartParser(conn);
                GoSignRequest objGoSignReq = new GoSignRequest();
                
                // The GoSignRequest part is always parsed. The Document part is optional and is
                // attached only when the parser returns data for it.
                byte[] arrGoSignRequest = parser.GetData(GoSignHttpHandler.GOSIGN_REQUEST);
                objGoSignReq.Parse(arrGoSignRequest);

                byte[] arrDocument = parser.GetData(DOCUMENT);
                if (arrDocument != null)
                {
                    objGoSignReq.SetDocument(arrDocument);
                }

                LogManager.LogDebug(GetType(), "Initiating GoSignHandler...");
                GoSignHandler objGoSignHandler = new GoSignHandler(context, objGoSignReq);                
                // Process reports its own failures as FAILED responses, so the catch below only
                // sees errors from multipart parsing, request parsing or response writing.
                GoSignResponse objGoSignRes = objGoSignHandler.Process();
                LogManager.LogDebug(GetType(), "GoSign response status: " + objGoSignRes.GetResultMajor());

                LogManager.LogDebug(GetType(), "Initiating HTTPMultipartComposer...");
                byte[] arrGoSignResponseToByte = Util.Util.XmlElementToByte(objGoSignRes.ToXML().DocumentElement);
                
                HttpMultipartComposer httpComposer = new HttpMultipartComposer(conn);
                // The XML response is always the first part; the document part follows only when
                // the handler set one.
                httpComposer.SetParameter(GOSIGN_RESPONSE, "gosign_response.xml", arrGoSignResponseToByte);

                if (objGoSignRes.GetDocument() != null)
                {
                    httpComposer.SetParameter(GoSignHttpHandler.DOCUMENT, "Document", objGoSignRes.GetDocument());
                }

                LogManager.LogDebug(GetType(), "Sending multiPart response back to client...");
                httpComposer.Send();
                LogManager.LogDebug(GetType(), "MultiPart response sent to client successfully");
            }
            catch (Exception objEx)
            {
                LogManager.LogException(GetType(), objEx);
                throw objEx;
            }
        }

        #endregion
    }

    public class ServletHttpConnection : HttpConnection
    {
        private HttpContext context;

        public ServletHttpConnection(HttpContext a_context)
        {
            this.context = a_context;
        }

        public void SetHeader(String a_strKey, String a_strValue)
        {
            context.Response.AddHeader(a_strKey, a_strValue);
        }

        public String GetHeader(String a_strKey)
        {
            return context.Request.Headers.Get(a_strKey);
        }

        public System.IO.Stream GetInputStream()
        {
            return context.Request.InputStream;
        }

        public System.IO.Stream GetOutputStream()
        {
            return context.Response.OutputStream;
        }
    }
}
