// Stand-in for the task-signing web service that the automatic signing flow of the SBR desktop
// signer talks to (service references TaskSigningService / TaskSigningServiceNoHttps). It hosts the
// same SOAP contract with a plain BasicHttpBinding on loopback only:
//   RetrieveDocumentsToSign  zips every file of the documents folder (the documents and info.json)
//   StoreSignedDocuments     writes the uploaded signature to the store folder
//   StoreSignedByVersion     writes the "signed by" text beside it
//   UpdateToken              issues a new random token
//   LogError                 appends the entry to errors.log in the store folder and returns its id
// Start: mono TaskSigningService.exe <port> <documentsFolder> <storeFolder>
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading;

namespace TaskSigningServiceStandIn
{
    [DataContract(Name = "LogEntry", Namespace = "http://schemas.datacontract.org/2004/07/TaskSigningService")]
    public class LogEntry
    {
        [DataMember] public string Item { get; set; }
        [DataMember] public string Message { get; set; }
        [DataMember] public string Method { get; set; }
        [DataMember] public string Type { get; set; }
        [DataMember] public string Username { get; set; }
    }

    [ServiceContract(Namespace = "http://tempuri.org/", Name = "ITaskSigningService")]
    public interface ITaskSigningService
    {
        [OperationContract] int LogError(int userId, LogEntry logEntry);
        [OperationContract] Stream RetrieveDocumentsToSign(int userId, int[] documentIds);
        [OperationContract] void StoreSignedDocuments(int externalId, int userId, byte[] document);
        [OperationContract] string UpdateToken(int userId, string userToken);
        [OperationContract] void StoreSignedByVersion(int userId, string token, int externalId, string signedBy);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class TaskSigningService : ITaskSigningService
    {
        private readonly string _documentsFolder;
        private readonly string _storeFolder;
        private int _lastLogId;

        public TaskSigningService(string documentsFolder, string storeFolder)
        {
            _documentsFolder = documentsFolder;
            _storeFolder = storeFolder;
            Directory.CreateDirectory(storeFolder);
        }

        public int LogError(int userId, LogEntry logEntry)
        {
            var id = Interlocked.Increment(ref _lastLogId);
            var line = $"{id}\t{userId}\t{logEntry.Type}\t{logEntry.Username}\t{logEntry.Item}\t{logEntry.Method}\t{logEntry.Message}";
            lock (this) File.AppendAllText(Path.Combine(_storeFolder, "errors.log"), line + Environment.NewLine);
            Console.WriteLine("LogError " + line);
            return id;
        }

        public Stream RetrieveDocumentsToSign(int userId, int[] documentIds)
        {
            Console.WriteLine($"RetrieveDocumentsToSign user {userId}, documents {string.Join(",", documentIds ?? new int[0])}");
            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            {
                foreach (var file in Directory.GetFiles(_documentsFolder))
                {
                    archive.CreateEntryFromFile(file, Path.GetFileName(file));
                }
            }
            zip.Position = 0;
            return zip;
        }

        public void StoreSignedDocuments(int externalId, int userId, byte[] document)
        {
            var path = Path.Combine(_storeFolder, $"{externalId}_{userId}_signature.xml");
            File.WriteAllBytes(path, document);
            Console.WriteLine($"StoreSignedDocuments {document.Length} bytes -> {path}");
        }

        public string UpdateToken(int userId, string userToken)
        {
            var token = Guid.NewGuid().ToString("N");
            Console.WriteLine($"UpdateToken user {userId}: {userToken?.Substring(0, Math.Min(3, userToken.Length))}... -> {token.Substring(0, 3)}...");
            return token;
        }

        public void StoreSignedByVersion(int userId, string token, int externalId, string signedBy)
        {
            File.WriteAllText(Path.Combine(_storeFolder, $"{externalId}_{userId}_signedby.txt"), signedBy);
            Console.WriteLine($"StoreSignedByVersion {externalId}: {signedBy}");
        }

        /// <summary>Opens the service on http://127.0.0.1:port/TaskSigningService.svc.</summary>
        public static ServiceHost Start(int port, string documentsFolder, string storeFolder)
        {
            var host = new ServiceHost(new TaskSigningService(documentsFolder, storeFolder));
            var binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue };
            host.AddServiceEndpoint(typeof(ITaskSigningService), binding, $"http://127.0.0.1:{port}/TaskSigningService.svc");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("usage: TaskSigningService.exe <port> <documentsFolder> <storeFolder>");
                return;
            }
            var host = Start(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine($"Task signing stand-in on http://127.0.0.1:{args[0]}/TaskSigningService.svc; Ctrl+C stops it.");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
