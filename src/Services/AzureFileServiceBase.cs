using System;
using System.ComponentModel;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using PelteMex.Services.AzureBlobTransfer;

namespace PelteMex.Services
{
    /// <summary>
    /// One blob transfer through a SAS URL. Progress and completion are raised through the
    /// AsyncOperation the transfer created, so on the thread that started it where that thread has
    /// a synchronization context.
    /// </summary>
    public abstract class AzureFileServiceBase
    {
        protected readonly object WorkingLock = new object();
        protected bool Working;
        protected AsyncOperation asyncOp;
        protected ICloudBlob blob;
        internal TransferTypeEnum TransferType;

        /// <summary>
        /// A delegate field rather than an event, so the derived transfers can raise it too.
        /// </summary>
        public AsyncCompletedEventHandler TransferCompleted;
        public event EventHandler<BlobTransferProgressChangedEventArgs> TransferProgressChanged;

        public ICancellableAsyncResult AsyncResult { get; protected set; }

        protected AzureFileServiceBase(string sasUrl)
        {
            blob = new CloudBlockBlob(new Uri(sasUrl));
        }

        public void CancelAsync()
        {
            if (AsyncResult != null)
            {
                ((BlobTransferAsyncState)AsyncResult.AsyncState).Cancelled = true;
                AsyncResult.Cancel();
            }
        }

        private protected void pstream_ProgressChanged(object sender, AzureBlobTransfer.ProgressChangedEventArgs e)
        {
            var state = AsyncResult?.AsyncState as BlobTransferAsyncState;
            double seconds = state == null ? 0 : (DateTime.Now - state.Started).TotalSeconds;
            double speed = seconds > 0 ? e.BytesRead / seconds : 0;
            int percent = e.TotalLength > 0 ? (int)(e.BytesRead * 100 / e.TotalLength) : 0;
            var args = new BlobTransferProgressChangedEventArgs(e.BytesRead, e.TotalLength, percent, speed, null);
            asyncOp.Post(_ => TransferProgressChanged?.Invoke(this, args), null);
        }

        /// <summary>
        /// Ends the transfer, closes its stream and reports the outcome; a cancelled transfer
        /// reports Cancelled with no error.
        /// </summary>
        internal virtual void BlobTransferCompletedCallback(IAsyncResult result)
        {
            var state = (BlobTransferAsyncState)result.AsyncState;
            Exception error = null;
            try
            {
                blob.EndDownloadToStream(result);
            }
            catch (Exception ex)
            {
                error = ex;
            }
            state.Stream.Close();
            lock (WorkingLock)
            {
                Working = false;
            }
            var args = new AsyncCompletedEventArgs(state.Cancelled ? null : error, state.Cancelled, null);
            asyncOp.PostOperationCompleted(_ => TransferCompleted?.Invoke(this, args), null);
        }
    }
}
