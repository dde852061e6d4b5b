/*
 * Wraps a System.ServiceProcess ServiceController for one Windows service named by the caller, so
 * it can be started, stopped, paused, continued and checked for installation. The controller is
 * created only once a non-blank name arrives, through the constructor or the ServiceName setter,
 * and until then Status, Start, Stop, Pause and Continue throw ArgumentException. Each state
 * change issues the request, then waits for the target status and writes the resulting status to
 * the console. Dispose releases the underlying controller once.
 */
using System;
using System.Linq;
using System.ServiceProcess;

namespace MB.CPNT.Internal.LED
{
    [Serializable]
    public class EngineServiceController : IDisposable
    {
        /// <summary>
        /// Default wait, in seconds, that Start() and Stop() allow for the service to reach its
        /// target status.
        /// </summary>
        protected const int VAL_TIMEOUT_WAIT_FOR_STATUS = 6;
        protected ServiceController m_serviceManager = null;
        protected string m_serviceName = null;

        #region public method

        public EngineServiceController()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// A null, empty or whitespace name is stored but creates no controller, so the instance
        /// stays unusable until ServiceName is set to a real name.
        /// </summary>
        public EngineServiceController(string name)
        {
            this.IsDisposed = false;
            m_serviceName = name;
            if (string.IsNullOrEmpty(name) ||
                string.IsNullOrWhiteSpace(name))
            {
                return;
            }
            this.InitObjects(name);
        }

        /// <summary>
        /// Matches the name exactly and case-sensitively against every installed service, and
        /// reports false rather than throwing on a blank name or any failure while listing
        /// services.
        /// </summary>
        public static bool CheckInstall(string serviceName)
        {
            bool result = false;
            if (string.IsNullOrEmpty(serviceName) ||
                string.IsNullOrWhiteSpace(serviceName))
            {
                return result;
            }
            try
            {
                result = (from s in ServiceController.GetServices() where s.ServiceName == serviceName select s).FirstOrDefault() != null;
            }
            catch
            {
                result = false;
            }
            return result;
        }

        #endregion

        #region properties

        public virtual string ServiceName
        {
            get { return m_serviceName; }
            // InitObjects ignores a blank value, so setting a blank name changes the stored name
            // while an existing controller keeps its previous service.
            set
            {
                m_serviceName = value;
                this.InitObjects(value);
            }
        }

        public ServiceControllerStatus Status
        {
            get
            {
                if (m_serviceManager == null)
                {
                    throw new ArgumentException("name is invalid");
                }
                // ServiceController caches its status, so Refresh is needed to read the live state
                // on each call.
                m_serviceManager.Refresh();
                return m_serviceManager.Status;
            }
        }

        public bool IsDisposed { get; protected set; }
        #endregion

        #region public method

        public void Start()
        {
            this.Start(VAL_TIMEOUT_WAIT_FOR_STATUS);
        }

        /// <summary>
        /// Acts only when the service is Stopped; any other state returns without doing anything.
        /// If Running is not reached within timeout seconds, WaitForStatus throws.
        /// </summary>
        public virtual void Start(double timeout)
        {
            if (m_serviceManager == null)
            {
                throw new ArgumentException("name is invalid");
            }
            m_serviceManager.Refresh();
            if (m_serviceManager.Status != ServiceControllerStatus.Stopped)
            {
                return;
            }
            m_serviceManager.Start();
            // The timeout is in seconds, so the default call waits up to 6 seconds.
            m_serviceManager.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(timeout));
            Console.WriteLine("The {0} service status is now set to {1}.", this.ServiceName, m_serviceManager.Status.ToString());
        }

        public void Stop()
        {
            if (m_serviceManager == null)
            {
                throw new ArgumentException("name is invalid");
            }
            m_serviceManager.Refresh();
            if (m_serviceManager.Status == ServiceControllerStatus.Stopped)
            {
                return;
            }
            m_serviceManager.Stop();
            m_serviceManager.Refresh();
            // Unlike Start, this wait always uses the fixed 6-second limit.
            m_serviceManager.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(VAL_TIMEOUT_WAIT_FOR_STATUS));
            Console.WriteLine("The {0} service status is now set to {1}.", this.ServiceName, m_serviceManager.Status.ToString());
        }

        public void Continue()
        {
            if (m_serviceManager == null)
            {
                throw new ArgumentException("name is invalid");
            }
            // Services that do not support pause and continue are skipped without an error.
            if (!m_serviceManager.CanPauseAndContinue)
            {
                return;
            }
            m_serviceManager.Continue();
            // Polls once a second with no time limit for as long as the status reads Paused.
            while (m_serviceManager.Status == ServiceControllerStatus.Paused)
            {
                System.Threading.Thread.Sleep(1000);
                m_serviceManager.Refresh();
            }
            Console.WriteLine("Status = " + m_serviceManager.Status.ToString());
        }

        public void Pause()
        {
            if (m_serviceManager == null)
            {
                throw new ArgumentException("name is invalid");
            }
            if (!m_serviceManager.CanPauseAndContinue)
            {
                return;
            }
            m_serviceManager.Pause();
            // Polls once a second with no time limit until the service reports Paused, or Stopped
            // when it stops or fails instead of pausing.
            while (m_serviceManager.Status != ServiceControllerStatus.Paused &&
                   m_serviceManager.Status != ServiceControllerStatus.Stopped)
            {
                System.Threading.Thread.Sleep(1000);
                m_serviceManager.Refresh();
            }
            Console.WriteLine("Status = " + m_serviceManager.Status.ToString());
        }

        public bool IsInstall()
        {
            bool result = false;
            if (string.IsNullOrEmpty(this.ServiceName) ||
                string.IsNullOrWhiteSpace(this.ServiceName))
            {
                return result;
            }
            // Goes through the static service listing, not the protected instance check below.
            result = CheckInstall(this.ServiceName);
            return result;
        }
        #endregion

        #region dispose method

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// IsDisposed makes repeated calls do nothing; the controller is disposed only on the
        /// explicit Dispose path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this.IsDisposed)
                return;

            if (disposing)
            {
                if (m_serviceManager != null)
                    m_serviceManager.Dispose();
            }

            this.IsDisposed = true;
        }

        #endregion

        #region protected methods

        protected void InitObjects(string newServiceName)
        {
            if (string.IsNullOrEmpty(newServiceName) ||
                string.IsNullOrWhiteSpace(newServiceName))
            {
                return;
            }
            // The controller is created once and afterwards only renamed, so one instance is
            // reused for every name set.
            if (m_serviceManager == null)
            {
                m_serviceManager = new ServiceController(newServiceName);
            }
            else
            {
                m_serviceManager.ServiceName = newServiceName;
            }
        }

        /// <summary>
        /// Reading Status on a service that does not exist throws, as does a null controller, and
        /// either exception gives false.
        /// </summary>
        protected bool CheckInstall()
        {
            bool result = false;
            try
            {
                var status = m_serviceManager.Status;
                result = true;
            }
            catch
            {
                result = false;
            }
            return result;
        }
        #endregion
    }
}
