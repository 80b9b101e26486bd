/*
 * Drives the download of one activity, first by getting a ready file from the service and then by
 * fetching it to disk. CheckConversionStatus starts a conversion if none exists, polls until it
 * completes, fails or is cancelled, and reports progress and the final SAS URL through events.
 * RequestActivityDownload makes a single status request instead. DownloadActivity then streams the
 * SAS URL into a .download file under the InProcess folder. DownloadCompleted moves that file to
 * the target path, stamps it with the server time and raises the completion events. InProcess is
 * shared by these steps and is true while a conversion check or transfer is running.
 */
using PelteMex.AppManager;
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace PelteMex.Services
{
    public class DownloadManager
    {
        private AzureDownloadFile azureDownloadFile;
        private string downloadFileName;
        private AppMngr _appMngr;
        public event AsyncCompletedEventHandler TransferCompleted;
        public event EventHandler<BlobTransferProgressChangedEventArgs> TransferProgressChanged;

        public event EventHandler<ConversionProcessCompletedEventArgs> ConversionCompleted;
        public event EventHandler<ConversionProcessStatusCheckedEventArgs> ConversionStatusChecked;

        internal event EventHandler<DownloadManagerTransferCompleteEventArgs> DownloadManagerTransferComplete;

        public long ActivityID { get; private set; }

        public string ActivityName { get; private set; }

        public string TargetFileName { get; private set; }

        public string TargetFilePath { get; private set; }

        public DateTime ServerTime { get; private set; }

        public DownloadManager(AppMngr appMngr, long activityID, string activityName, DateTime activityServerTime, string targetFileName, string targetFilePath)
        {
            ActivityID = activityID;
            ActivityName = activityName;
            TargetFileName = targetFileName;
            TargetFilePath = targetFilePath;
            ServerTime = activityServerTime;
            _appMngr = appMngr;
        }

        /// <summary>
        /// True only while a transfer has been started and its async result has not completed;
        /// before any DownloadActivity call it is false.
        /// </summary>
        public bool DownloadingFile
        {
            get
            {
                if (azureDownloadFile == null || azureDownloadFile.AsyncResult == null)
                {
                    return false;
                }

                return !azureDownloadFile.AsyncResult.IsCompleted;
            }
        }

        public bool InProcess { get; private set; }

        public async Task<ActivityDownloadResponse> CheckConversionStatus(CancellationToken cancellationToken)
        {
            try
            {
                InProcess = true;
                RequestDownloadConversionStatus requestDownloadConversionStatus = new RequestDownloadConversionStatus(_appMngr);
                ActivityDownloadResponse statusResponse = null;

                // A 404 from the first status request means there is no conversion yet. That case
                // starts one and asks again, while any other error is rethrown to the outer catch
                // and reported as an error event.
                try
                {
                    statusResponse = await requestDownloadConversionStatus.GetStatusAsync(ActivityID);
                }
                catch (Exception ex)
                {
                    if (ex is HttpException)
                    {
                        if (((HttpException)ex).GetHttpCode() == 404)
                        {
                            await requestDownloadConversionStatus.StartConversion(ActivityID);

                            statusResponse = await requestDownloadConversionStatus.GetStatusAsync(ActivityID);
                        }
                        else
                        {
                            throw;
                        }
                    }
                    else
                    {
                        throw;
                    }
                }

                // Each pass first reports the current progress, then stops on Failed or on
                // cancellation, otherwise waits and polls again. Cancellation is therefore noticed
                // only between polls, at most one delay late.
                while (statusResponse.Status != "Completed")
                {
                    if (ConversionStatusChecked != null)
                    {
                        ConversionStatusChecked(this, new ConversionProcessStatusCheckedEventArgs()
                        {
                            DownloadActivityID = ActivityID,
                            Complete = false,
                            Percent = Convert.ToDecimal(statusResponse.Progress),
                            Status = statusResponse.Status.ToString()
                        });
                    }

                    if (statusResponse.Status == "Failed")
                    {
                        // A failed conversion also deletes the activity through the delete
                        // request. The empty response returned means callers learn the outcome
                        // from the ConversionCompleted event rather than from the return value.
                        await new RequestActivityDeleteActor(_appMngr).RequestActivity(ActivityID, true);

                        ConversionCompleted(this, new ConversionProcessCompletedEventArgs()
                        {
                            DownloadActivityID = ActivityID,
                            Error = true
                        });

                        return new ActivityDownloadResponse();
                    }
                    else if (cancellationToken.IsCancellationRequested)
                    {
                        ConversionCompleted(this, new ConversionProcessCompletedEventArgs()
                        {
                            DownloadActivityID = ActivityID,
                            Cancelled = true
                        });

                        return new ActivityDownloadResponse();
                    }

                    // The pause between polls comes from
                    // ServiceSettings.ConversionStatusCheckDelay.
                    await Task.Delay(ServiceSettings.ConversionStatusCheckDelay);

                    statusResponse = await requestDownloadConversionStatus.GetStatusAsync(ActivityID);
                }

                // The Conversion is complete 
                if (ConversionStatusChecked != null)
                {
                    ConversionStatusChecked(this, new ConversionProcessStatusCheckedEventArgs()
                    {
                        DownloadActivityID = ActivityID,
                        Complete = true,
                        Status = statusResponse.Status.ToString()
                    });
                }

                // On success the completion event carries the SAS URL that DownloadActivity needs.
                ConversionCompleted(this, new ConversionProcessCompletedEventArgs()
                {
                    DownloadActivityID = ActivityID,
                    SasUrl = statusResponse.SasUri
                });

                return statusResponse;
            }
            catch (Exception ex)
            {
                // Any exception in the try lands here, including one thrown by an event handler.
                // ErrorCode is filled only for an HttpException and is null otherwise.
                ConversionCompleted(this, new ConversionProcessCompletedEventArgs()
                {
                    DownloadActivityID = ActivityID,
                    Error = true,
                    ErrorMessage = ex.Message,
                    ErrorCode = ex is HttpException ? (HttpStatusCode)((HttpException)ex).GetHttpCode() : null
                });

                return new ActivityDownloadResponse();
            }
            finally
            {
                // Runs on every exit path, so InProcess never stays true after a check returns.
                InProcess = false;
            }
        }

        /// <summary>
        /// Asks the service for the activity's download. It is ready once the service reports its
        /// conversion Completed, with the SAS URL to fetch it from; a Failed conversion comes back
        /// as Error.
        /// </summary>
        public async Task<ActivityDownloadResponse> RequestActivityDownload(CancellationToken cancellationToken)
        {
            ActivityDownloadResponse response = await new RequestActivityDownload(_appMngr).RequestActivity(ActivityID, cancellationToken);
            // Any status other than the completed and failed constants leaves both flags false.
            response.ReadyForDownload = response.Status == ServiceSettings.ActivityDownloadResponseCompletedStatus;
            response.Error = response.Status == ServiceSettings.ActivityDownloadResponseFailedStatus;
            return response;
        }

        public async Task DownloadActivity(string sasUrl)
        {
            InProcess = true;

            // The staging folder is created on first use so that the download has somewhere to
            // write.
            if (!Directory.Exists(Path.Combine(ServiceSettings.BmoRootPath, "InProcess")))
            {
                Directory.CreateDirectory(Path.Combine(ServiceSettings.BmoRootPath, "InProcess"));
            }

            // A target name of 42.bpf is staged as BmoRootPath\InProcess\42.bpf.download, so a
            // partial file never sits at the target path.
            downloadFileName = Path.Combine(ServiceSettings.BmoRootPath, "InProcess", TargetFileName + ".download");

            //if the user tried download again, create a new AzureDownloadFile
            if (azureDownloadFile != null)
            {
                // Detaching the previous instance's handlers keeps a late completion or progress
                // report from that transfer from moving the file or raising this manager's events.
                azureDownloadFile.TransferCompleted -= DownloadCompleted;
                azureDownloadFile.TransferProgressChanged -= AzureDownloadFile_TransferProgressChanged;
            }

            azureDownloadFile = new AzureDownloadFile(sasUrl);
            azureDownloadFile.TransferCompleted += DownloadCompleted;
            azureDownloadFile.TransferProgressChanged += AzureDownloadFile_TransferProgressChanged;

            // The move and completion events are handled in DownloadCompleted, which runs from the
            // TransferCompleted event rather than after this await.
            await azureDownloadFile.Download(ActivityID, downloadFileName);
        }

        private void AzureDownloadFile_TransferProgressChanged(object sender, BlobTransferProgressChangedEventArgs e)
        {
            if (TransferProgressChanged != null)
            {
                TransferProgressChanged(sender, e);
            }
        }

        public void CancelAsyncDownload()
        {
            // InProcess is cleared at once, even though the transfer's own completion may still
            // arrive. With no transfer started, only the flag changes.
            InProcess = false;
            if (azureDownloadFile != null)
            {
                azureDownloadFile.CancelAsync();
            }
        }

        /// <summary>
        /// Runs for success, error and cancellation alike; the move happens only when the transfer
        /// finished without error or cancellation.
        /// </summary>
        private void DownloadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            InProcess = false;

            //if there were no issues with the download then save the file.
            if (e.Cancelled == false && e.Error == null)
            {
                ServiceHelpers.CreateActivityMapFile(ActivityID, ActivityName);

                // Stamping the staged file with the given server time keeps the one-second
                // comparisons in CheckLocalFiles from treating a fresh download as changed, when
                // that time matches the activity's modification time.
                File.SetLastWriteTime(downloadFileName, ServerTime);
                string moveToFileName = Path.Combine(TargetFilePath, TargetFileName);
                //move the file to the correct location.
                try
                {
                    // File.Move throws if the destination exists, so an older copy at the target
                    // is deleted first.
                    if (File.Exists(moveToFileName))
                    {
                        File.Delete(moveToFileName);
                    }

                    File.Move(downloadFileName, moveToFileName);

                }
                catch (Exception ex)
                {
                    // A failed delete or move replaces the event args with ones carrying that
                    // exception, so subscribers see an error instead of success.
                    e = new AsyncCompletedEventArgs(ex, e.Cancelled, e.UserState);
                }
            }

            if (TransferCompleted != null)
            {
                // The public event forwards the transfer's own sender, while the internal event
                // raised after it uses this manager and carries only the activity ID.
                TransferCompleted(sender, e);
            }

            if (DownloadManagerTransferComplete != null)
            {
                DownloadManagerTransferComplete(this, new DownloadManagerTransferCompleteEventArgs() { DownloadActivityID = ActivityID });
            }
        }
    }
}
