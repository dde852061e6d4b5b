/*
 * A background worker that checks that the Windows service named by TXT_SERVICE_NAME is installed,
 * waits for it to reach Running, then polls for a process named "iCUE", and reports the outcome as
 * a bool in e.Result. The constructor attaches DoWork2 to DoWork; it calls WaitForRunningStatus
 * and then WaitForProcessRunning, which calls CheckProcessRunning on each poll. All waiting blocks
 * the worker thread, so a worst case holds it for about 50 seconds. A missing service surfaces as
 * a NotSupportedException through the worker's completion error.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;

namespace MB.CPNT.Internal.LED.BackgroundWorkers
{
    internal class CorsairServiceStatusBackgroundWorker : BackgroundWorker
    {
        private const string TXT_SERVICE_NAME = "CorsairService";
        /// <summary>
        /// Number of one-second waits in WaitForRunningStatus, so a stopped service gets about 20 s
        /// to start.
        /// </summary>
        private const int VAL_CHECK_STATUS_COUNT = 20;
        /// <summary>
        /// Milliseconds per wait step, used both as the WaitForStatus timeout and as the sleep
        /// between process checks.
        /// </summary>
        private const double VAL_TIMEOUT_INTERVAL = 1000d;

        public CorsairServiceStatusBackgroundWorker()
        {
            WorkerReportsProgress = false;
            // DoWork2 checks CancellationPending only once, after the service wait, so a request
            // made during the process wait is not observed and the run still ends with a Result.
            WorkerSupportsCancellation = true;
            DoWork += CorsairServiceStatusBackgroundWorker_DoWork2;
        }

        private void CorsairServiceStatusBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = null;
            string targetServiceName = null;
            ServiceController controller = null;
            TimeSpan timeout = TimeSpan.Zero;

            worker = sender as BackgroundWorker;
            if (worker == null)
            {
                return;
            }

            targetServiceName = TXT_SERVICE_NAME;

            if (!EngineServiceController.CheckInstall(targetServiceName))
            {
                throw new NotSupportedException(string.Format("{0} is not install.", targetServiceName));
            }

            controller = new ServiceController();
            controller.ServiceName = targetServiceName;
            controller.Refresh();

            if (controller.Status == ServiceControllerStatus.Running)
            {
                e.Result = true;
                return;
            }

            timeout = TimeSpan.FromMilliseconds(VAL_TIMEOUT_INTERVAL);
            e.Result = false;

            for (int i = 0; i < VAL_CHECK_STATUS_COUNT; i++)
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                try
                {
                    controller.WaitForStatus(ServiceControllerStatus.Running, timeout);

                    string.Format("The {0} service status is now set to {1}.", targetServiceName, controller.Status.ToString());

                    e.Result = true;
                }
                catch (Exception)
                {

                }
            }
        }


        /// <summary>
        /// Outcomes: NotSupportedException if the service is not installed, Result false if the
        /// service never reaches Running or the process never appears, Cancel if cancellation was
        /// requested by the time the service is running, and otherwise Result true.
        /// </summary>
        private void CorsairServiceStatusBackgroundWorker_DoWork2(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = null;
            string targetServiceName = null;
            TimeSpan timeout = TimeSpan.Zero;
            Stopwatch sw = null;

            worker = sender as BackgroundWorker;

            if (worker == null)
            {
                return;
            }

            try
            {
                sw = Stopwatch.StartNew();

                targetServiceName = TXT_SERVICE_NAME;

                // 1. Check install: CUE Service
                if (!EngineServiceController.CheckInstall(targetServiceName))
                {
                    // Thrown on the worker thread, this ends the run; BackgroundWorker hands it to
                    // RunWorkerCompleted as e.Error, and reading e.Result there then throws.
                    throw new NotSupportedException(string.Format("{0} is not install.", targetServiceName));
                }

                // 2. Check service status
                if (!WaitForRunningStatus(targetServiceName))
                {
                    // The service did not reach Running within the 20 one-second waits, so the
                    // process is never polled.
                    e.Result = false;
                    return;
                }

                // Checked here so that a cancel requested during the service wait stops the run
                // before the process poll, which can last up to 30 s.
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                // 3. Check Process of iCUE.exe
                if (!WaitForProcessRunning("iCUE"))
                {
                    // Reached after about 30 s of polling with no match;
                    // Process.GetProcessesByName takes the name without its ".exe" extension.
                    e.Result = false;
                }
                else
                {
                    e.Result = true;
                }

                return;
            }
            catch
            {
                throw;
            }
            finally
            {
                sw.Stop();
                string.Format("CorsairServiceStatusBackgroundWorker_DoWork is spent {0}ms", sw.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Returns false for a blank name or an uninstalled service and true at once if the service
        /// is already Running. Otherwise it returns true if any of up to 20 WaitForStatus calls
        /// sees Running before its one-second timeout.
        /// </summary>
        private bool WaitForRunningStatus(string targetServiceName)
        {
            bool isRunning = false;
            string targetName = null;
            ServiceController controller = null;
            TimeSpan timeout = TimeSpan.Zero;

            if (string.IsNullOrEmpty(targetServiceName) || string.IsNullOrWhiteSpace(targetServiceName))
            {
                return isRunning;
            }

            targetName = targetServiceName;

            if (!EngineServiceController.CheckInstall(targetName))
            {
                return isRunning;
            }

            controller = new ServiceController();
            controller.ServiceName = targetName;
            // Refresh fetches the current status before the first check.
            controller.Refresh();

            if (controller.Status == ServiceControllerStatus.Running)
            {
                isRunning = true;
                // The controller is disposed before each return; the loop's catch lets the final
                // return be reached even when every wait fails.
                controller.Dispose();
                return isRunning;
            }

            timeout = TimeSpan.FromMilliseconds(VAL_TIMEOUT_INTERVAL);

            for (int i = 0; i < VAL_CHECK_STATUS_COUNT; i++)
            {
                try
                {
                    // A timed-out wait throws, the empty catch swallows it, and the loop moves on;
                    // once a wait succeeds, isRunning stays true even if later waits time out.
                    controller.WaitForStatus(ServiceControllerStatus.Running, timeout);

                    string.Format("The {0} service status is now set to {1}.", targetName, controller.Status.ToString());

                    isRunning = true;
                }
                catch (Exception)
                {

                }
            }

            controller.Dispose();
            return isRunning;
        }

        /// <summary>
        /// Polls up to 30 times and sleeps one second after each miss, so a process that never
        /// appears costs about 30 s. It returns as soon as a check succeeds.
        /// </summary>
        private bool WaitForProcessRunning(string processName)
        {
            bool isRunning = false;
            TimeSpan timeout = TimeSpan.FromMilliseconds(VAL_TIMEOUT_INTERVAL);

            for (int i = 0; i < 30; i++)
            {
                isRunning = CheckProcessRunning(processName);

                if (isRunning)
                {
                    break;
                }

                Thread.Sleep(timeout);
            }

            return isRunning;
        }

        /// <summary>
        /// Any process with the name counts, and an exception from the query is treated as not
        /// running instead of failing the worker.
        /// </summary>
        private bool CheckProcessRunning(string processName)
        {
            bool isRunning = false;

            try
            {
                isRunning = Process.GetProcessesByName(processName).Length > 0;
            }
            catch (Exception)
            {
                isRunning = false;
            }

            return isRunning;
        }
    }
}
