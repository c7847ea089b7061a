/*
 * Runs a WCF service that reads, writes and deletes registry values, logging each step to the
 * Windows event log. Main opens a ServiceHost for RegistryService and keeps it running until Enter
 * is pressed on the console. GetValue and SetValue take a full name such as
 * "HKLM\Software\App\Version". They split it into a hive, a subkey path and a value name, and
 * choose LocalMachine or CurrentUser from the lowercased hive. DeleteRegistry takes a path
 * relative to LocalMachine. GetValue and DeleteRegistry log failures and return null or false,
 * while SetValue logs and rethrows.
 */
using System;
using System.ServiceModel;
using System.Security.AccessControl;
using System.Diagnostics;
using Microsoft.Win32;
namespace LANTARIAInstallerHost
{
    public class Program
    {
        /// <summary>
        /// Event log source name used for every entry in the file, including those RegistryService
        /// writes.
        /// </summary>
        public static string eventLogSource = "Application";
        public static void Main()
        {
            // Twelve-hour clock with an AM/PM marker, placed at the start of the timestamped log
            // entries.
            string dateFormat = "MM/dd/yyyy hh:mm:ss.fff tt";
            try
            {
                // No base addresses are passed here, so WCF takes the endpoints for
                // RegistryService from the application configuration.
                using (var serviceHost = new ServiceHost(typeof(RegistryService)))
                {
                    if (serviceHost.State == CommunicationState.Opened || serviceHost.State == CommunicationState.Opening)
                    {
                        serviceHost.Close();
                    }
                    EventLog.WriteEntry(eventLogSource, DateTime.Now.ToString(dateFormat) + "  serviceHost.Open()", EventLogEntryType.Information);
                    serviceHost.Open();
                    EventLog.WriteEntry(eventLogSource, DateTime.Now.ToString(dateFormat) + " Service is Ready.", EventLogEntryType.Information);
                    Console.WriteLine("The service is ready.");
                    Console.WriteLine("Press <ENTER> to terminate service.");
                    Console.WriteLine();
                    // Blocks until Enter is pressed; leaving the using block then disposes the
                    // host, which closes it and stops serving calls.
                    Console.ReadLine();
                }


            }
            catch (Exception ex)
            {
                // A failure to build or open the host is only logged, and Main then returns, so
                // the process ends.
                EventLog.WriteEntry(eventLogSource, DateTime.Now.ToString(dateFormat) + ex.ToString(), EventLogEntryType.Error);
            }
           
        }
    }
    public class RegistryService : IRegistryService
    {
        /// <summary>
        /// The key has no hive prefix and is always opened under LocalMachine. The method returns
        /// true only when the key existed and DeleteSubKey did not throw.
        /// </summary>
        public bool DeleteRegistry(string key)
        {
            string dateFormat = "MM/dd/yyyy hh:mm:ss.fff tt";
            EventLog.WriteEntry(Program.eventLogSource, DateTime.Now.ToString(dateFormat) + "DeleteRegistry:Key  " + key, EventLogEntryType.Information);
            try
            {
             
               // OpenSubKey returns null for a missing key, so an absent key gives false without
               // raising an exception.
               if(Registry.LocalMachine.OpenSubKey(key)!=null)
                {
                    EventLog.WriteEntry(Program.eventLogSource, DateTime.Now.ToString(dateFormat) +"Registry deleted. " + key, EventLogEntryType.Information);
                    // DeleteSubKey throws when the key still has subkeys; the catch below logs
                    // that and the method returns false.
                    Registry.LocalMachine.DeleteSubKey(key);
                    return true;
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(Program.eventLogSource, DateTime.Now.ToString("MM /dd/yyyy hh:mm:ss.fff tt") + ex.ToString(), EventLogEntryType.Error);
            }
            return false;
        }
        /// <summary>
        /// Returns null for an unrecognised hive, a missing key or value, or any exception, so a
        /// caller cannot tell these cases apart.
        /// </summary>
        public object GetValue(string registryKeyName)
        {
            object registryValue = null;
            try
            {
                EventLog.WriteEntry(Program.eventLogSource, "GetValue() Key: " + registryKeyName, EventLogEntryType.Information);
                RegistryKey regkey = null;
                // For "HKLM\Software\App\Version" the hive is "hklm", the path becomes
                // "Software\App" and the name is "Version". The name needs at least two
                // backslashes, because with fewer a Substring gets length -1 and throws, which
                // lands in the catch.
                string hive = registryKeyName.Substring(0, registryKeyName.IndexOf('\\')).ToLower();
                string path = registryKeyName.Substring(registryKeyName.IndexOf('\\') + 1);
                string keyName = registryKeyName.Substring(registryKeyName.LastIndexOf('\\') + 1);
                path = path.Substring(0, path.LastIndexOf('\\'));
                // Each alias case logs its spelling and then jumps to the short case, which does
                // the work. A hive matching no case skips all lookups.
                switch (hive)
                {
                    case "localmachine":
                        EventLog.WriteEntry(Program.eventLogSource, "localmachine", EventLogEntryType.Information);
                        goto case "hklm";
                    case "hkey_local_machine":
                        EventLog.WriteEntry(Program.eventLogSource, "hkey_local_machine", EventLogEntryType.Information);
                        goto case "hklm";
                    case "hklm":
                        EventLog.WriteEntry(Program.eventLogSource, "hklm", EventLogEntryType.Information);
                        regkey = Registry.LocalMachine.OpenSubKey(path);
                        break;
                    case "currentuser":
                        EventLog.WriteEntry(Program.eventLogSource, "currentuser", EventLogEntryType.Information);
                        goto case "hklu";
                    case "hkey_currentuser":
                        EventLog.WriteEntry(Program.eventLogSource, "hkey_currentuser", EventLogEntryType.Information);
                        goto case "hklu";
                    // Reached directly or from "currentuser" and "hkey_currentuser"; these are the
                    // only spellings that select CurrentUser.
                    case "hklu":
                        regkey = Registry.CurrentUser.OpenSubKey(path);
                        break;
                    default:
                        EventLog.WriteEntry(Program.eventLogSource, "default", EventLogEntryType.Information);
                        break;
                }
                if (regkey != null)
                {
                    // The value name is the last segment; if no such value exists under the key,
                    // GetValue returns null.
                    registryValue = regkey.GetValue(keyName);
                }
                return registryValue;
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(Program.eventLogSource, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss.fff tt") + ex.ToString(), EventLogEntryType.Error);
            }
            return registryValue;
        }
        /// <summary>
        /// The value must fit the given kind, for example a string for the default String kind;
        /// otherwise RegistryKey.SetValue throws and the catch rethrows it.
        /// </summary>
        public void SetValue(string registryKeyName, object value, RegistryValueKind registryValueKind = RegistryValueKind.String)
        {
            try
            {
                EventLog.WriteEntry(Program.eventLogSource, "SetValue() Key: " + registryKeyName, EventLogEntryType.Information);
                RegistryKey regkey = null;
                string hive = registryKeyName.Substring(0, registryKeyName.IndexOf('\\')).ToLower();
                string path = registryKeyName.Substring(registryKeyName.IndexOf('\\') + 1);
                string keyName = registryKeyName.Substring(registryKeyName.LastIndexOf('\\') + 1);
                path = path.Substring(0, path.LastIndexOf('\\'));
                switch (hive)
                {
                    case "localmachine":
                        EventLog.WriteEntry(Program.eventLogSource, "localmachine", EventLogEntryType.Information);
                        goto case "hklm";
                    case "hkey_local_machine":
                        EventLog.WriteEntry(Program.eventLogSource, "hkey_local_machine", EventLogEntryType.Information);
                        goto case "hklm";
                    case "hklm":
                        {
                            EventLog.WriteEntry(Program.eventLogSource, "hklm", EventLogEntryType.Information);
                            // Opened writable so the value can be set. A missing path is created
                            // with any missing parents and then reopened writable.
                            regkey = Registry.LocalMachine.OpenSubKey(path, true);
                            if (regkey == null)
                            {
                                Registry.LocalMachine.CreateSubKey(path);
                                regkey = Registry.LocalMachine.OpenSubKey(path, true);
                            }
                            break;
                        }

                    case "currentuser":
                        EventLog.WriteEntry(Program.eventLogSource, "currentuser", EventLogEntryType.Information);
                        goto case "hklu";
                    case "hkey_currentuser":
                        EventLog.WriteEntry(Program.eventLogSource, "hkey_currentuser", EventLogEntryType.Information);
                        goto case "hklu";
                    case "hklu":
                        {
                            EventLog.WriteEntry(Program.eventLogSource, "hklu", EventLogEntryType.Information);
                            regkey = Registry.CurrentUser.OpenSubKey(path, true);
                            if (regkey == null)
                            {
                                Registry.CurrentUser.CreateSubKey(path);
                                regkey = Registry.CurrentUser.OpenSubKey(path, true);
                            }
                            break;

                        }

                    default:
                        EventLog.WriteEntry(Program.eventLogSource, "default", EventLogEntryType.Information);
                        break;
                }
                // An unrecognised hive leaves regkey null, so nothing is written and no error
                // reaches the caller.
                if (regkey != null)
                {
                    regkey.SetValue(keyName, value, registryValueKind);
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(Program.eventLogSource, ex.ToString(), EventLogEntryType.Error);
                // The caller gets the failure as a fault, not a write that did not happen.
                throw;
            }
        }
    }
}
