/*
 * Gathers machine information for display and reporting: OS name and version, WMI property values,
 * IP and DNS settings, disk size, installed version strings, and identity fields parsed from the
 * current user's certificates. Network detection works through shared instance state.
 * AnalyzeHardware loads a known-adapter table from XML, lists the physical adapters, and resets
 * the three IPConfig slots (wired internal, wireless, wired external). It then fills those slots
 * from the registry bindings, WMI adapter data and the per-interface TCP/IP keys, and that order
 * matters. Results of WMI queries by location are cached in a static map shared by all instances.
 * Two methods hand that lookup to a background call and write the result into a DataGridView on
 * the control's UI thread.
 */
using System;
using System.Collections;
using System.IO;
using System.Management;
using System.Text;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using RENTADEX.Utility;
using System.Security.Cryptography.X509Certificates;
using RENTADEX.Logging;
using System.Windows.Forms;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Runtime.InteropServices;
using System.Reactive.Disposables;

namespace ObtaTo.Classes
{
    /// <summary>
    /// State is kept between calls: certificate fields come from ListX509Certif, version strings
    /// from ReadClipVersion and ReadConfigurationDialogys, and the adapter arrays and IPConfig
    /// slots from AnalyzeHardware. The getters only return what those methods last stored.
    /// </summary>
    public class BGUtility
    {
        /// <summary>
        /// Issuer fields of the certificate currently held. Emetteur takes the issuer's O= value
        /// and TypeEmetteur the issuer's CN= value. ListX509Certif resets both to empty before each
        /// scan.
        /// </summary>
        private string Emetteur;
        private string TypeEmetteur;
        /// <summary>
        /// Holds one entry per parsed certificate, or a single blank entry when none matched. It
        /// stays null until ListX509Certif has run, so GetDealerID and GetUserName need that call
        /// first.
        /// </summary>
        public StructCertif[] ListeCertificat;
        /// <summary>
        /// Count of certificates appended to ListeCertificat during the current scan, and also the
        /// index of the next slot.
        /// </summary>
        private int IndexCertif;
        /// <summary>
        /// Takes the subject's OU= value, which is stored as DealerId in each StructCertif.
        /// </summary>
        public string IdAffaire = "";
        public string UserName = "";
        private string Email = "";
        private string Country = "";
        private string IPN = "";

        /// <summary>
        /// Adapter classification codes. InitKnownAdapter maps the XML AdapterType text onto these,
        /// and the switch statements in RechercheAdaptateurs and MACAddress use them to pick an
        /// IPConfig slot. An adapter with -1 is never assigned to a slot.
        /// </summary>
        const int cUnknownNetwork = -1;
        const int cWiredInternalNetwork = 0;
        const int cWirelessNetwork = 1;
        const int cWiredExternalNetwork = 2;
        /// <summary>
        /// One physical network adapter found by ListAdapter, with its PnP ID classified against
        /// the known-adapter table.
        /// </summary>
        public struct CarteReseau
        {
            public string description;
            public string PNPDeviceID;
            public string MACaddress;
            public string NetworkName;
            public ushort NetConnectionStatus;
            /// <summary>
            /// One of the classification constants, as returned by TestIfKnownVidPid for
            /// PNPDeviceID.
            /// </summary>
            public int NetworkType;
        }
        /// <summary>
        /// Holds adapters whose PnP ID starts with a PCI, PCMCIA or USB bus prefix. It is null when
        /// ListAdapter found none, which RechercheAdaptateurs checks before indexing.
        /// </summary>
        private CarteReseau[] DetectedNetworkAdapter;
        /// <summary>
        /// Network settings for one adapter class. InitSrutctureIP fills the text fields with
        /// underscore placeholders, so any field never read from the registry still shows a visible
        /// blank pattern.
        /// </summary>
        public struct IPConfig
        {
            public string strNetworkCard;
            public bool bNetworkExist;
            public string StrIdReseau;
            public string StrNomReseau;
            public string MacAddress;
            public bool bDHCP;
            public string strIpAdresse;
            public string strMask;
            public string strGateway;
            public bool bDhcpDNS;
            public string strDNS1;
            public string strDNS2;
        }
        /// <summary>
        /// The three slots filled by AnalyzeHardware, one per classification code: 0 goes to
        /// ReseauFilaireInt, 1 to ReseauWireless and 2 to ReseauFilaireExt.
        /// </summary>
        public IPConfig ReseauFilaireInt;
        public IPConfig ReseauFilaireExt;
        public IPConfig ReseauWireless;
        /// <summary>
        /// One row of the known-adapter XML table. StrAdapterType is an int despite its prefix and
        /// holds a classification constant.
        /// </summary>
        public struct StructAdapter
        {
            public string StrAdapterName;
            public string StrAdapterVidPid;
            public int StrAdapterType;
        }
        /// <summary>
        /// Known-adapter table built by InitKnownAdapter. It stays null, or keeps an earlier table,
        /// when the config file is missing, and TestIfKnownVidPid treats null as an empty table.
        /// </summary>
        private StructAdapter[] NewNetworkAdapter;
        /// <summary>
        /// Identity fields cut from one certificate's issuer and subject. DealerId holds the
        /// subject's OU= value.
        /// </summary>
        public struct StructCertif
        {
            public string TypeEmetteur;
            public string Emetteur;
            public string DealerId;
            public string IPN;
            public string UserName;
            public string Email;
            public string Country;
        }
        /// <summary>
        /// Filled by ReadClipVersion and ReadConfigurationDialogys and read back through the
        /// Get...Version methods.
        /// </summary>
        public string VersionClip;
        public string VersionDialo;
        public string VersionAppliDialo;

        [DllImport("kernel32", EntryPoint = "WritePrivateProfileStringA", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        private static extern long WritePrivateProfileString([MarshalAs(UnmanagedType.VBByRefStr)] ref string lpApplicationName, [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpKeyName, [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpString, [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpFileName);

        /// <summary>
        /// Reads every Adapter element under /KnownAdapters/NetworkAdapters, in document order,
        /// into NewNetworkAdapter. Order matters because TestIfKnownVidPid returns the first entry
        /// that matches. Any exception is logged, and the table may then be left partly filled.
        /// </summary>
        private void InitKnownAdapter(string ConfigFile)
        {
            try
            {
                var objXmlFile = new XMLFile();
                objXmlFile.OpenFile(ConfigFile);

                // Highest index rather than the count: 3 Adapter elements give xCount 2, an array
                // of 3 and a loop over 0..2. Zero elements give -1, an empty array and no loop
                // pass.
                var xCount = objXmlFile.GetCountElements("/KnownAdapters/NetworkAdapters", "Adapter") - 1;

                NewNetworkAdapter = (ObtaTo.Classes.BGUtility.StructAdapter[])Utils.CopyArray(NewNetworkAdapter, new StructAdapter[xCount + 1]);

                for (int xIndex = 0, xIndexLoopTo = xCount;
                        xIndex <= xIndexLoopTo; xIndex++)
                {
                    NewNetworkAdapter[xIndex].StrAdapterName = objXmlFile.GetAttribute("/KnownAdapters/NetworkAdapters/Adapter", "AdapterName", xIndex);
                    NewNetworkAdapter[xIndex].StrAdapterVidPid = objXmlFile.GetAttribute("/KnownAdapters/NetworkAdapters/Adapter", "VidPid", xIndex);
                    string str = objXmlFile.GetAttribute("/KnownAdapters/NetworkAdapters/Adapter", "AdapterType", xIndex);
                    // Matching is exact and case-sensitive on the constant's name as text. Any
                    // other value, including a missing attribute, falls through to
                    // cUnknownNetwork.
                    if (str == "cWiredInternalNetwork")
                    {
                        NewNetworkAdapter[xIndex].StrAdapterType = cWiredInternalNetwork;
                    }
                    else if (str == "cWirelessNetwork")
                    {
                        NewNetworkAdapter[xIndex].StrAdapterType = cWirelessNetwork;
                    }
                    else if (str == "cWiredExternalNetwork")
                    {
                        NewNetworkAdapter[xIndex].StrAdapterType = cWiredExternalNetwork;
                    }
                    else
                    {
                        NewNetworkAdapter[xIndex].StrAdapterType = cUnknownNetwork;
                    }
                }

                objXmlFile.CloseFile();
            }
            catch (Exception exc)
            {
                EventLogger.WriteEvent_Error(exc.Message);
            }
        }

        /// <summary>
        /// Returns the four-part version number of the running OS (major.minor.build.revision),
        /// without the OS name.
        /// </summary>
        public string OSVersion()
        {
            return Environment.OSVersion.Version.ToString();
        }

        /// <summary>
        /// Static cache from WQL location text to its query result, shared by every instance. Each
        /// location string is queried only once per process, so later calls do not see WMI changes.
        /// </summary>
        private static Dictionary<string, ManagementObjectCollection> win32ProductMap = new Dictionary<string, ManagementObjectCollection>();

        /// <summary>
        /// Reads property name from instances of the given WMI class. For array-valued properties,
        /// it joins the elements of the index-th non-null array-valued instance, each followed by "
        /// , ", so ["a","b"] gives "a , b , ". For scalar properties, it returns the first
        /// non-empty value. Any error returns an empty string.
        /// </summary>
        public string GetWmiInfo(String location, string name, int index)
        {
            try
            {
                ManagementClass mc = new ManagementClass(location);
                ManagementObjectCollection moc = mc.GetInstances();

                String s = string.Empty;
                int i = 0;
                string[] args;
                foreach (ManagementObject mo in moc)
                {
                    try
                    {
                        if (mo[name] != null)
                        {
                            // i counts only instances whose property is a non-null array, so index
                            // selects among those. The loop stops once the wanted one has been
                            // read.
                            if (mo[name].GetType().IsArray)
                            {

                                if (i == index)
                                {
                                    args = (string[])mo[name];
                                    foreach (string arg in args)
                                    {
                                        s += arg;
                                        s += " , ";
                                    }
                                }
                                i++;
                                if (i > index) break;
                            }
                            else
                            {
                                // A scalar value that converts to an empty string does not stop
                                // the loop, so a later instance can replace it.
                                s = mo[name].ToString();
                                if (!string.IsNullOrEmpty(s)) break;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure on any single instance, such as a property the class does not
                        // have, abandons the whole search and returns empty.
                        EventLogger.WriteEvent_Error(e.Message);
                        return string.Empty;
                    }

                }
                return s;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Runs GetWmiInfoByLocation off the calling thread and, when it completes, writes the
        /// value into ctrl under ParamName. The catch only covers setting up the call. Errors
        /// raised later inside the lookup are handled by GetWmiInfoByLocation itself.
        /// </summary>
        public void GetWmiInforByLocationByReactiveExtension(string location, string name, DataGridView ctrl, string ParamName)
        {
            try
            {
                // Rx ToAsync wraps the two-argument method so that calling it starts the work on a
                // background scheduler and returns an observable of the single result.
                var getWmiInfoAsync = Observable.ToAsync<string, string, string>(GetWmiInfoByLocation);
                // ObserveOn(ctrl) moves the callback onto the control's UI thread, which is
                // required because RefreshDgbgInfo changes grid rows.
                getWmiInfoAsync(location, name)
                                        .ObserveOn(ctrl)
                                        .Subscribe(x =>
                                        {
                                            RefreshDgbgInfo(ParamName, x, ctrl);
                                        });
            }
            catch (Exception e)
            {
                EventLogger.WriteEvent_Error(e.Message);
            }
        }

        public void GetBluetoothversionByReactiveExtension(DataGridView ctrl, string ParamName)
        {
            try
            {
                // Same background pattern as above, for the parameterless Bluetooth version
                // lookup.
                var getBluetoothVersionAsync = Observable.ToAsync<string>(GetBluetoothVersion);
                getBluetoothVersionAsync()
                                        .ObserveOn(ctrl)
                                        .Subscribe(x =>
                                        {
                                            RefreshDgbgInfo(ParamName, x, ctrl);
                                        });
            }
            catch (Exception e)
            {
                EventLogger.WriteEvent_Error(e.Message);
            }
        }

        /// <summary>
        /// Sets the value cell of the row whose first cell equals strParamName, or adds a new row
        /// when there is none. A null or empty value is shown as "No Data Available".
        /// </summary>
        private void RefreshDgbgInfo(string strParamName, string strValue, DataGridView DGBGInfo)
        {
            try
            {
                if (string.IsNullOrEmpty(strValue))
                {
                    strValue = string.Empty;
                    strValue = "No Data Available";
                }

                bool bFound = false;

                // Every matching row is updated, not only the first. Comparison is exact. The new
                // row's name is trimmed, so a name with surrounding spaces will not match that row
                // on a later call and adds another row.
                foreach (DataGridViewRow dbgbRow in DGBGInfo.Rows)
                {
                    if (dbgbRow.Cells[0].Value.ToString() == strParamName)
                    {
                        dbgbRow.Cells[1].Value = strValue;
                        bFound = true;
                    }
                }

                // Only the added row has its name and value trimmed. Updated cells get the value
                // as passed.
                if (!bFound)
                {
                    string[] strRow = new string[] { strParamName.Trim(), strValue.Trim() };
                    DGBGInfo.Rows.Add(strRow);
                }

            }
            catch (Exception e)
            {
                EventLogger.WriteEvent_Error(e.Message);
            }
        }

        /// <summary>
        /// Returns the first non-null value of property name among the objects matched by location,
        /// in the root\CIMV2 namespace. It returns an empty string when nothing matches or on
        /// error. The inner and outer catches tag their log lines so the failing stage can be told
        /// apart.
        /// </summary>
        public string GetWmiInfoByLocation(String location, string name)
        {
            string returnValue = string.Empty;
            try
            {
                ManagementObjectCollection moc;
                // Cache hit: the stored collection is enumerated again instead of running a new
                // query.
                if (win32ProductMap.ContainsKey(location))
                {
                    moc = win32ProductMap[location];
                }
                else
                {
                    // location is appended after "SELECT * FROM", so it may carry a WHERE clause,
                    // as GetBluetoothVersion does. Each distinct string becomes its own cache key.
                    ManagementObjectSearcher mos = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM " + location);
                    win32ProductMap[location] = mos.Get();
                    moc = win32ProductMap[location];
                }

                try
                {
                    foreach (ManagementObject mo in moc)
                    {
                        try
                        {
                            // Takes the first object whose property is non-null. A missing
                            // property throws, and the empty catch silently skips it.
                            if (mo != null && mo[name] != null)
                            {
                                returnValue = mo[name].ToString();
                                break;
                            }
                        }
                        catch
                        {
                        }
                    }

                }
                catch (Exception e)
                {
                    EventLogger.WriteEvent_Error("GetWmiInfoByLocation() inner: " + location + ", " + e.Message);
                }
            }
            catch (Exception e)
            {
                EventLogger.WriteEvent_Error("GetWmiInfoByLocation() outer: " + location + ", " + e.Message);
            }
            return returnValue;
        }

        /// <summary>
        /// Returns the OS Name property of the first Win32_OperatingSystem instance that has one.
        /// An error on any instance returns empty.
        /// </summary>
        public string GetOSName()
        {
            try
            {
                ManagementClass mc = new ManagementClass("Win32_OperatingSystem");
                ManagementObjectCollection moc = mc.GetInstances();

                String s = string.Empty;
                string name = "Name";
                foreach (ManagementObject mo in moc)
                {
                    try
                    {
                        s = mo[name].ToString();
                        if (!string.IsNullOrEmpty(s)) break;
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                        return string.Empty;
                    }

                }
                // The WMI Name value contains several parts separated by '|'. Only the text before
                // the first '|' is kept. A value with no '|' is returned whole.
                s = s.Split('|')[0];
                return s;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Resolves the local host name through DNS and returns the name from that entry. This can
        /// be a fully qualified name and can throw if resolution fails.
        /// </summary>
        public string GetMachineName()
        {
            return System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).HostName;
        }

        /// <summary>
        /// Reads SerialNumber from instances of the given WMI class. With several instances, the
        /// last one's value is returned, including a null. Errors are logged and the last value
        /// read so far is returned.
        /// </summary>
        public string GetMachineSerialNumber(string _strLocation)
        {
            string strSerialNumber = string.Empty;
            try
            {
                ManagementClass mc = new System.Management.ManagementClass(_strLocation);
                foreach (ManagementObject mo in mc.GetInstances())
                {
                    strSerialNumber = (String)mo["SerialNumber"];
                }
            }
            catch (Exception e)
            {
                EventLogger.WriteEvent_Error(e.Message);
            }

            return strSerialNumber;
        }


        public string ReadFromCSVFile(string _strFileName, int _nLineNo, int _nColumnIndex)
        {
            string columnValue = string.Empty;
            if (System.IO.File.Exists(_strFileName))
            {
                try
                {
                    using (StreamReader sr = System.IO.File.OpenText(_strFileName))
                    {
                        int nCount = 0;
                        String line;
                        while ((line = sr.ReadLine()) != null)
                        {
                            if (nCount == _nLineNo)
                            {
                                // Plain comma split with no quote handling, so a quoted field that
                                // contains a comma is cut in two.
                                String[] valueArr = line.Split(',');
                                if (valueArr.Length <= _nColumnIndex)
                                {
                                    break;
                                }
                                else
                                {
                                    // Only double quotes at the two ends are removed. Spaces
                                    // inside the field are kept.
                                    columnValue = valueArr.GetValue(_nColumnIndex).ToString().Trim('\"');
                                    break;
                                }
                            }
                            nCount++;
                        }
                    }
                }
                catch (Exception ex)
                {
                    EventLogger.WriteEvent_Error(ex.Message);
                    return string.Empty;
                }
            }

            return columnValue;
        }


        public string GetIPAddress1()
        {
            var ipAdresses = GetIPAdresses();

            if (ipAdresses.Count > 0)
            {
                return ipAdresses[0];
            }
            return "0.0.0.0";
        }

        public string GetIPAddress2()
        {
            var ipAdresses = GetIPAdresses();

            if (ipAdresses.Count > 1)
            {
                return ipAdresses[1];
            }
            return "0.0.0.0";
        }

        private static List<string> GetIPAdresses()
        {
            List<string> Ips = new List<string>();
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapterConfiguration WHERE IPEnabled = 'TRUE'");
                ManagementObjectCollection moc = searcher.Get();

                var arr = "abcdef";

                foreach (ManagementObject mo in moc)
                {
                    foreach (string ipAdress in (String[])mo["IPAddress"])
                    {
                        if (ipAdress != "0.0.0.0"
                            && !Ips.Contains(ipAdress)
                            && ipAdress.IndexOfAny(arr.ToCharArray(), 0) == -1)
                        {
                            Ips.Add(ipAdress);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                EventLogger.WriteEvent_Error(e.Message);
            }

            return Ips;
        }

        /// <summary>
        /// Prefers the DisplayVersion stored under the product's uninstall key. It falls back to
        /// the WMI Version property when that registry value is missing or empty. It returns empty
        /// when no matching product exists.
        /// </summary>
        public string GetBluetoothVersion()
        {
            string sBluetoothVersion = string.Empty;
            try
            {
                // Both lookups use the same location string, so the second is answered from the
                // win32ProductMap cache without querying Win32_Product again.
                string Version = GetWmiInfoByLocation("WIN32_PRODUCT WHERE NAME LIKE '%Bluetooth Stack%'", "Version");
                string sProductId = GetWmiInfoByLocation("WIN32_PRODUCT WHERE NAME LIKE '%Bluetooth Stack%'", "IdentifyingNumber");
                if (!string.IsNullOrEmpty(sProductId))
                {
                    // The key is built from the product's IdentifyingNumber, which is used as the
                    // uninstall subkey name, and read through RegistryHelper with a LOCALMACHINE
                    // root prefix.
                    string RegKeyNonWow6432Node = @"LOCALMACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall" + @"\" + sProductId + @"\" + "DisplayVersion";
                    try
                    {
                        sBluetoothVersion = RegistryHelper.GetValue(RegKeyNonWow6432Node).ToString();
                    }
                    catch (Exception e)
                    {
                        EventLogger.WriteEvent_Error(e.Message);
                    }
                }

                // Also covers a registry read that threw, because sBluetoothVersion is then still
                // empty.
                if (string.IsNullOrEmpty(sBluetoothVersion))
                {
                    sBluetoothVersion = Version;
                }
            }
            catch (Exception exc)
            {
                EventLogger.WriteEvent_Error("GetBluetoothVersion(): " + exc.Message);
            }
            return sBluetoothVersion;

        }

        /// <summary>
        /// Returns the Size of the first Win32_LogicalDisk that reports one, converted to
        /// gigabytes. The same array and scalar logic as GetWmiInfo is used with index 0. Disks
        /// without a Size, such as empty drives, are skipped.
        /// </summary>
        public string GetPrimaryStorage()
        {
            try
            {
                ManagementClass BootDeviceIndexQueryMC = new ManagementClass("Win32_LogicalDisk");
                ManagementObjectCollection moc = BootDeviceIndexQueryMC.GetInstances();

                String s = string.Empty;
                int i = 0;
                int index = 0;
                string[] args;
                string name = "Size";
                foreach (ManagementObject mo in moc)
                {
                    try
                    {
                        if (mo[name] != null)
                        {
                            if (mo[name].GetType().IsArray)
                            {

                                if (i == index)
                                {
                                    args = (string[])mo[name];
                                    foreach (string arg in args)
                                    {
                                        s += arg;
                                        s += " , ";
                                    }
                                }
                                i++;
                                if (i > index) break;
                            }
                            else
                            {
                                s = mo[name].ToString();
                                if (!string.IsNullOrEmpty(s)) break;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        EventLogger.WriteEvent_Error(e.Message);
                        return string.Empty;
                    }

                }

                // Sizes are divided by 1024³ (1073741824, which still fits in an int).
                // 256060514304 bytes gives 238.47 GB. If the text is not a number, it is returned
                // unchanged without a unit.
                decimal decSize = 0.1m;
                if (decimal.TryParse(s, out decSize))
                {
                    decimal convertedSize = (decSize / (1024 * 1024 * 1024));
                    s = convertedSize.ToString("0.00 GB");
                }
                return s;
            }
            catch (Exception e)
            {
                EventLogger.WriteEvent_Error(e.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Stores the registry version string in VersionClip, keeping only the part before the
        /// first comma, so "4.10,7" becomes "4.10". When the value is missing, VersionClip keeps
        /// whatever it held before.
        /// </summary>
        public void ReadClipVersion()
        {
            object objVal = RegistryHelper.GetValue("LOCALMACHINE\\SOFTWARE\\SAGEM SA\\CLIP\\4.00\\VersionCD");
            if (objVal != null)
            {
                VersionClip = objVal.ToString();
                var Pos = VersionClip.IndexOf(",");
                if (Pos != -1)
                {
                    VersionClip = VersionClip.Substring(0, Pos);
                }
            }
        }

        /// <summary>
        /// Scans a key=value text file for two version keys. Each value is the rest of the line
        /// after its key. Both fields are cleared first, so a missing file or key leaves them
        /// empty.
        /// </summary>
        public void ReadConfigurationDialogys(string _strFileName)
        {
            VersionDialo = "";
            VersionAppliDialo = "";
            if (File.Exists(_strFileName))
            {
                try
                {
                    using (StreamReader OpenFile = File.OpenText(_strFileName))
                    {
                        string Line;
                        while ((Line = OpenFile.ReadLine()) != null)
                        {
                            // A line holding the second key does not contain the first key's exact
                            // text (it continues "Appli=" instead of "="), so it falls through to
                            // the else branch. With both keys on one line, only the first is read.
                            if (PosCurseur(Line, "versionDialogys=") != -1)
                            {
                                // PosCurseur returns the 1-based position just past the key. Minus
                                // one, that is the 0-based start of the value:
                                // "versionDialogys=5.2" gives 1+16=17, then Substring(16) returns
                                // "5.2".
                                VersionDialo = Line.Substring(PosCurseur(Line, "versionDialogys=") - 1);
                            }
                            else if (PosCurseur(Line, "versionDialogysAppli=") != -1)
                            {
                                VersionAppliDialo = Line.Substring(PosCurseur(Line, "versionDialogysAppli=") - 1);
                            }
                            // Stops at the first line after which both values are non-empty. A key
                            // seen again earlier overwrites its value.
                            if (VersionDialo.Length > 0 && VersionAppliDialo.Length > 0)
                                break;
                        }
                    }
                }
                catch (Exception e)
                {
                    EventLogger.WriteEvent_Error(e.Message);
                }
            }
        }

        public string GetVersionDialog()
        {
            return this.VersionDialo;
        }

        public string GetVersionAppliDialog()
        {
            return this.VersionAppliDialo;
        }

        /// <summary>
        /// Finds String2 in String1 with a case-sensitive search starting at 1-based Debut. It
        /// returns the 1-based position of the first character after the match, or -1 when String2
        /// is absent. InStr returns 0 for no match, which is why 0 is the test.
        /// </summary>
        public int PosCurseur(string String1, string String2, int Debut = 1)
        {
            int xPos;
            xPos = Strings.InStr(Debut, String1, String2, CompareMethod.Binary);
            if (xPos != 0)
            {

                return xPos + Strings.Len(String2);
            }
            else

                return -1;
        }

        /// <summary>
        /// Rebuilds ListeCertificat from the current user's personal certificate store and then
        /// selects one certificate's values into the identity fields. The first entry whose issuer
        /// CN is "Class 2 Authentication CA" wins. Without one, the fields keep the values of the
        /// last certificate parsed.
        /// </summary>
        public void ListX509Certif()
        {
            int nDotPosition;


            TypeEmetteur = "";
            Emetteur = "";
            IdAffaire = "";
            IPN = "";
            Email = "";
            Country = "";
            UserName = "";



            if (ListeCertificat != null)
            {
                ListeCertificat = null;
            }

            IndexCertif = 0;
            // Seeds one blank entry so the array is never empty. The first certificate added
            // resizes to length 1 and overwrites this slot.
            ListeCertificat = new ObtaTo.Classes.BGUtility.StructCertif[1];
            ListeCertificat[0].TypeEmetteur = "";
            ListeCertificat[0].Emetteur = "";
            ListeCertificat[0].DealerId = "";
            ListeCertificat[0].IPN = "";
            ListeCertificat[0].Email = "";
            ListeCertificat[0].Country = "";
            ListeCertificat[0].UserName = "";

            // The personal ("My") store of the current user, opened to read its certificates.
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);

            if (store == null)
            {
                return;
            }

            store.Open(OpenFlags.ReadWrite);
            X509Certificate2Collection collection1 = new X509Certificate2Collection(store.Certificates);

            X509Certificate2Enumerator enumerator1 = collection1.GetEnumerator();
            while (enumerator1.MoveNext())
            {
                X509Certificate2 element1 = enumerator1.Current;
                element1.GetNameInfo(X509NameType.SimpleName, false);

                string temp_subject = element1.Subject;
                string temp_issuer = element1.Issuer;
                // Issuer CN= value, up to the next comma or the end of the string. For an issuer
                // without CN=, TypeEmetteur keeps the previous certificate's value.
                int nAPos = temp_issuer.IndexOf("CN=");


                if (nAPos != -1)
                {
                    nAPos = nAPos + 3;
                    nDotPosition = temp_issuer.IndexOf(",", nAPos);
                    if (nDotPosition == -1)
                    {
                        nDotPosition = temp_issuer.Length;
                    }
                    TypeEmetteur = temp_issuer.Substring(nAPos, nDotPosition - nAPos);
                }


                // Issuer O= value, cut the same way as CN=.
                nAPos = temp_issuer.IndexOf("O=");
                if (nAPos != 0)
                {
                    nAPos = nAPos + 2;
                    nDotPosition = temp_issuer.IndexOf(",", nAPos);
                    if (nDotPosition == -1)
                    {
                        nDotPosition = temp_issuer.Length;
                    }
                    Emetteur = temp_issuer.Substring(nAPos, nDotPosition - nAPos);
                }

                // Only certificates whose subject contains this attribute identifier text are
                // added to the list. All others only update TypeEmetteur and Emetteur.
                if (temp_subject.Contains("0.9.2342.19200300.100.1.1"))
                {
                    // Takes the value after the first '=' in the whole subject, whichever
                    // attribute that belongs to, and stores it as IPN.
                    nAPos = temp_subject.IndexOf("=");
                    if (nAPos != 0)
                    {
                        nAPos = nAPos + 1;
                        nDotPosition = temp_subject.IndexOf(",", nAPos);
                        // Apart from Country, the subject fields are cut up to the next comma without an end-of-string
                        // fallback. A field placed last in the subject makes IndexOf return -1,
                        // and Substring then throws.
                        IPN = temp_subject.Substring(nAPos, nDotPosition - nAPos);
                    }


                    nAPos = temp_subject.IndexOf("E=");
                    if (nAPos != 0)
                    {
                        nAPos = nAPos + 2;
                        nDotPosition = temp_subject.IndexOf(",", nAPos);
                        Email = temp_subject.Substring(nAPos, nDotPosition - nAPos);
                    }


                    nAPos = temp_subject.IndexOf("OU=");
                    if (nAPos != 0)
                    {
                        nAPos = nAPos + 3;
                        nDotPosition = temp_subject.IndexOf(",", nAPos);
                        IdAffaire = temp_subject.Substring(nAPos, nDotPosition - nAPos);
                    }


                    nAPos = temp_subject.IndexOf("CN=");
                    if (nAPos != 0)
                    {
                        nAPos = nAPos + 3;
                        nDotPosition = temp_subject.IndexOf(",", nAPos);
                        UserName = temp_subject.Substring(nAPos, nDotPosition - nAPos);
                    }


                    nAPos = temp_subject.IndexOf("C=");
                    if (nAPos != 0)
                    {
                        nAPos = nAPos + 2;
                        nDotPosition = temp_subject.IndexOf(",", nAPos);
                        if (nDotPosition == -1)
                        {
                            nDotPosition = temp_subject.Length;
                        }
                        Country = temp_subject.Substring(nAPos, nDotPosition - nAPos);
                    }

                    // Grows the array to IndexCertif+1, keeping existing entries: sizes go 1, 1,
                    // 2, 3… as certificates are added, because the first one reuses the seeded
                    // slot.
                    ListeCertificat = (ObtaTo.Classes.BGUtility.StructCertif[])Utils.CopyArray(ListeCertificat, new StructCertif[IndexCertif + 1]);
                    ListeCertificat[IndexCertif].TypeEmetteur = TypeEmetteur;
                    ListeCertificat[IndexCertif].Emetteur = Emetteur;
                    ListeCertificat[IndexCertif].DealerId = IdAffaire;
                    ListeCertificat[IndexCertif].IPN = IPN;
                    ListeCertificat[IndexCertif].Email = Email;
                    ListeCertificat[IndexCertif].Country = Country;
                    ListeCertificat[IndexCertif].UserName = UserName;
                    IndexCertif = IndexCertif + 1;

                }

            }

            // Scans the parsed entries in store order and copies the first match into the identity
            // fields. The return leaves later matches unread.
            if (IndexCertif >= 1)
            {
                for (int i = 0, loopTo = IndexCertif - 1; i <= loopTo; i++)
                {
                    if (ListeCertificat[i].TypeEmetteur == "Class 2 Authentication CA")
                    {
                        TypeEmetteur = ListeCertificat[i].TypeEmetteur;
                        Emetteur = ListeCertificat[i].Emetteur;
                        IdAffaire = ListeCertificat[i].DealerId;
                        IPN = ListeCertificat[i].IPN;
                        Email = ListeCertificat[i].Email;
                        Country = ListeCertificat[i].Country;
                        UserName = ListeCertificat[i].UserName;
                        return;
                    }
                }
            }

        }

        /// <summary>
        /// Reads entry 0, which is the first parsed certificate or the blank seed, not necessarily
        /// the one chosen into IdAffaire.
        /// </summary>
        public string GetDealerID()
        {
            if (ListeCertificat.Length != 0)
                return ListeCertificat[0].DealerId;
            else
                return string.Empty;
        }

        /// <summary>
        /// Same as GetDealerID: returns the user name of entry 0.
        /// </summary>
        public string GetUserName()
        {
            if (ListeCertificat.Length != 0)
                return ListeCertificat[0].UserName;
            else
                return string.Empty;
        }

        public string GetClipVersion()
        {
            return VersionClip;
        }

        /// <summary>
        /// Runs the network detection steps in the order they depend on each other. The adapter
        /// table must exist before adapters are classified. The slots must be reset before the
        /// registry walk and MAC pass write into them. IP settings are read last, only for slots
        /// that received a network id.
        /// </summary>
        public void AnalyzeHardware(string _strFile)
        {
            if (File.Exists(_strFile))
            {
                InitKnownAdapter(_strFile);
            }

            // Rebuilds DetectedNetworkAdapter. RechercheAdaptateurs needs it to match registry PnP
            // IDs.
            ListAdapter();
            InitSrutctureIP(ref ReseauFilaireInt);
            InitSrutctureIP(ref ReseauWireless);
            InitSrutctureIP(ref ReseauFilaireExt);

            // Sets StrIdReseau and StrNomReseau. LectureIP skips any slot whose id is still empty.
            RechercheAdaptateurs();
            MACAddress();
            LectureIP();
        }

        /// <summary>
        /// Lists Win32_NetworkAdapter through late-bound WMI and keeps only adapters on the PCI,
        /// PCMCIA or USB bus, classifying each against the known-adapter table.
        /// </summary>
        public void ListAdapter()
        {
            object colAdapters = ((dynamic)Interaction.GetObject("WinMgmts:")).InstancesOf("Win32_NetworkAdapter");
            string PNPDevID;
            int i = 0;


            DetectedNetworkAdapter = null;
            PNPDevID = "";
            foreach (dynamic Adapter in (IEnumerable)colAdapters)
            {
                PNPDevID = Adapter.PNPDeviceID.ToString();
                Adapter.description.ToString();
                // Substring test on the PnP device ID, so the prefix can match anywhere in the ID.
                // Adapters without a PnP ID fail at ToString and end the method with an exception.
                if (PNPDevID.Contains("PCI\\") | PNPDevID.Contains("PCMCIA\\") | PNPDevID.Contains("USB\\"))
                {
                    // The array grows by one element per kept adapter. Existing entries are copied
                    // over.
                    DetectedNetworkAdapter = (ObtaTo.Classes.BGUtility.CarteReseau[])Utils.CopyArray(DetectedNetworkAdapter, new CarteReseau[i + 1]);
                    DetectedNetworkAdapter[i].description = Adapter.description.ToString();
                    DetectedNetworkAdapter[i].PNPDeviceID = Adapter.PNPDeviceID.ToString();
                    DetectedNetworkAdapter[i].MACaddress = Adapter.MACaddress.ToString();
                    DetectedNetworkAdapter[i].NetConnectionStatus = Conversions.ToUShort((object)Adapter.DeviceID);
                    DetectedNetworkAdapter[i].NetworkName = Conversions.ToString((object)Adapter.NetConnectionID);
                    DetectedNetworkAdapter[i].NetworkType = TestIfKnownVidPid(DetectedNetworkAdapter[i].PNPDeviceID);
                    i++;
                }
            }
        }

        /// <summary>
        /// Returns the type of the first table entry whose VidPid text occurs in the given ID, or
        /// cUnknownNetwork when none does. Overlapping patterns therefore resolve by their order in
        /// the XML.
        /// </summary>
        private int TestIfKnownVidPid(string VidPid)
        {
            foreach (var strAdapter in NewNetworkAdapter ?? new StructAdapter[0])
            {
                if (VidPid.Contains(strAdapter.StrAdapterVidPid))
                {
                    return strAdapter.StrAdapterType;
                }
            }
            return cUnknownNetwork;
        }

        /// <summary>
        /// Resets one slot to "not detected" with placeholder patterns, which later steps overwrite
        /// only for values they actually find.
        /// </summary>
        private void InitSrutctureIP(ref ObtaTo.Classes.BGUtility.IPConfig StructIP)
        {
            StructIP.strNetworkCard = "";
            StructIP.bNetworkExist = false;
            StructIP.StrIdReseau = "";
            StructIP.StrNomReseau = "not detected";
            StructIP.MacAddress = "__:__:__:__:__:__";
            StructIP.bDHCP = false;
            StructIP.strIpAdresse = "___.___.___.___";
            StructIP.strMask = "___.___.___.___";
            StructIP.strGateway = "___.___.___.___";
            StructIP.strDNS1 = "___.___.___.___";
            StructIP.strDNS2 = "___.___.___.___";
        }

        /// <summary>
        /// Walks the TCP/IP bind list from the registry. Each entry has a {…} interface id, which
        /// is used to look up that connection's PnP instance ID and display name. Connections
        /// backed by a detected, known adapter are stored in the matching slot. A later binding of
        /// the same type overwrites an earlier one.
        /// </summary>
        public void RechercheAdaptateurs()
        {
            object arrVal = RegistryHelper.GetValue("HKEY_LOCAL_MACHINE\\system\\CurrentcontrolSet\\services\\Tcpip\\Linkage\\Bind");

            foreach (var retVal in (IEnumerable)arrVal)
            {
                string NetworkCard;
                object T1;
                object T2;
                object NetworkId;
                int NetType;
                int i;
                int loopTo;


                NetworkCard = Conversions.ToString(retVal);
                // T1 and T2 are 1-based InStr positions of the braces. An entry with no "{" is
                // skipped.
                T1 = Strings.InStr(NetworkCard, "{", CompareMethod.Binary);
                if (Operators.ConditionalCompareObjectNotEqual(T1, 0, false))
                {
                    T2 = Strings.InStr(Conversions.ToInteger(T1), NetworkCard, "}", CompareMethod.Binary);
                    // Mid keeps the braces: for "\Device\{AB12}", T1 is 9 and T2 is 14, so 14-9+1
                    // = 6 characters give "{AB12}".
                    NetworkId = Strings.Mid(NetworkCard, Conversions.ToInteger(T1), Conversions.ToInteger(Operators.AddObject(Operators.SubtractObject(T2, T1), 1)));
                    object r = RegistryHelper.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Network\{4D36E972-E325-11CE-BFC1-08002BE10318}\" + Conversions.ToString(NetworkId) + @"\Connection\PnpInstanceID");
                    object s = RegistryHelper.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Network\{4D36E972-E325-11CE-BFC1-08002BE10318}\" + Conversions.ToString(NetworkId) + @"\Connection\Name");

                    // Bindings with no connection PnP ID in the registry are ignored.
                    if (r != null)
                    {
                        NetType = cUnknownNetwork;
                        // NetType stays unknown unless the registry PnP ID equals, by exact binary
                        // comparison, the ID of an adapter ListAdapter kept.
                        for (i = 0, loopTo = (DetectedNetworkAdapter == null ? 0 : DetectedNetworkAdapter.Length) - 1; i <= loopTo; i++)
                        {
                            if (Operators.ConditionalCompareObjectEqual(DetectedNetworkAdapter[i].PNPDeviceID, r, false))
                            {
                                NetType = TestIfKnownVidPid(Conversions.ToString(r));
                                break;
                            }
                        }

                        // Unknown types match no case and leave all three slots unchanged.
                        switch (NetType)
                        {
                            case cWiredInternalNetwork:

                                {
                                    ReseauFilaireInt.StrIdReseau = Conversions.ToString(NetworkId);
                                    ReseauFilaireInt.StrNomReseau = Conversions.ToString(s);
                                    break;
                                }

                            case cWirelessNetwork:
                                {
                                    ReseauWireless.StrIdReseau = Conversions.ToString(NetworkId);
                                    ReseauWireless.StrNomReseau = Conversions.ToString(s);
                                    break;
                                }

                            case cWiredExternalNetwork:
                                {
                                    ReseauFilaireExt.StrIdReseau = Conversions.ToString(NetworkId);
                                    ReseauFilaireExt.StrNomReseau = Conversions.ToString(s);
                                    break;
                                }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Classifies each adapter by its PNP ID through the known-adapter table and records
        /// its description and MAC. Adapters with an empty MAC are skipped.
        /// </summary>
        public void MACAddress()
        {
            // Goes over every Win32_NetworkAdapter, not only the bus-filtered ones from
            // ListAdapter. When several adapters share a type, the last one enumerated sets that
            // slot's card name and MAC.
            object colAdapters = ((dynamic)Interaction.GetObject("WinMgmts:")).InstancesOf("Win32_NetworkAdapter");
            int i;
            foreach (dynamic Adapter in (IEnumerable)colAdapters)
            {
                i = TestIfKnownVidPid(Convert.ToString((object)Adapter.PNPDeviceID));
                if (Convert.ToString((object)Adapter.MACaddress) != "")
                {
                    switch (i)
                    {
                        case cWiredInternalNetwork:
                            {
                                ReseauFilaireInt.strNetworkCard = Adapter.description.ToString();
                                ReseauFilaireInt.MacAddress = Adapter.MACaddress.ToString();
                                ReseauFilaireInt.bNetworkExist = true;
                                break;
                            }

                        case cWirelessNetwork:
                            {
                                ReseauWireless.strNetworkCard = Adapter.description.ToString();
                                ReseauWireless.MacAddress = Adapter.MACaddress.ToString();
                                ReseauWireless.bNetworkExist = true;
                                break;
                            }

                        case cWiredExternalNetwork:
                            {
                                ReseauFilaireExt.strNetworkCard = Adapter.description.ToString();
                                ReseauFilaireExt.MacAddress = Adapter.MACaddress.ToString();
                                ReseauFilaireExt.bNetworkExist = true;
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Reads IP settings only for slots that RechercheAdaptateurs gave a network id. The others
        /// keep their placeholders.
        /// </summary>
        private void LectureIP()
        {
            if (ReseauFilaireInt.StrIdReseau != "")
            {
                ReturnIPConfig(ref ReseauFilaireInt);
            }

            if (ReseauWireless.StrIdReseau != "")
            {
                ReturnIPConfig(ref ReseauWireless);
            }

            if (ReseauFilaireExt.StrIdReseau != "")
            {
                ReturnIPConfig(ref ReseauFilaireExt);
            }
        }

        /// <summary>
        /// Prepares a value for a single-quoted WQL string. Backslashes are doubled first, so the
        /// backslash added before each quote is not doubled again: O'Neil becomes O\'Neil.
        /// </summary>
        private static string EscapeWql(string value)
        {
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Queries Win32_NetworkAdapter, filtered by AdapterType and NetConnectionId when given,
        /// and returns field from every match, joined with ", ". It returns an empty string when
        /// nothing matches or the query fails. Instances where the field is null are left out.
        /// </summary>
        public string GetNetworkPropertyValue(string networkType, string networkId, string field)
        {
            string value = string.Empty;
            bool flag = false;
            try
            {
                StringBuilder strQuery = new StringBuilder();
                strQuery.Append("select * from Win32_NetworkAdapter");
                if (!string.IsNullOrEmpty(networkType) || !string.IsNullOrEmpty(networkId))
                {
                    strQuery.Append(" where ");
                    if (!string.IsNullOrEmpty(networkType))
                    {
                        strQuery.Append("AdapterType='" + EscapeWql(networkType) + "'");
                        flag = true;
                    }

                    if (!string.IsNullOrEmpty(networkId))
                    {
                        // Both filters give "where AdapterType='X' and  NetConnectionId = 'Y'".
                        // Only networkId gives "where  NetConnectionId = 'Y'".
                        if (flag) strQuery.Append(" and ");
                        strQuery.Append(" NetConnectionId = '" + EscapeWql(networkId) + "'");
                    }
                }

                using (var searcher = new ManagementObjectSearcher(strQuery.ToString()))
                {
                    var result = (from mo in searcher.Get().Cast<ManagementObject>()
                                  where mo[field] != null
                                  select Convert.ToString(mo[field])).ToArray();
                    value = string.Join(", ", result);
                }

            }
            catch (Exception e)
            {
                EventLogger.WriteEvent_Error(e.Message);
            }

            return value;
        }

        /// <summary>
        /// Fills address, mask, gateway and DNS for one slot from its per-interface registry keys,
        /// choosing the DHCP or static values by EnableDHCP. Static values that are missing leave
        /// the slot's placeholders.
        /// </summary>
        public void ReturnIPConfig(ref ObtaTo.Classes.BGUtility.IPConfig StructIPConfig)
        {
            object t;
            string[] s;

            // Interface settings are read under the service key named by the slot's network id.
            StructIPConfig.bDHCP = Convert.ToBoolean(RegistryHelper.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\" + StructIPConfig.StrIdReseau + @"\Parameters\Tcpip\EnableDHCP"));

            if (StructIPConfig.bDHCP)
            {
                if (RegistryHelper.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\" + StructIPConfig.StrIdReseau + @"\Parameters\Tcpip\DhcpDefaultGateway") == null)
                {
                    StructIPConfig.strIpAdresse = "0.0.0.0";
                    StructIPConfig.strMask = "0.0.0.0";
                    StructIPConfig.strGateway = "0.0.0.0";
                }
                else
                {
                    StructIPConfig.strIpAdresse = RegistryHelper.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\" + StructIPConfig.StrIdReseau + @"\Parameters\Tcpip\DhcpIPAddress").ToString();
                    StructIPConfig.strMask = RegistryHelper.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\" + StructIPConfig.StrIdReseau + @"\Parameters\Tcpip\DhcpSubnetMask").ToString();
                    t = RegistryHelper.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\" + StructIPConfig.StrIdReseau + @"\Parameters\Tcpip\DhcpDefaultGateway");
                    // The gateway may be a multi-string. Only its first element is shown, and an
                    // empty array gives "".
                    StructIPConfig.strGateway = t is Array ? (((Array)t).Length > 0 ? Conversions.ToString(((Array)t).GetValue(0)) : "") : t.ToString();
                }
            }
            else
            {
                t = RegistryHelper.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\" + StructIPConfig.StrIdReseau + @"\Parameters\Tcpip\IPAddress");

                // Static values may be stored as arrays. Only the first element is shown, so an
                // interface with several static addresses reports just one.
                if (t != null && t.GetType().ToString() == "System.Object[]")
                {
                    StructIPConfig.strIpAdresse = Conversions.ToString(NewLateBinding.LateIndexGet(t, new object[] { 0 }, null));
                }
                else if (t != null)
                {
                    StructIPConfig.strIpAdresse = Conversions.ToString(t);
                }

                t = RegistryHelper.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\" + StructIPConfig.StrIdReseau + @"\Parameters\Tcpip\SubnetMask");

                if (t != null && t.GetType().ToString() == "System.Object[]")
                {
                    StructIPConfig.strMask = Conversions.ToString(NewLateBinding.LateIndexGet(t, new object[] { 0 }, null));
                }
                else if (t != null)
                {
                    StructIPConfig.strMask = Conversions.ToString(t);
                }

                t = RegistryHelper.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\" + StructIPConfig.StrIdReseau + @"\Parameters\Tcpip\DefaultGateway");

                if (t != null && t.GetType().ToString() == "System.Object[]")
                {
                    StructIPConfig.strGateway = Conversions.ToString(NewLateBinding.LateIndexGet(t, new object[] { 0 }, null));
                }
                else if (t != null)
                {
                    StructIPConfig.strGateway = Conversions.ToString(t);
                }
            }
            // DNS is read from the interface key under Tcpip\Parameters\Interfaces. A non-empty
            // NameServer means statically set servers, listed with commas.
            t = RegistryHelper.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\Tcpip\Parameters\Interfaces\" + StructIPConfig.StrIdReseau + @"\NameServer");
            if (t.ToString().Length != 0)
            {
                StructIPConfig.bDhcpDNS = false;
                s = Strings.Split(t.ToString(), ",");
                if (s.Length != 0)
                {
                    StructIPConfig.strDNS1 = s[0];
                }
                if (s.Length > 1)
                {
                    StructIPConfig.strDNS2 = s[1];
                }
            }
            else if (RegistryHelper.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\Tcpip\Parameters\Interfaces\" + StructIPConfig.StrIdReseau + @"\DHCPNameServer") == null)
            {
                // Neither static nor DHCP servers are recorded, so both entries show 0.0.0.0.
                StructIPConfig.strDNS1 = "0.0.0.0";
                StructIPConfig.strDNS2 = "0.0.0.0";

            }
            else
            {
                t = RegistryHelper.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\Tcpip\Parameters\Interfaces\" + StructIPConfig.StrIdReseau + @"\DHCPNameServer");
                if (t.ToString().Length != 0)
                {
                    StructIPConfig.bDhcpDNS = true;
                    // DHCP-provided servers are separated by spaces rather than commas. The first
                    // two are kept and bDhcpDNS is set. An empty DHCPNameServer leaves the
                    // placeholders.
                    s = Strings.Split(t.ToString(), " ");
                    if (s.Length != 0)
                    {
                        StructIPConfig.strDNS1 = s[0];
                    }
                    if (s.Length > 1)
                    {
                        StructIPConfig.strDNS2 = s[1];
                    }
                }
            }
        }
    }
}
