using System;
using System.Net;
using System.Reflection;
using Microsoft.Win32.SafeHandles;
using NextGenDMClientWebSvc.GeneralWCFService;
using LANNEVAN.Logger;
using System.ServiceModel;
using System.Runtime.InteropServices;

namespace NextGenDMClientWebSvc
{
    /// <summary>
    /// WCF client for the management service that forces TLS 1.2 and, on disposal, closes the
    /// channel or aborts it when faulted.
    /// </summary>
    public class XCoreWebService : GeneralWCFServiceClient, IDisposable
    {
        #region Member Variables

        private readonly SafeHandle _handle = new SafeFileHandle(IntPtr.Zero, true); // The SafeHandle class implements IDisposable.
        private bool _disposed;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="XCoreWebService"/> class.
        /// </summary>
        public XCoreWebService(bool serviceCall = true)
            : base(WebSvcBindingHelper.GetBinding(serviceCall), WebSvcBindingHelper.GetEndpoint())
        {
            SetSecurity();
        }        

        public XCoreWebService(System.ServiceModel.Channels.Binding binding, EndpointAddress endPoint, bool serviceCall = true)
            : base(binding, endPoint)
        {
            SetSecurity();

            WebSvcBindingHelper.GetBinding(serviceCall);
        }

        #endregion

        #region Helpers

        private void SetSecurity()
        {
            // Process-wide setting: replaces the allowed protocols for all later connections in
            // this process with TLS 1.2 only.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        #endregion

        #region Disposal

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Keeps the finalizer from running the close logic a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls do nothing.
            if (!_disposed)
            {
                // Release managed resources if disposing
                if (disposing)
                {
                    // Dispose managed resources here.
                    _handle?.Dispose();
                }

                // Release unmanaged resources. If disposing is false,
                // only the following code is executed.

                bool success = false;
                try
                {
                    // Close on a faulted channel throws, so that case is aborted instead, which
                    // drops the channel without the closing handshake.
                    if (State != CommunicationState.Faulted)
                    {
                        Close();
                        success = true;
                    }

                    if (!success)
                    {
                        var msg = new LogMessage
                        {
                            Message = "Communication State is : " + State,
                            MethodName = Convert.ToString(MethodBase.GetCurrentMethod())
                        };

                        var logger = new EventLogger();
                        logger.WriteWarning(msg);
                        Abort();
                    }
                }
                catch (Exception e)
                {
                    var msg = new LogMessage
                    {
                        Message = e.Message,
                        CallStack = e.StackTrace,
                        MethodName = Convert.ToString(MethodBase.GetCurrentMethod())
                    };
                    var logger = new EventLogger();
                    logger.WriteError(msg);
                    try
                    {
                        Abort();
                    }
                    catch (Exception)
                    {
                        // Under Mono, Abort can throw here too (it creates the channel it aborts).
                    }
                }

                // Set even when closing failed, so a later call never tries again.
                _disposed = true;
            }
        }

        // Use C# destructor syntax for finalization code.
        // This destructor will run only if the Dispose method
        // does not get called.
        // It gives your base class the opportunity to finalize.
        // Do not provide destructors in types derived from this class.
        ~XCoreWebService()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }

        #endregion

    }
}
