/*
 * Adapts the plain-HTTP service client to the ITaskSigningService interface of the HTTPS service
 * reference, so callers work with one interface whichever transport ServiceClientFactory picks.
 * Every member forwards its arguments in order to the wrapped client and returns its result
 * unchanged; only LogEntry needs converting, because the two references declare separate types.
 */
using System.IO;
using System.Threading.Tasks;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.TaskSigningService;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.TaskSigningServiceNoHttps;
using ITaskSigningService = ZalmeVel.Dss.Desktop.Sbr.Presentation.TaskSigningService.ITaskSigningService;
using LogEntry = ZalmeVel.Dss.Desktop.Sbr.Presentation.TaskSigningService.LogEntry;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Util
{
    class TaskSigningServiceProxy : ITaskSigningService
    {
        private readonly TaskSigningServiceNoHttps.TaskSigningServiceClient _target;

        public TaskSigningServiceProxy(TaskSigningServiceNoHttps.TaskSigningServiceClient target)
        {
            this._target = target;
        }
        public int LogError(int userId, LogEntry l)
        {
            return _target.LogError(userId, Convert(l));
        }

        /// <summary>
        /// Copies Item, Message, Method, Type and Username one by one into the plain-HTTP LogEntry;
        /// only these five fields are carried across.
        /// </summary>
        private TaskSigningServiceNoHttps.LogEntry Convert(LogEntry l)
        {
            return new TaskSigningServiceNoHttps.LogEntry { Item = l.Item, Message = l.Message, Method = l.Method, Type = l.Type, Username = l.Username };
        }

        public Task<int> LogErrorAsync(int userId, LogEntry l)
        {
            return _target.LogErrorAsync(userId, Convert(l));
        }

        public Stream RetrieveDocumentsToSign(int userId, int[] documentIds)
        {
            return _target.RetrieveDocumentsToSign(userId, documentIds);
        }

        public Task<Stream> RetrieveDocumentsToSignAsync(int userId, int[] documentIds)
        {
            return _target.RetrieveDocumentsToSignAsync(userId, documentIds);
        }

        public void StoreSignedDocuments(int externalId, int userId, byte[] document)
        {
            _target.StoreSignedDocuments(externalId, userId, document);
        }

        /// <summary>
        /// The first argument is forwarded by position, so the external id FileUploader passes
        /// reaches the same parameter as externalId in StoreSignedDocuments.
        /// </summary>
        public Task StoreSignedDocumentsAsync(int taskId, int userId, byte[] document)
        {
            return _target.StoreSignedDocumentsAsync(taskId, userId, document);
        }

        public string UpdateToken(int userId, string userToken)
        {
            return _target.UpdateToken(userId, userToken);
        }

        public Task<string> UpdateTokenAsync(int userId, string userToken)
        {
            return _target.UpdateTokenAsync(userId, userToken);
        }

        /// <summary>
        /// The token travels as an argument here; the plain-HTTP client built by
        /// ServiceClientFactory has no credentials set.
        /// </summary>
        public void StoreSignedByVersion(int userId, string token, int externalId, string signedBy)
        {
            _target.StoreSignedByVersion(userId,token,externalId, signedBy);
        }

        public Task StoreSignedByVersionAsync(int userId, string token, int externalId, string signedBy)
        {
            return _target.StoreSignedByVersionAsync(userId,token,externalId, signedBy);
        }
    }
}
