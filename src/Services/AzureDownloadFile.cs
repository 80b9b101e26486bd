/*
 * Downloads one Azure blob, addressed by the SAS URL handed to the base class, into a local file,
 * and reports failures through the TransferCompleted event instead of throwing them. Download
 * claims the object under WorkingLock, so each instance can run at most one download. It then
 * wraps the destination file in a ProgressStream for progress events and starts the blob download
 * asynchronously. When the transfer ends, the completion callback copies the blob's creation time
 * onto the local file.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Security;
using Microsoft.WindowsAzure.Storage.Blob;
using PelteMex.Services.AzureBlobTransfer;

namespace PelteMex.Services
{
    public class AzureDownloadFile : AzureFileServiceBase
    {
        public AzureDownloadFile(string sasUrl) : base(sasUrl)
        {
        }

        /// <summary>
        /// Downloads the file specified by the initialized SAS URL and saves it to the supplied destination path
        /// </summary>
        /// <param name="activityID">The activity ID for the Downloaded asset</param>
        /// <param name="downloadFileName">The destination path and file to save the file to</param>
        /// <returns>An awaitable Task object</returns>
        public async Task Download(long activityID, string downloadFileName)
        {
            try
            {
                // The flag is checked and set under one lock, so two concurrent calls cannot both
                // start. The second call throws, and the catch below turns that into a
                // TransferCompleted event.
                lock (WorkingLock)
                {
                    if (!Working)
                        Working = true;
                    else
                        throw new Exception("File Download already initiated. Create new AzureDownloadFile object to initiate a new file download.");
                }

                asyncOp = AsyncOperationManager.CreateOperation(blob);
                TransferType = TransferTypeEnum.Download;
                // The attributes are loaded here so that Properties.Length and Properties.Created
                // are filled in before they are read.
                blob.FetchAttributes();
                var destFile = new FileStream(downloadFileName, System.IO.FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite);
                // OpenOrCreate keeps an existing file's contents, so truncating removes leftover
                // bytes from an older, longer file.
                destFile.SetLength(0);//Make sure the file is 0-length.
                var pstream = new ProgressStream(destFile);
                pstream.ProgressChanged += pstream_ProgressChanged;
                pstream.SetLength(blob.Properties.Length);

                BlobRequestOptions requestOptions = new BlobRequestOptions
                {
                    ParallelOperationThreadCount = 10
                };
                // The state object carries the file name into BlobTransferCompletedCallback, which
                // reads it back from result.AsyncState.
                AsyncResult = blob.BeginDownloadToStream(pstream, null, requestOptions, null, BlobTransferCompletedCallback,
                    new BlobTransferAsyncState(blob, pstream, downloadFileName));

                // FromAsync with an empty end method only waits for completion; the outcome is
                // handled in the callback.
                await Task.Factory.FromAsync(AsyncResult, _ => { });
            }
            catch (SecurityException se)
            {
                // Exceptions are reported through TransferCompleted and not rethrown, so awaiting
                // Download does not surface them; subscribers must inspect the event args.
                AsyncCompletedEventArgs e = new AsyncCompletedEventArgs(se, false, null);
                TransferCompleted?.Invoke(this, e);
            }
            catch (Exception e)
            {

                AsyncCompletedEventArgs a = new AsyncCompletedEventArgs(e, false, null);
                TransferCompleted?.Invoke(this, a);
            }


        }

        internal override void BlobTransferCompletedCallback(IAsyncResult result)
        {
            base.BlobTransferCompletedCallback(result);
            BlobTransferAsyncState ar = (BlobTransferAsyncState)result.AsyncState;

            // The creation time is stamped only when the transfer was not cancelled and the file
            // exists.
            if (!ar.Cancelled)
            {
                if (File.Exists(ar.FileName))
                {
                    File.SetCreationTimeUtc(ar.FileName, ((CloudBlob)blob).Properties.Created.Value.UtcDateTime);
                }

                
            }
        }
    }
}
