/*
 * Implements a minimal PowerShell host whose Initialize creates and opens a runspace bound to this
 * host. Its identity comes from a fresh GUID per instance and a fixed version, and culture is read
 * from the calling thread. Nested prompts throw NotSupportedException, and a script's request to
 * exit closes the runspace asynchronously. Initialize must run before SetShouldExit, since the
 * runspace field is assigned only there.
 */
using System;
using System.Management.Automation;
using System.Globalization;
using System.Threading;
using System.Management.Automation.Host;

namespace Rentadex.PackageEngine
{
   internal class PackagePSHost:PSHost
    {
        private Guid instanceId;
        private Version version;
        /// <summary>
        /// Returned as PrivateData, wrapped in a new PSObject on each read.
        /// </summary>
        private const string privateData = "Package PS gui host private data";
        private System.Management.Automation.Runspaces.Runspace runspace;
        public PackagePSHost()
        {
            instanceId = System.Guid.NewGuid();
            version = new Version("0.0.0.1");
        }

        public  void Initialize()
        {
            // Passing this makes the runspace call back into this object for host services such as
            // exit requests.
            runspace = System.Management.Automation.Runspaces.RunspaceFactory.CreateRunspace(this);
            runspace.Open();
        }
        
        public override System.Guid InstanceId
        {
            get
            {
                return instanceId;
            }
        }

        public override string Name
        {
            get
            {
                return "PackageEngine.PackagePSHost.Host";
            }
        }

        public override Version Version
        {
            get
            {
                return version;
            }
        }

        /// <summary>
        /// Read on every access, so it follows whatever culture the calling thread has at that
        /// moment.
        /// </summary>
        public override CultureInfo CurrentCulture
        {
            get
            {
                return Thread.CurrentThread.CurrentCulture;
            }
        }
        public override System.Globalization.CultureInfo CurrentUICulture
        {
            get
            {
                return Thread.CurrentThread.CurrentUICulture;
            }
        }
        public override PSObject PrivateData
        {
            get
            {
                return PSObject.AsPSObject(privateData);
            }
        }
        public override void EnterNestedPrompt()
        {
            throw new NotSupportedException();
        }
        public override void ExitNestedPrompt()
        {
            throw new NotSupportedException();
        }
        public override void NotifyBeginApplication()
        {
            // do nothing.
        }
        public override void NotifyEndApplication()
        {
            // do nothing
        }
        /// <summary>
        /// The exit code is not used, and the close is started without waiting for it to finish.
        /// </summary>
        public override void SetShouldExit(int exitCode)
        {
            runspace.CloseAsync();
        }
        public override PSHostUserInterface UI
        {
            get
            {
                return null;
            }
        }
    }
}
