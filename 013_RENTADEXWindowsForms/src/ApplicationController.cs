/*
 * Launches external programs described by ApplicationStartInfo, tracks them in a dictionary keyed
 * by process ID, brings them to the front and closes them. OpenApplication enforces the instance
 * limit, starts the process and records a RunningProcess. Start arms a five-second timer whose
 * handler runs CheckAndCleanRunningProcesses, which closes entries whose process or controlled
 * process has gone. CloseApplication removes each entry and drops the dictionary once it empties.
 * ConfigureCultureAndResourceManager loads translations from XML into HashTable, and
 * GetTranslation reads them; ApplicationStartInfo also calls GetTranslation for argument
 * placeholders.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;
using System.Xml;
using System.Collections;
using System.Windows.Forms;
using System.Timers;
using RENTADEX.Logging;
using RENTADEX.Utility;

namespace RENTADEX.Windows.Forms
{
	public static class ApplicationController
	{
        #region Public Methods

		public static CultureInfo CultureInfo { get; set; }
		
		public static Hashtable HashTable { get; set; }

		public static Form MainForm
		{
			get
			{
				return zz_MainForm;
			}
			set
			{
				lock("MainForm")
				{
					zz_MainForm = value;
				}
			}
		}

		public static ResourceManager ResourceManager { get; set; }

		public static bool ResourceManagerEnabled { get; set; }

		/// <summary>
		/// Created on first access with room for ten entries. It is re-created after
		/// CloseApplication sets the field to null on removing the last entry.
		/// </summary>
		public static Dictionary<int,RunningProcess> RunningProcesses
		{
			get
			{
				lock ("RunningProcesses")
				{
					if (zz_RunningProcesses == null)
					{
						zz_RunningProcesses = new Dictionary<int,RunningProcess>(10);
					}
				}

				return zz_RunningProcesses;
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread when the timer fires. It decides from a copy of the
		/// dictionary which entries are stale, then closes each one through CloseApplication(int).
		/// Exceptions are caught throughout and are not passed to the timer.
		/// </summary>
		public static void CheckAndCleanRunningProcesses()
		{
			List<int> keysToDelete = new List<int>();

			if (RunningProcesses.Count == 0)
			{
				return;
			}

			Process controlProcess = null;

			List<KeyValuePair<int,RunningProcess>> snapshot;

			lock("RunningProcesses")
			{
				// Copying under the lock lets the loop query the operating system without holding
				// the lock.
				snapshot = new List<KeyValuePair<int,RunningProcess>>(RunningProcesses);
			}

			try
			{
				// USE THE KEYS TO CHECK WHICH ONES SHOULD BE DELETED
				foreach(KeyValuePair<int,RunningProcess> pair in snapshot)
				{
					try
					{
						// When processes to control are named, liveness is judged by the first
						// process found under the first name, not by the launched process.
						if (pair.Value.ApplicationStartInfo.ProcessesToControl.Count > 0)
						{
							string processName = pair.Value.ApplicationStartInfo.ProcessesToControl[0];

							controlProcess = GetFirstProcessByName(processName);

							if ((controlProcess == null) || (controlProcess.HasExited) ||
								(pair.Value.ApplicationStartInfo.CloseProcessIfLostMainWindowHandle && (controlProcess.MainWindowHandle.ToInt32() == 0)))
							{
								// A ten-second grace period from the launched process's start: an
								// entry started 4 seconds ago is kept, while one started 11
								// seconds ago is queued.
								if (pair.Value.Process.StartTime.AddSeconds(10) < DateTime.Now)
								{
									keysToDelete.Add(pair.Key);
								}
							}
						}
						else if ((pair.Value.Process.HasExited) ||
							(pair.Value.ApplicationStartInfo.CloseProcessIfLostMainWindowHandle && (pair.Value.Process.MainWindowHandle.ToInt32() == 0)))
						{
							try
							{
								controlProcess = Process.GetProcessById(pair.Key);
							}
							catch
							{
							}

							if (controlProcess == null)
							{
								keysToDelete.Add(pair.Key);
							}
						}
					}
					catch
					{
						// Any exception while inspecting an entry also queues it for closing.
						keysToDelete.Add(pair.Key);
					}
				}
			}
			catch {}

			// NOW THAT WE LOOPED WE CAN REMOVE THE ITEMS WE NEED TO DELETE
			lock("RunningProcesses")
			{
				// Each ID is closed in its own try, so one failure does not stop the remaining
				// closes.
				foreach(int key in keysToDelete)
				{
					try
					{
						CloseApplication(key);
					}
					catch {}
				}
			}
		}

		/// <summary>
		/// Has the EventHandler signature so it can be wired to a UI event. The values are copied
		/// to an array first because CloseApplication removes entries, and removing them would
		/// break enumeration of the live collection.
		/// </summary>
		public static void CloseAll(object thisObject, EventArgs thisEventArgs)
		{
			try
			{
				RunningProcess[] newArray = new RunningProcess[RunningProcesses.Values.Count];
				RunningProcesses.Values.CopyTo(newArray, 0);

				foreach(RunningProcess runningProcess in newArray)
				{
					CloseApplication(runningProcess);
				}

				timer = null;
			}
			catch(Exception ex)
			{
				EventLogger.WriteEvent_Error(ex);
			}
		}

		/// <summary>
		/// The indexer throws KeyNotFoundException for an unknown ID, and that exception is
		/// swallowed, so closing an ID that is already gone does nothing.
		/// </summary>
		public static void CloseApplication(int processID)
		{
			try
			{
				RunningProcess runningProcess = RunningProcesses[processID];

				if (runningProcess != null)
				{
					CloseApplication(runningProcess);
				}
				else
				{
					try
					{
						RunningProcesses.Remove(processID);
					}
					catch {}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Shutdown runs in this order: re-show the controlling form if it was hidden at launch,
		/// close every process listed by name, ask the launched process to close its main window,
		/// dispose it, then remove its entry. Each step has its own catch, so a failure in one step
		/// does not skip the next.
		/// </summary>
		public static void CloseApplication(RunningProcess runningProcess)
		{
			// Captured before the removal so that the dictionary is dropped only when this call
			// empties a list that had entries.
			int beginningCount = RunningProcesses.Count;

			// BRING UP THE CONTROLLING FORM IF ITS TO SHOW CONTROLS
			if (runningProcess.ApplicationStartInfo.HideGuiControls)
			{
                ((FormGUIControl)FormConfigurable.MainControllingForm).EnableAndShow();
			}

			if (runningProcess.ApplicationStartInfo.ProcessesToControl.Count > 0)
			{
				foreach(string processName in runningProcess.ApplicationStartInfo.ProcessesToControl)
				{
					Process[] processesToControl = Process.GetProcessesByName(processName);

					foreach(Process process in processesToControl)
					{
						try
						{
							if (!process.HasExited)
							{
								process.CloseMainWindow();
							}
						}
						catch {}

						try
						{
							// Kill ends the process. Otherwise Close and Dispose only release this
							// Process object, leaving the program to answer the CloseMainWindow
							// request above.
							if (runningProcess.ApplicationStartInfo.KillProcessOnClose)
							{
								process.Kill();
							}
							else
							{
								process.Close();
								process.Dispose();
							}
						}
						catch {}
					}
				}
			}

			try
			{
				// CloseMainWindow posts a close request and does not wait, so the process may
				// still be running when it is disposed.
				if (!runningProcess.Process.HasExited)
				{
					runningProcess.Process.CloseMainWindow();
				}
			}
			catch {}

			try
			{
				runningProcess.Process.Dispose();
			}
			catch {}

			try
			{
				lock("RunningProcesses")
				{
					RunningProcesses.Remove(runningProcess.ProcessID);
				}
			}
			catch {}

			lock("RunningProcesses")
			{
				// Clearing the field makes the next RunningProcesses access build a new
				// dictionary.
				if ((RunningProcesses.Count == 0) && (beginningCount > 0))
				{
					zz_RunningProcesses = null;
				}
			}
		}

		/// <summary>
		/// Reads an XML file whose root has one child per string, each with language and name
		/// attributes. Only children whose language equals the mapped culture, ignoring case, are
		/// kept, keyed by the trimmed name; a repeated name keeps its last value. HashTable is
		/// replaced only after the whole file is read, so an exception, such as a child without a
		/// language attribute, is logged and the previous table stays. A missing file leaves
		/// HashTable unchanged.
		/// </summary>
		public static void ConfigureCultureAndResourceManager(string cultureInfoCode, string resourceFileName)
		{
			try
			{
				CultureInfo = new CultureInfo(cultureInfoCode);
				ResourceManagerEnabled = true;

				if (File.Exists(resourceFileName))
				{
					Hashtable newHashtable = new Hashtable();

					XmlDocument doc = new XmlDocument();
					// With no resolver, external entities referenced by the file are not fetched.
					doc.XmlResolver = null;
					doc.Load(resourceFileName);

					// For example "zh-HK" becomes "zh-CHT". The CultureInfo property keeps the
					// unmapped code.
					cultureInfoCode = MapToResourceCulture(cultureInfoCode);

					foreach(XmlNode node in doc.SelectSingleNode("root"))
					{
                        if ((node.NodeType != XmlNodeType.Comment) && 
                            (node.Attributes["language"].Value.ToLower() == cultureInfoCode.ToLower()))
                        {
                            newHashtable[node.Attributes["name"].Value.Trim()] =  node.InnerText.Trim();
                        }
					}

                    HashTable = newHashtable;
                }
			}
            catch(Exception ex)
			{
				EventLogger.WriteEvent_Error(ex);
			}
		}

        /// <summary>
        /// Nothing here is caught, so an invalid culture code throws to the caller. GetTranslation
        /// reads only HashTable, not this ResourceManager.
        /// </summary>
        public static void ConfigureCultureAndResourceManager(string cultureInfoCode, string baseApplicationName, string resourceFolder)
        {   
            ResourceManagerEnabled = true;
            CultureInfo = new CultureInfo(cultureInfoCode);
            ResourceManager = ResourceManager.CreateFileBasedResourceManager(baseApplicationName, resourceFolder, null);
            ResourceManager.IgnoreCase = true;
        }

		/// <summary>
		/// FileName is compared with ordinal, case-sensitive string equality.
		/// </summary>
		public static int CurrentApplicationInstanceCount(ApplicationStartInfo appStartInfo)
		{
            int returnValue = 0;

            foreach (RunningProcess runningProcess in RunningProcesses.Values)
            {
                if (appStartInfo.FileName == runningProcess.ApplicationStartInfo.FileName)
                {
                    returnValue = returnValue + 1;
                }
            }

			return returnValue;
		}

		/// <summary>
		/// Matches by FileName when no controlled processes are named, otherwise by the first
		/// controlled name. It returns the first match in dictionary order, or null.
		/// </summary>
		public static RunningProcess GetFirstRunningProcess(ApplicationStartInfo appStartInfo)
		{
			if (appStartInfo.ProcessesToControl.Count == 0)
			{
				foreach(RunningProcess runningProcess in RunningProcesses.Values)
				{
					if (appStartInfo.FileName == runningProcess.ApplicationStartInfo.FileName)
					{
						return runningProcess;
					}
				}
			}
			else
			{
                foreach (RunningProcess runningProcess in RunningProcesses.Values)
                {
                    if (appStartInfo.ProcessesToControl[0] == runningProcess.ApplicationStartInfo.ProcessesToControl[0])
                    {
                        return runningProcess;
                    }
                }
			}

			return null;
		}

		/// <summary>
		/// A trailing ':' or '-' is stripped for the lookup and appended afterwards, so "ID_Name:"
		/// returns the text for "ID_Name" plus ":". With no entry, the concatenation yields just
		/// ":", which the check below treats as missing, so "ID_Name:" itself comes back. A null
		/// HashTable returns the key unchanged, and an empty key is logged and returns an empty
		/// string.
		/// </summary>
		public static string GetTranslation(string translationKey)
        {
            if (string.IsNullOrEmpty(translationKey))
            {
                EventLogger.WriteEvent_Error("Error: Translation key is empty");
                return string.Empty;
            }

            string returnValue = string.Empty;

            try
            {
                if (HashTable == null) return translationKey;

                // Read once into a local, so a reload that replaces HashTable cannot switch tables
                // mid-lookup.
                Hashtable tempHashtable = HashTable;

                string tmpTranslationKey = translationKey;

                char lastChar = translationKey[translationKey.Length - 1];

                if ((lastChar == ':') || (lastChar == '-'))
                {
                    tmpTranslationKey = tmpTranslationKey.Substring(0, tmpTranslationKey.Length - 1);

                    returnValue = tempHashtable[tmpTranslationKey] + lastChar.ToString();
                }
                else
                {
                    // The cast throws if the stored value is not a string. The catch logs it, and
                    // the key is returned.
                    returnValue = (string)tempHashtable[translationKey];
                }
            }
            catch (Exception ex)
            {
                EventLogger.WriteEvent_Error("Translation Error for Key: " + translationKey + " , Error: " + ex);
            }

            if ((string.IsNullOrEmpty(returnValue)) || (returnValue.Trim() == ":") || (returnValue.Trim() == "-"))
            {
                returnValue = translationKey;
            }

            return returnValue;
        }

		/// <summary>
		/// When lookup is not empty, it replaces the key as the fallback, both when HashTable is
		/// null and when no usable translation exists.
		/// </summary>
		public static string GetTranslation(string translationKey, string lookup)
        {
            if (string.IsNullOrEmpty(translationKey))
            {
                EventLogger.WriteEvent_Error("Error: Translation key is empty");
                return string.Empty;
            }
            
            string returnValue = string.Empty;

            try
            {
                if (HashTable == null) return !string.IsNullOrEmpty(lookup) ? lookup : translationKey;

                Hashtable tempHashtable = HashTable;

                string tmpTranslationKey = translationKey;

                char lastChar = translationKey[translationKey.Length - 1];

                if ((lastChar == ':') || (lastChar == '-'))
                {
                    tmpTranslationKey = tmpTranslationKey.Substring(0, tmpTranslationKey.Length - 1);
                    returnValue = tempHashtable[tmpTranslationKey] + lastChar.ToString();
                }
                else
                {
                    returnValue = (string)tempHashtable[translationKey];
                }
            }
            catch (Exception ex)
            {
                EventLogger.WriteEvent_Error("Translation Error for Key: " + translationKey + " , Error: " + ex);
            }

            if ((string.IsNullOrEmpty(returnValue)) || (returnValue.Trim() == ":") || (returnValue.Trim() == "-"))
            {
                if (string.IsNullOrEmpty(lookup))
                {
                    returnValue = translationKey;
                }
                else
                {
                    return lookup;
                }
            }

            return returnValue;
        }

		/// <summary>
		/// When the limit is one and an instance exists, that instance is brought to the front
		/// instead of starting another. If no instance is found, a new one starts anyway. At any
		/// other limit, including zero or below, the user is told and the form is shown again.
		/// </summary>
		public static void OpenApplication(ApplicationStartInfo appStartInfo)
		{
            if (appStartInfo.HideGuiControls)
            {
                ((FormGUIControl)FormConfigurable.MainControllingForm).DisableAndHide();
            }

            bool newInstanceRequest = true;

            // CHECK IF WE REACHED OUR MAXIMUM NUMBER OF INSTANCES
            if (CurrentApplicationInstanceCount(appStartInfo) >= appStartInfo.InstancesAllowed)
			{
				// With the default limit of 12 and twelve copies of the same FileName running, a
				// new request takes the else branch.
				if (appStartInfo.InstancesAllowed == 1)
				{
					RunningProcess runningProcess = GetFirstRunningProcess(appStartInfo);

					if (runningProcess != null)
					{
						newInstanceRequest = false;

						ShowRunningApplication(runningProcess);
					}
				}
				else
				{
					MessageBoxForm messageForm = new MessageBoxForm("Cannot launch a new instance.  You have the maximum number of instances already started.  Click on Show Menu to select one of these instances.");

					messageForm.ShowDialog();

					newInstanceRequest = false;

					if (appStartInfo.HideGuiControls)
					{
						((FormGUIControl)FormConfigurable.MainControllingForm).EnableAndShow();
					}
				}
			}

			if (newInstanceRequest)
			{
				ProcessStartInfo newProcessStartInfo = new ProcessStartInfo()
				{
					FileName = appStartInfo.FileName,
					Arguments = appStartInfo.Arguments,
					WindowStyle = ProcessWindowStyle.Normal,
					UseShellExecute = appStartInfo.RunApplictionUsingShell
				};

				// bool.Parse accepts "true" or "false" in any case and throws FormatException for
				// other text; this runs before the try below. Redirection also needs
				// UseShellExecute false, otherwise Process.Start throws InvalidOperationException,
				// which the catch logs.
				if (!string.IsNullOrEmpty(appStartInfo.RedirectOuput))
				{
					newProcessStartInfo.RedirectStandardOutput = bool.Parse(appStartInfo.RedirectOuput);
					newProcessStartInfo.RedirectStandardError = bool.Parse(appStartInfo.RedirectOuput);
				}

				try
				{
					// The Process is kept in RunningProcesses and disposed when the application
					// is closed.
					Process newProcess = Process.Start(newProcessStartInfo);
					{
						// If Process.Start returns null or the ID is already recorded, the
						// resulting exception is caught and logged below.
						lock("RunningProcesses")
						{
							RunningProcesses.Add(newProcess.Id, new RunningProcess(appStartInfo, newProcess));
						}

						if (!string.IsNullOrEmpty(appStartInfo.RedirectOuput))
						{
							// Standard error is drained asynchronously while standard output is
							// read to the end. ReadToEnd blocks the calling thread until the
							// process closes its output.
							newProcess.BeginErrorReadLine();

							using (StreamReader reader = newProcess.StandardOutput)
							{
								string response = reader.ReadToEnd();

								if (response.Length == 0)
								{
									response = "No Response!";
								}

								// lets format the output

								var SCAN_INITIALIZED = "Initiated checking with server Succesfully".ToLower();
								var CONNECT_PC_TO_INTERNET = "Error while Initiating checking with server".ToLower();
								var SCAN_SUCCESSFUL = "Connection Test was Successful".ToLower();
								var SCAN_FAILURE = "Failed".ToLower();

								// Matching is case-insensitive. Output containing "Failed", for
								// example, shows the ID_Connect_PC_To_Internet translation, and
								// output that matches no phrase is shown as received.
								if (response.ToLower().Contains(SCAN_INITIALIZED) || response.ToLower().Contains(SCAN_SUCCESSFUL))
								{
									response = GetTranslation("ID_Scan_Successful");
								}
								else if (response.ToLower().Contains(CONNECT_PC_TO_INTERNET) || response.ToLower().Contains(SCAN_FAILURE))
								{
									response = GetTranslation("ID_Connect_PC_To_Internet");
								}
								else if (response.ToLower().Contains(SCAN_SUCCESSFUL))
								{
									response = GetTranslation("ID_Network_Check_Successful");
								}

								System.Windows.Forms.MessageBox.Show(response, "ObtaTo", MessageBoxButtons.OK, MessageBoxIcon.Information);
							}
						}
					}
                }
				catch(Exception ex)
				{
					// A launch that throws is logged with the file name, and the controlling form
					// is re-shown so it is not left hidden.
					string filename = string.Empty;

					try
					{
						filename = appStartInfo.FileName;
					}
					catch {}

					EventLogger.WriteEvent_Error(filename, ex);

					if (appStartInfo.HideGuiControls)
					{
						((FormGUIControl)FormConfigurable.MainControllingForm).EnableAndShow();
					}
				}
			}
		}

		public static void ShowRunningApplication(int processID)
		{
			try
			{
				ShowRunningApplication(RunningProcesses[processID]);
			}
			catch {}
		}

		public static void ShowRunningApplication(RunningProcess runningProcess)
		{
			try
			{
				// Targets the first process found under the first controlled name when one is
				// configured, otherwise the launched process.
				Process foundProcess = runningProcess.ApplicationStartInfo.ProcessesToControl.Count > 0 ? GetFirstProcessByName(runningProcess.ApplicationStartInfo.ProcessesToControl[0]) : runningProcess.Process;

				if (foundProcess != null)
				{
					SetForegroundWindow(foundProcess.MainWindowHandle);
				}
			}
			catch(Exception ex)
			{
				string fileName = string.Empty;

				try
				{
					fileName = runningProcess.ApplicationStartInfo.FileName;
				}
				catch {}

				EventLogger.WriteEvent_Error(fileName, ex);
			}
		}

		/// <summary>
		/// Stops any earlier timer, then fires Elapsed every 5000 ms on a thread-pool thread, so
		/// cleanup runs alongside UI-thread callers.
		/// </summary>
		public static void Start()
		{
			if (timer != null)
			{
				try
				{
					timer.Stop();
				}
				catch {}
			}

			timer = new System.Timers.Timer(5000);

			timer.Elapsed += new ElapsedEventHandler(UpdateRunningProcesses);
			timer.Start();
		}
		/// <summary>
		/// Maps Chinese culture codes to the zh-CHS or zh-CHT codes used in the translation file,
		/// for example "zh-SG" to "zh-CHS". Any other code, including null, is returned as given.
		/// </summary>
		public static string MapToResourceCulture(string cultureCode)
		{
			string resourceCulture=null;
			switch (cultureCode)
			{
				case "zh-CN":
				case "zh-SG":
					resourceCulture = "zh-CHS";
					break;
				case "zh-TW":
				case "zh-MO":
				case "zh-HK":
					resourceCulture = "zh-CHT";
					break;
				default:
					resourceCulture = cultureCode;
					break;
			}
			return resourceCulture;
		}

        #endregion

        #region Private Methods

		/// <summary>
		/// Could lead to a memory leak so caller should use Dispose method if not going to use the process.
		/// </summary>
		private static Process GetFirstProcessByName(string processName)
		{
			// Returns the first element from GetProcessesByName, or null when no process has that
			// name.
			Process returnValue = null;

			Process[] processes = Process.GetProcessesByName(processName);

			if (processes.GetLength(0) > 0)
			{
				returnValue = processes[0];
			}

			return returnValue;
		}

		private static void UpdateRunningProcesses(object source, System.Timers.ElapsedEventArgs e)
		{
			CheckAndCleanRunningProcesses();
		}
        #endregion

        #region Private Class Variables

		private static System.Timers.Timer timer;
		private static Form zz_MainForm;
		private static Dictionary<int,RunningProcess> zz_RunningProcesses;

        #endregion

		private static string LABEL_MISSING_FORMAT_YELLOW = "{0}";

		/// <summary>
		/// Win32 call that ShowRunningApplication uses to bring a window to the front.
		/// </summary>
		[DllImport("user32.dll")]
		private static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
