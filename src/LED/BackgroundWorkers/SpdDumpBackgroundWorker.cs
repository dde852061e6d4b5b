/*
 * Runs the SPD dump through SpdDumpAssistant's shared instance on a background thread and returns
 * success as a bool in e.Result.
 */
using MB.CPNT.Internal.Utilities;
using System.ComponentModel;

namespace MB.CPNT.Internal.LED.BackgroundWorkers
{
    internal class SpdDumpBackgroundWorker : BackgroundWorker
    {
        public SpdDumpBackgroundWorker()
        {
            WorkerReportsProgress = false;
            // Progress and cancellation are both off, so the dump always runs to completion.
            WorkerSupportsCancellation = false;
            DoWork += SpdDumpBackgroundWorker_DoWork;
        }

        private void SpdDumpBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            bool forceExit = false;
            bool result = false;

            if (SpdDumpAssistant.Instance.ExecuteSpdDump(out forceExit))
            {
                result = true;
            }
            else
            {
                result = false;
            }

            e.Result = result;
        }
    }
}
