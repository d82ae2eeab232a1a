/*
 * Downloads the package of documents to sign as a zip, unpacks it and checks its contents, leaving
 * each result in the shared signing state. The three stages must run in order: each reads the path
 * the one before stored in State (ZippedDocumentsToSignPath, then ExtractedDocumentsToSignPath),
 * and the last sets State.Documents for later steps. Any exception ends the step through the base
 * class.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Entities;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Util.Interfaces;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.IoC;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.UIServices;
using Ionic.Zip;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Tasks
{
   public class DocumentsToSignRetriever : SigningStepBase
   {
      private readonly IFileInfoParser _parser;
      private readonly IApplicationSettings _settings;

      public DocumentsToSignRetriever(IResolver resolver) : base(resolver)
      {
         _parser = resolver.Get<IFileInfoParser>();
         _settings = resolver.Get<IApplicationSettings>();
      }

      protected override async Task StartInternal()
      {
         await RetrieveDocumentsToSign();
         await UnzipDocumentsToSign();
         AllDocumentsExist();
      }

      private async Task RetrieveDocumentsToSign()
      {
         // The returned stream is written to a new GUID-named .zip in the temp directory, so
         // repeated runs do not collide on the file name.
         Stream data = ClientFactory.BuildTaskSigningService().RetrieveDocumentsToSign(Arguments.UserId, Arguments.DocumentsToSign.ToArray());

         var tempFileName = Guid.NewGuid() + ".zip";
         var tempFilePath = Path.Combine(_settings.TempDirectory, tempFileName);
         using (var tempFile = new FileStream(tempFilePath, FileMode.Create))
         {
            await data.CopyToAsync(tempFile);
         }
         State.ZippedDocumentsToSignPath = tempFilePath;
      }

      private async Task UnzipDocumentsToSign()
      {
         // Zip reading and extraction are synchronous, so they run on the thread pool; each run
         // extracts into a fresh GUID-named folder.
         await Task.Run(() =>
         {
            var folderName = Path.Combine(_settings.TempDirectory, Guid.NewGuid().ToString());
            Directory.CreateDirectory(folderName);
            var zip = ZipFile.Read(State.ZippedDocumentsToSignPath);
            Directory.CreateDirectory(folderName);
            // Every entry is checked before anything is extracted, so one bad entry stops the
            // whole extraction; entries with the same name then overwrite each other silently.
            EnsureEntriesStayInFolder(zip, folderName);
            zip.ExtractAll(folderName, ExtractExistingFileAction.OverwriteSilently);
            State.ExtractedDocumentsToSignPath = folderName;
         });
      }

      private static void EnsureEntriesStayInFolder(ZipFile zip, string folderName)
      {
         var basePath = Path.GetFullPath(folderName);
         // The trailing separator stops a sibling folder from passing the prefix test: with base
         // C:\t\abc, the path C:\t\abcd\x.pdf does not start with C:\t\abc\, and an entry ..\x.pdf
         // resolves to C:\t\x.pdf and throws.
         if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
         {
            basePath += Path.DirectorySeparatorChar;
         }
         foreach (ZipEntry entry in zip)
         {
            var targetPath = Path.GetFullPath(Path.Combine(basePath, entry.FileName));
            if (!targetPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
               throw new InvalidDataException($"Document package contains an entry outside the extraction folder: {entry.FileName}");
            }
         }
      }

      private void AllDocumentsExist()
      {
         var folder = State.ExtractedDocumentsToSignPath;
         var documentsInfo = _parser.Parse(folder);
         // State.Documents is set only when the parsed package passes IsValid.
         if (!documentsInfo.IsValid())
         {
            throw new ArgumentException("Document package has insufficient files");
         }
         State.Documents = documentsInfo;
      }
   }
}
