/*
 * Checks whether any installed service's name begins with a fixed prefix, compared without case,
 * by scanning every installed service; off Windows the answer is false.
 */
using System;
using System.ServiceProcess;

namespace MB.CPNT.Internal.Utilities
{
    /// <summary>
    /// Notebook-side checks: whether the GiMATE service is installed on this machine.
    /// </summary>
    static class GbtNotebookAssistant
    {
        public static bool IsGiMATEServiceInstalled()
        {
            if (!OperatingSystem.IsWindows())
            {
                return false;
            }

            foreach (ServiceController service in ServiceController.GetServices())
            {
                using (service)
                {
                    if (IsGiMATEService(service.ServiceName))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        internal static bool IsGiMATEService(string serviceName)
        {
            // A null service name never matches.
            return serviceName != null && serviceName.StartsWith("GiMATE", StringComparison.OrdinalIgnoreCase);
        }
    }
}
