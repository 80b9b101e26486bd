/*
 * Tracks the availability of a master service and a per-user instance service and folds them into
 * one overall status, raising ServicesStatusChanged when that status changes. Start launches a
 * fire-and-forget loop that polls until Stop clears the flag, and ManualServiceCheck runs a single
 * check on demand. CheckServices lets concurrent callers share one in-flight check. All state is
 * static, so every caller sees the same statuses.
 */
using System;
using System.Threading.Tasks;


namespace PelteMex.Services
{
    public sealed class BmoServiceHealthCheck
    {
        #region Private Members

        private static readonly BmoServiceHealthCheck instance = new BmoServiceHealthCheck();

        /// <summary>
        /// Set by RunHealthCheck and cleared by Stop. The loop only notices the change after its
        /// current check and delay have finished.
        /// </summary>
        private static bool running = false;
        private static OnlineServiceHealth onlineServiceHealth = new OnlineServiceHealth();
        private static ServicesStatus currentStatus = ServicesStatus.Unavailable;
        private static ServicesStatus masterStatus = ServicesStatus.Unavailable;
        /// <summary>
        /// Starts as Initializing and keeps its last value until an instance URL is set, because
        /// CheckServiceImpl updates it only in that case.
        /// </summary>
        private static ServicesStatus instanceStatus = ServicesStatus.Initializing;
        /// <summary>
        /// Non-null while a check is running, and cleared by that check's continuation.
        /// </summary>
        private static TaskCompletionSource<ServicesStatus> _inFlightCheckServiceTaskCompletionSource = null;

        #endregion

        public delegate void ServicesStatusChangedHandler(ServicesStatusChangedEventArgs args);

        public event ServicesStatusChangedHandler ServicesStatusChanged;

        #region Constructor

        private BmoServiceHealthCheck() { }

        public static BmoServiceHealthCheck Instance
        {
            get { return instance; }
        }

        #endregion

        #region Public Members

        public bool Running
        {
            get { return running; }
        }

        public void Start()
        {
            if (!running)
            {
                RunHealthCheck();
            }
        }

        public void Stop()
        {
            running = false;
        }

        public ServicesStatus ServicesAreAvailable()
        {
            return currentStatus;
        }

        public ServicesStatus MasterServicesStatus()
        {
            return masterStatus;
        }

        public ServicesStatus InstanceServicesStatus()
        {
            return instanceStatus;
        }

        #endregion

        #region Helpers

        public async Task<ServicesStatus> ManualServiceCheck()
        {
            return await CheckServices();
        }

        /// <summary>
        /// Each iteration awaits a check and then waits the frequency value times 1000 ms. For
        /// example, a value of 30 spaces the checks 30 seconds apart.
        /// </summary>
        private async void RunHealthCheck()
        {
            running = true;
            while (running)
            {
                // CheckServiceImpl has already applied this status, so this call normally changes
                // nothing.
                UpdateServiceStatus(await CheckServices());
                await Task.Delay(ServiceSettings.ServiceHealthCheckFrequencyValue * 1000);
            }
        }

        /// <summary>
        /// Callers that arrive while a check is running get the shared TaskCompletionSource's task.
        /// The caller that starts the check gets the implementation task itself. The lock on
        /// onlineServiceHealth serializes the test and the creation of the source.
        /// </summary>
        private Task<ServicesStatus> CheckServices()
        {
            //Obtain a lock
            lock (onlineServiceHealth)
            {
                //Are another activity already checking?
                if (_inFlightCheckServiceTaskCompletionSource != null)
                {
                    return _inFlightCheckServiceTaskCompletionSource.Task;
                }

                //No activity checking, let's create our own tcs
                _inFlightCheckServiceTaskCompletionSource = new TaskCompletionSource<ServicesStatus>();
                Task<ServicesStatus> checkServicesTask = CheckServiceImpl();
                //Let our tcs to manage the continuation relationship with checkServiceTask through Task Parallel Library (TPL)
                //This effectively saved us from unnecessarily create another async CheckServices to await on CheckServiceImpl while saving the "await time"
                checkServicesTask.ContinueWith((t) =>
                {
                    // Copies the outcome into the shared source and then clears the field, so the
                    // next call starts a fresh check.
                    try
                    {
                        if (t.IsFaulted)
                        {
                            _inFlightCheckServiceTaskCompletionSource.SetException(t.Exception.InnerExceptions);
                        }
                        else if (t.IsCanceled)
                        {
                            _inFlightCheckServiceTaskCompletionSource.SetCanceled();
                        }
                        else
                        {
                            _inFlightCheckServiceTaskCompletionSource.SetResult(t.Result);
                        }
                    }
                    finally
                    {
                        _inFlightCheckServiceTaskCompletionSource = null;
                    }
                });
                return checkServicesTask;
            }         
        }

        /// <summary>
        /// Master Available with instance Available gives Available, and master Available with
        /// instance Initializing gives Initializing. Any other pair gives Unavailable; for example,
        /// a failing master check always yields Unavailable.
        /// </summary>
        private async Task<ServicesStatus> CheckServiceImpl()
        {
            masterStatus = await CheckMasterServices();

            if (ServiceSettings.IsServiceInstanceSet)
            {
                instanceStatus = await CheckInstanceServices();
            }

            //Instance Service Ready, and Master Service Ready, this is online mode
            bool isOnlineMode = masterStatus == ServicesStatus.Available && instanceStatus == ServicesStatus.Available;

            //Instance Service has not been provisioned, but Master Service is Up, this is offline mode
            bool isOfflineMode = masterStatus == ServicesStatus.Available && instanceStatus == ServicesStatus.Initializing;

            ServicesStatus newOverallStatus = ServicesStatus.Unavailable;
            if (isOnlineMode)
            {
                newOverallStatus = ServicesStatus.Available;
            }
            else if (isOfflineMode)
            {
                newOverallStatus = ServicesStatus.Initializing;
            }

            UpdateServiceStatus(newOverallStatus);
            return newOverallStatus;
        }

        /// <summary>
        /// Raises the event only on a real change, so repeated identical results stay silent.
        /// </summary>
        private void UpdateServiceStatus(ServicesStatus newStatus)
        {
            if (newStatus != currentStatus)
            {
                currentStatus = newStatus;
                NotifyServicesStatusChange();
            }
        }

        private async Task<ServicesStatus> CheckMasterServices()
        {
            try
            {
                // Any exception from the master health request is mapped to Unavailable.
                await onlineServiceHealth.CheckService();
            }
            catch (Exception e)
            {
                e.Message.Equals(onlineServiceHealth.WaitingOnLocatorMessage);
                return ServicesStatus.Unavailable;
            }

            return ServicesStatus.Available;
        }

        private async Task<ServicesStatus> CheckInstanceServices()
        {
            try
            {
                await onlineServiceHealth.CheckUserInstanceService();
            }
            catch (Exception e)
            {
                // CheckUserInstanceService throws this exact message when no instance URL is set,
                // which is mapped to Initializing; any other failure is Unavailable.
                if (e.Message.Equals(onlineServiceHealth.WaitingOnLocatorMessage))
                {
                    return ServicesStatus.Initializing;
                }
                return ServicesStatus.Unavailable;
            }

            return ServicesStatus.Available;
        }

        private void NotifyServicesStatusChange()
        {
            // Handlers run synchronously on whichever thread changed the status.
            ServicesStatusChanged?.Invoke(new ServicesStatusChangedEventArgs() { Status = currentStatus });
        }
        #endregion
    }
}
