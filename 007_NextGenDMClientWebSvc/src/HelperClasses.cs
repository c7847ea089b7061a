/*
 * Helpers the local service uses around the server calls and package runs. GetMachineObject
 * gathers the machine identity and system facts the server expects, reading two GUIDs from the
 * registry and, when the program GUID is missing, running a signed configuration tool to import
 * it. LaunchExternalApp starts a file on a worker thread, sending package files to the package
 * agent, and allows only one agent instance at a time. VerifyCertificate decides whether a file
 * may be run: it checks the configured name list, the Authenticode signature through
 * WinVerifyTrust, the certificate chain with online revocation, and the publisher name, in that
 * order. MemoryManagement trims the process's working set.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Threading;
using NextGenDMClientWebSvc.GeneralWCFService;
using ProcessApps;
using LANNEVAN.Logger;
using RENTADEX.Configuration;

namespace NextGenDMClientWebSvc
{
    public class UploadHelper
    {
        /// <summary>
        /// Passes the job by ref so that CreateUploadJob can replace the caller's instance, and
        /// returns that call's result unchanged.
        /// </summary>
        public bool CreateBitsUploadJob(ref DownloadedJob job)
        {
            BitsDownload dlHelper = new BitsDownload();
            return dlHelper.CreateUploadJob(ref job);
        }
    }

    public static class Global
    {
        static LANNEVAN.Logger.EventLogger _eventLogger;
        public static LANNEVAN.Logger.EventLogger EventLogger
        {
            // When no logger has been assigned, each read returns a new EventLogger that is not
            // stored, so nothing is shared between calls until a setter call installs one.
            get { return _eventLogger ?? new LANNEVAN.Logger.EventLogger(); }
            set { _eventLogger = value; }
        }

        /// <summary>
        /// Writes info when isInfo is true and a warning otherwise.
        /// </summary>
        static void WriteLog(string log, bool isInfo = false)
        {
            if (isInfo)
            {
                EventLogger.WriteInfo(new LANNEVAN.Logger.LogMessage(){ Message = log});
                return;
            }
            EventLogger.WriteWarning(new LANNEVAN.Logger.LogMessage() { Message = log });

        }

        /// <summary>
        /// Returns the filled UpdateMachine; on any failure it returns the object as far as it got,
        /// and errors are only logged.
        /// </summary>
        public static UpdateMachine GetMachineObject()
        {
            NextGenDMClientWebSvc.GeneralWCFService.UpdateMachine updateMachine = new NextGenDMClientWebSvc.GeneralWCFService.UpdateMachine();
            try
            {
                //  verify OEProgramGUID
                string reg = RENTADEX.Configuration.AppSettingsBase.RegistryRootLM;
                string assetId = "";
                string progId = "";
                object oVal = RENTADEX.Utility.RegistryHelper.GetValue(reg + "\\OEProgramGUID");
                if(oVal != null)
                    progId = oVal.ToString();
                else
                {
                    WriteLog($"Missing Registry Value: {@"\OEProgramGUID"}", false);
                    string progName = @"C:\SPXDSCLIENT\BIN\RENTADEX.DSConfigApp.exe";
                    if(System.IO.File.Exists(progName))
                    {
                        EventLogger.WriteInfo(new LogMessage() { Message = $"File is Present: {progName}" });
                        // The configuration tool runs only after VerifyCertificate passes;
                        // otherwise its failure message is logged and progId stays empty.
                        var validCert = VerifyCertificate(progName);
                        if (validCert.Item1)
                        {
                            EventLogger.WriteInfo(new LogMessage() { Message = $"Valid Certificate: {progName}" });
                            try
                            {
                                using (System.Diagnostics.Process eventsProcess = new System.Diagnostics.Process())
                                {
                                    //  start events (and verify registry milestones)
                                    eventsProcess.StartInfo.FileName = progName;
                                    eventsProcess.StartInfo.Arguments = @" /impreg C:\SPXDSCLIENT\BIN\Dskeys.reg";
                                    eventsProcess.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;   //  run in background
                                    eventsProcess.StartInfo.CreateNoWindow = true;
                                    eventsProcess.Start();
                                    // Waits at most 3 seconds. If the tool has not finished by
                                    // then, the registry is read anyway, and disposing the Process
                                    // object does not stop the tool.
                                    eventsProcess.WaitForExit(3000);
                                }
                                // The GUID is read again after the import; if it is still missing,
                                // progId stays empty and MgmtUnitID is reported as missing below.
                                oVal = RENTADEX.Utility.RegistryHelper.GetValue(reg + "\\OEProgramGUID");
                                if (oVal != null)
                                    progId = oVal.ToString();
                            }
                            catch(Exception ex)
                            {
                                EventLogger.WriteError(new LogMessage() { SourceException  = ex });
                            }
                        }
                        else
                        {
                            EventLogger.WriteError(new LogMessage() { Message = validCert.Item2 });
                        }
                    }
                    else
                    {
                        EventLogger.WriteError(new LogMessage() { Message = $"Missing: File is not physically present: {progName}" });
                    }
                }
                oVal = RENTADEX.Utility.RegistryHelper.GetValue(reg + "\\OEAssetGUID");
                if (oVal != null)
                    assetId = oVal.ToString();
                else
                {
                    WriteLog($"Missing Registry Value: {@"\OEAssetGUID"}", false);
                }

                //  verify GUID regex values
                updateMachine.MgmtUnitID = IsGuidValid(progId) ? progId : "";
                updateMachine.NodeID = IsGuidValid(assetId) ? assetId : "";

                if(string.IsNullOrEmpty(updateMachine.MgmtUnitID))                  
                    EventLogger.WriteError(new LogMessage() { Message = "MgmtUnitID is missing or incorrect format" });
                
                if(string.IsNullOrEmpty(updateMachine.NodeID))
                    EventLogger.WriteError(new LogMessage() { Message = "NodeID is missing or incorrect format" });


                updateMachine.InstalledPath = RENTADEX.Utility.SystemInfo.GetInstalledFolder();
                updateMachine.SoftwareVersion = WebSvcConfigHelper.RentadexDmVersion;
                updateMachine.MachineName = RENTADEX.Utility.SystemInfo.GetMachineName();
                updateMachine.UserName = RENTADEX.Utility.SystemInfo.GetUserName();
                updateMachine.DomainName = RENTADEX.Utility.SystemInfo.GetDomainName();
                bool deviceTypeFound = false;
                // Up to 5 tries with 50 ms between them. An empty serial is turned into an
                // exception so that it counts as a failed try; after 5 failures DeviceType may
                // still be empty.
                for(int ct = 0; ct < 5; ct++)
                {
                    try
                    {
                        updateMachine.DeviceType = RENTADEX.Utility.SystemInfo.GetMachineSerialNumber();
                        if(!string.IsNullOrEmpty(updateMachine.DeviceType))
                            deviceTypeFound = true;
                        else
                            throw new Exception();
                    }
                    catch(Exception ex)
                    {
                        EventLogger.WriteError(new LogMessage() { Message = $"Error while getting GetMachineSerialNumber, attempt ({ct+1})", SourceException = ex });
                        Thread.Sleep(50);
                    }
                    if (deviceTypeFound)
                        break;
                }
                updateMachine.OSVersion = RENTADEX.Utility.SystemInfo.GetOsVersionString();
                updateMachine.OSLocalization = RENTADEX.Utility.SystemInfo.GetOsLocalization();
                updateMachine.DotNetVersion = RENTADEX.Utility.SystemInfo.GetDotnetVersion();
                updateMachine.OSType = RENTADEX.Utility.SystemInfo.GetProcessorArchitecture();

                updateMachine.MACAddress = RENTADEX.Utility.SystemInfo.GetMacAddress();
                updateMachine.IPAddress = RENTADEX.Utility.SystemInfo.IpAddressesString;
                // WMIAvailable is derived, not measured: it is true whenever a non-empty MAC
                // address string came back.
                updateMachine.WMIAvailable = updateMachine.MACAddress.Length > 0;
            }
            catch(Exception ex)
            {
                // Fields assigned before the failure keep their values and the rest stay at their
                // defaults, so callers can get a partly filled object.
                EventLogger.WriteError(new LANNEVAN.Logger.LogMessage() { SourceException = ex });
            }
            return updateMachine;
        }

        /// <summary>
        /// Accepts 8-4-4-4-12 hex digits, with an optional brace at each end. For example
        /// "{12345678-1234-1234-1234-123456789abc}" and the same text without braces both match,
        /// while 32 hex digits without hyphens do not. Null or empty gives false.
        /// </summary>
        public static bool IsGuidValid(string expression)
        {
            bool retVal = false;
            if (!string.IsNullOrEmpty(expression))
            {
                Regex guidRegex = new Regex("^(\\{{0,1}([0-9a-fA-F]){8}-([0-9a-fA-F]){4}-([0-9a-fA-F]){4}-([0-9a-fA-F]){4}-([0-9a-fA-F]){12}\\}{0,1})$");
                retVal = guidRegex.IsMatch(expression);
            }
            return retVal;
        }

        /// <summary>
        /// Returns true once the launch thread has started, not once the application has finished;
        /// it returns false when an agent is already running or when an exception occurs.
        /// </summary>
        public static bool LaunchExternalApp(string fileName, bool checkExt)
        {
            try
            {
                string oldName = fileName;
                bool isPackage = false;
                // A file counts as a package only when checkExt is true and its name ends with the
                // configured extension, ignoring case.
                if (checkExt && fileName.EndsWith(AppSettingsBase.PackageAgentExtenstion, StringComparison.InvariantCultureIgnoreCase))
                {
                    isPackage = true;
                }

                // A package is handed to the package agent executable instead of being run
                // directly. If the agent file is missing, the package file itself is launched, but
                // it is still treated as a package below.
                if (isPackage && File.Exists(AppSettingsBase.PackageAgentFileLocation))
                {
                    fileName = AppSettingsBase.PackageAgentFileLocation;
                    // Allows one agent process at a time, matched by the executable name without
                    // its extension; a second package is refused and logged, not queued.
                    if (ProcessFiles.IsProcessRunning(Path.GetFileNameWithoutExtension(fileName)))
                    {
                        EventLogger.WriteInfo(new LANNEVAN.Logger.LogMessage() { Message = string.Format("Could not start a PackageAgent instance since one is already running for package: {0}", oldName) });
                        return false;
                    }
                }

                ProcessFiles processFile = new ProcessFiles(fileName, false);
                // LaunchAppOverride runs on its own thread, so an exception it throws is not
                // caught by this method's catch.
                Thread t = new Thread(processFile.LaunchAppOverride);
                Trace.WriteLine("Starting thread for : _LoopOverFiles()");
                t.Start();

                if (isPackage)
                {
                    EventLogger.WriteInfo(new LANNEVAN.Logger.LogMessage() { Message = string.Format("Started process to execute package: {0}", fileName) });
                    // Waits so that the next call's running check sees this agent and refuses a
                    // second one.
                    WaitForPackageAgentProcessToStart();
                }
                else
                {
                    EventLogger.WriteInfo(new LANNEVAN.Logger.LogMessage() { Message = string.Format("Started process to execute package: {0}", fileName) });
                }
                return true;
            }
            catch (Exception ex)
            {
                EventLogger.WriteError(new LANNEVAN.Logger.LogMessage() { SourceException = ex });
                return false;
            }
        }

        private static void WaitForPackageAgentProcessToStart()
        {
            // Polls 30 times at 100 ms, about 3 seconds in all, and returns without any signal if
            // the agent never appears.
            int retries = 30;
            string processName = Path.GetFileNameWithoutExtension(AppSettingsBase.PackageAgentFileLocation);
            bool isProcessStarted;
            do
            {
               isProcessStarted = ProcessFiles.IsProcessRunning(processName);
                Thread.Sleep(100);
                retries--;
            } while (!isProcessStarted && retries > 0);
        }

        /// <summary>
        /// Returns (true, message) only when every check passes; otherwise it returns false and the
        /// message to show. The cheap name check comes first, so files not in the configuration are
        /// never opened for signature checks.
        /// </summary>
        public static Tuple<bool, string> VerifyCertificate(string fileName)
        {
            string verificationMsg = string.Empty;
            try
            {
                EventLogger.WriteInfo(new LANNEVAN.Logger.LogMessage() { Message = "VerifyCertificate:Filename:" + fileName });
                if (string.IsNullOrEmpty(fileName))
                {
                    verificationMsg = "Invalid file Name. (Empty or null)";
                    EventLogger.WriteError(new LANNEVAN.Logger.LogMessage() { Message = verificationMsg });
                    return Tuple.Create(false, verificationMsg);
                }
                if (VerifyFileName(fileName) == false)
                {
                    verificationMsg = string.Format("{0} could not be verified. Kindly contact Tech support for further assistance.", fileName);
                    EventLogger.WriteError(new LANNEVAN.Logger.LogMessage() { Message = verificationMsg });
                    return Tuple.Create(false, verificationMsg);
                }
                if (IsFileSignatureValid(fileName) == false)
                {
                    verificationMsg = string.Format("Signature of {0} could not be verified. Kindly contact Tech support for further assistance.", fileName);
                    EventLogger.WriteError(new LANNEVAN.Logger.LogMessage() { Message = verificationMsg });
                    return Tuple.Create(false, verificationMsg);
                }
                // CreateFromSignedFile throws CryptographicException for a file without an
                // embedded signature, which the first catch reports as unsigned.
                X509Certificate2 digCert = new X509Certificate2(X509Certificate.CreateFromSignedFile(fileName));
                X509Chain certificateChainInfo = new X509Chain();                    
                // Revocation is checked online for every certificate in the chain, allowing up to
                // one minute for URL retrieval. With NoFlag, a revocation status that cannot be
                // fetched makes Build return false, so on a machine without network access the
                // check fails.
                certificateChainInfo.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
                certificateChainInfo.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                certificateChainInfo.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0); //1 min
                certificateChainInfo.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;
                EventLogger.WriteInfo(new LANNEVAN.Logger.LogMessage() { Message = string.Format("fileName: {0}", fileName) });                    
                EventLogger.WriteInfo(new LANNEVAN.Logger.LogMessage() { Message = string.Format("Publisher Information: {0}", digCert.SubjectName.Name) });
                EventLogger.WriteInfo(new LANNEVAN.Logger.LogMessage() { Message = string.Format("Valid From: {0}", digCert.GetEffectiveDateString()) });
                EventLogger.WriteInfo(new LANNEVAN.Logger.LogMessage() { Message = string.Format("Valid To: {0}", digCert.GetExpirationDateString()) });
                EventLogger.WriteInfo(new LANNEVAN.Logger.LogMessage() { Message = string.Format("Issued By: {0}", digCert.Issuer) });

                bool chainIsValid = certificateChainInfo.Build(digCert);
                EventLogger.WriteInfo(new LANNEVAN.Logger.LogMessage() { Message = string.Format("chainIsValid: {0}", chainIsValid) });
                if (chainIsValid)
                {
                    if (digCert.SubjectName.Name != null)
                    {
                        // Only the first component of the subject name is tested, for example
                        // "CN=Name" out of "CN=Name, O=Org, C=Country", and it must contain the
                        // expected publisher name as a case-sensitive substring.
                        if (digCert.SubjectName.Name.Split(',')[0].Contains("Northwind Diagnostic Tools Corp."))
                        {
                            verificationMsg = "Valid Certificate.";
                            EventLogger.WriteInfo(new LANNEVAN.Logger.LogMessage() { Message = verificationMsg });
                            return Tuple.Create(true, verificationMsg);
                        }
                        else
                        {
                            verificationMsg = string.Format("Certificate Name: {0}, Publisher of {1} could not be verified. Kindly contact Tech support for further assistance.", digCert.SubjectName.Name.ToString(), fileName);
                            EventLogger.WriteError(new LANNEVAN.Logger.LogMessage() { Message = verificationMsg });
                        }
                    }
                }
                else
                {
                    verificationMsg = string.Format("Publisher of {0} could not be verified. Kindly contact Tech support for further assistance.", fileName);
                    EventLogger.WriteError(new LANNEVAN.Logger.LogMessage() { Message = verificationMsg });
                }
                // Reached when the chain is not valid, when the publisher name does not match, or
                // when the subject name is null; all three return false.
                return Tuple.Create(false, verificationMsg);
            }
            catch (System.Security.Cryptography.CryptographicException sce)
            {
                verificationMsg = string.Format("{0} is digitally unsigned. Kindly contact Tech support for further assistance.", fileName);
                EventLogger.WriteError(new LANNEVAN.Logger.LogMessage() { Message = verificationMsg + sce.ToString() });
                return Tuple.Create(false, verificationMsg);
            }
            catch (Exception ex)
            {
                verificationMsg = string.Format("Filename: {0}, Error at the time of Signature Validation.", fileName);
                EventLogger.WriteError(new LANNEVAN.Logger.LogMessage() { Message = verificationMsg + ex.ToString() });
                return Tuple.Create(false, verificationMsg);
            }
        }

        /// <summary>
        /// These two structs are marshalled to the native trust API, so their field order and types
        /// must match the native layout; each cbStruct is set to the marshalled size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WinTrustFileInfo
        {
            public uint cbStruct;
            public string pcwszFilePath;
            public IntPtr hFile;
            public IntPtr pgKnownSubject;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct WinTrustData
        {
            public uint cbStruct;
            public IntPtr pPolicyCallbackData;
            public IntPtr pSIPClientData;
            public uint dwUIChoice;
            public uint fdwRevocationChecks;
            public uint dwUnionChoice;
            public IntPtr pFile;
            public uint dwStateAction;
            public IntPtr hWVTStateData;
            public IntPtr pwszURLReference;
            public uint dwProvFlags;
            public uint dwUIContext;
        }

        [DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
        private static extern int WinVerifyTrust(IntPtr hwnd, ref Guid pgActionID, ref WinTrustData pWVTData);

        /// <summary>
        /// Checks the file's Authenticode signature against its current contents, without UI.
        /// </summary>
        private static bool IsFileSignatureValid(string fileName)
        {
            Guid action = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");
            WinTrustFileInfo fileInfo = new WinTrustFileInfo { cbStruct = (uint)Marshal.SizeOf(typeof(WinTrustFileInfo)), pcwszFilePath = fileName };
            // The file info must sit in unmanaged memory because WinTrustData holds only a pointer
            // to it. In the finally block, DestroyStructure frees the marshalled path string
            // before FreeHGlobal frees the block itself.
            IntPtr pFile = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WinTrustFileInfo)));
            try
            {
                Marshal.StructureToPtr(fileInfo, pFile, false);
                WinTrustData data = new WinTrustData { cbStruct = (uint)Marshal.SizeOf(typeof(WinTrustData)), dwUIChoice = 2, fdwRevocationChecks = 0, dwUnionChoice = 1, pFile = pFile, dwStateAction = 0 };
                // Revocation is not checked here; VerifyCertificate checks it afterwards when it
                // builds the chain.
                return WinVerifyTrust(IntPtr.Zero, ref action, ref data) == 0;
            }
            finally
            {
                Marshal.DestroyStructure(pFile, typeof(WinTrustFileInfo));
                Marshal.FreeHGlobal(pFile);
            }
        }

        private static bool VerifyFileName(string fileName)
        {
            try
            {
                // AuthorizeExecutable is a comma-separated list, and a file passes when its path
                // contains any entry as a case-sensitive substring. For example, the setting
                // "A.exe,B.exe" lets "C:\x\A.exe" through. A missing setting throws and gives
                // false.
                var isAuthorized = AppSettingsBase.AuthorizeExecutable.Split(',').ToList().Any(str => { return fileName.Contains(str) == true; });
                if (isAuthorized)
                {
                    EventLogger.WriteInfo(new LANNEVAN.Logger.LogMessage() { Message = "Available in configuration:Filename:" + fileName });
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                EventLogger.WriteError(new LANNEVAN.Logger.LogMessage() { Message = "Configuration missing: " + e.ToString() });
                return false;
            }
        }
    }

    /// <summary>
    /// Lets the service give physical memory back to the system after heavy work.
    /// </summary>
    public static class MemoryManagement
    {
        //  Win32 API function that sets the minimum and maximum working set size for the specified process.
        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "SetProcessWorkingSetSize")]
        private static extern Boolean SetProcessWorkingSetSize(IntPtr proc, int min, int max);

        public static void FlushMemory()
        {
            // Only waits for finalizers already queued; it does not start a garbage collection
            // itself.
            System.GC.WaitForPendingFinalizers();

            if (System.Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                // Passing -1 for both sizes asks Windows to trim as many pages as it can from the
                // working set; those pages are brought back in on their next use.
                MemoryManagement.SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);
            }
        }
    }
}
