/*
 * Reads, edits, writes and runs encrypted deployment packages. Each package is a zip archive
 * holding a PowerShell task script (task.ps1), an XML property list (PackageProperties.xml) and
 * payload files, stored either as a password-protected AES zip or as a zip passed through
 * Encryptor. An instance keeps one archive in _zip: Open or New comes first, edit members change
 * it in memory, and Save writes, encrypts and reopens it. StartTask hands the script to
 * PackageTask with the package path and key preset as PowerShell variables. The static _key, set
 * by each constructor, is shared by all instances and by the static build, extract and copy
 * helpers.
 */
using Ionic.Crc;
using Ionic.Zip;
using Ionic.Zlib;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;


namespace Rentadex.PackageEngine
{
    /// <summary>
    /// Disposing releases only the archive held in _zip. The runspace owned by PackageTask and any
    /// decrypted temp file are left alone by Dispose, so Close is the member that removes the temp
    /// file.
    /// </summary>
    public class PackageEngine : IPackageEngine, IDisposable
    {
        #region Import

        /// <summary>
        /// Zero is the Remote Desktop Services handle for the local server, which
        /// MessageBoxToInteractiveUser passes to WTSSendMessage.
        /// </summary>
        private static IntPtr WTS_CURRENT_SERVER_HANDLE = IntPtr.Zero;

        #endregion

        #region Private fileds
        /// <summary>
        /// The trailing backslash matters because ExecuteFolder concatenates without a separator,
        /// giving C:\RentadexDsClient\ExecuteFiles.
        /// </summary>
        private static string _rootFolder = "C:\\RentadexDsClient\\";
        private static string _executeFolder = "ExecuteFiles";
        /// <summary>
        /// Read once when the type is initialized; a null or empty setting makes LogName fall back
        /// to its built-in name.
        /// </summary>
        private static string _logName = System.Configuration.ConfigurationManager.AppSettings["LogName"];
        /// <summary>
        /// Current package properties. New, ExtractPropertyList and the PackageProperties setter
        /// replace the whole list, and Save serializes it into PackageProperties.xml.
        /// </summary>
        private PropertyList _propertyList;
        /// <summary>
        /// Path of the package last opened or saved. It is empty after New or Close, and it is the
        /// path StartTask passes to the script; New saves to it first when it is non-empty.
        /// </summary>
        private string _packageFilePathName;

        /// <summary>
        /// Reserved entry names. PackageEntries hides them, LoadTask and ExtractPropertyList read
        /// them, and ExtractPackage deletes their extracted copies.
        /// </summary>
        private const string _taskFileName = "task.ps1";
        private const string _packagePropertiesFileName = "PackageProperties.xml";
        /// <summary>
        /// Archive being edited. Open recreates it after each Save, and in Save's AES branch it is
        /// briefly null between disposal and reconstruction.
        /// </summary>
        private ZipFile _zip;
        /// <summary>
        /// Temp file holding the decrypted archive that _zip reads from when the package was not a
        /// plain zip. Close and the next Open delete it.
        /// </summary>
        private string _decryptedFileName;
        private Runspace _runSpace;

        /// <summary>
        /// Dictionary to be used when reading the Package file Properties
        /// </summary>
        private static Dictionary<string, PackageType> _packageTypeDictionary = new Dictionary<string, PackageType>
        {
            { cstrPackageTypeDM, PackageType.DeviceManagement },
            { cstrPackageTypeInstall, PackageType.Install },
            { cstrPackageTypeFiles, PackageType.Files },
            { cstrPackageTypeDMInstall, PackageType.DMInstall }
        };
        /// <summary>
        /// Dictionary to be used when reading the Package file Properties
        /// </summary>
        private static Dictionary<string, PackageExecutionType> _packageExecutionTypeDictionary = new Dictionary<string, PackageExecutionType>
        {
            { cstrExecutionTypeExecute, PackageExecutionType.Execute },
            { cstrExecutionTypeSchedule, PackageExecutionType.Schedule }
        };
        /// <summary>
        /// Dictionary to be used when reading the Package file Properties
        /// </summary>
        private static Dictionary<string, bool> _packageInteractiveDictionary = new Dictionary<string, bool>
        {
            { "True", true },
            { "False", false }
        };

        /// <summary>
        /// Property names and values as stored in PackageProperties.xml. The value constants are
        /// also the keys of the lookup dictionaries, so a stored value outside them throws
        /// KeyNotFoundException when the properties are applied.
        /// </summary>
        private const string cstrPackageType = "PackageType";
        private const string cstrPackageTypeDM = "DeviceManagement";
        private const string cstrPackageTypeInstall = "Install";
        private const string cstrPackageTypeFiles = "Files";
        private const string cstrPackageTypeDMInstall = "DMInstall";
        private const string cstrExecutionType = "ExecutionType";
        private const string cstrExecutionTypeExecute = "Execute";
        private const string cstrExecutionTypeSchedule = "Schedule";
        private const string cstrInteractive = "Interactive";
        /// <summary>
        /// Static, so the most recently constructed engine decides the key used by every instance
        /// and by the static create, extract and copy methods.
        /// </summary>
        private static string _key;
        /// <summary>
        /// True after New or after opening an Encryptor-wrapped package; false for a plain AES zip
        /// and after Close. Save chooses its write path from this flag.
        /// </summary>
        private bool _bNewFormat;
        /// <summary>
        /// Each notifier holds a single handler, and a Set call replaces the earlier one.
        /// </summary>
        private static InventoryFileNotifier _inventoryFileNotifier = new InventoryFileNotifier();
        private static CustomInventoryFileNotifier _customInventoryFileNotifier = new CustomInventoryFileNotifier();
        private static LaunchProcessNotifier _launchProcessNotifier = new LaunchProcessNotifier();
        #endregion

        #region Public properties
        /// <summary>
        /// Root folder for files to execute
        /// </summary>
        public static string RootFolder
        {
            get
            {
                return _rootFolder;
            }
        }
        /// <summary>
        /// Folder in which the package files are extracted and executed
        /// </summary>
        public static string ExecuteFolder
        {
            get
            {
                // Plain concatenation of the two fields; there is no separator between them other
                // than the one ending _rootFolder.
                return _rootFolder + _executeFolder;
            }
        }

        /// <summary>
        /// Log Name to be stored in the event log
        /// </summary>
        public static string LogName
        {
            get
            {
                // An empty configured value is treated the same as a missing one.
                if (string.IsNullOrEmpty(_logName))
                {
                    return "RentadexAgetn";
                }
                else
                {
                    return _logName;
                }
            }
        }
        /// <summary>
        /// PackageType
        /// </summary>
        public PackageType PackageType { get; set; }
        /// <summary>
        /// ExecutionType
        /// </summary>
        public PackageExecutionType ExecutionType { get; set; }

        /// <summary>
        /// Silent is the starting mode, so StartTask recreates the runspace on every run unless the
        /// mode is changed.
        /// </summary>
        private PackageEngineMode _packageEngineMode = PackageEngineMode.Silent;
        /// <summary>
        /// Package Engine Debug / Silent mode
        /// </summary>
        public PackageEngineMode PackageEngineMode
        {
            get
            {
                return _packageEngineMode;
            }
            set
            {
                // The mode is pushed to PackageTask as well, so the script side and the engine
                // report errors in the same mode.
                PackageTask.PackageEngineMode = value;
                _packageEngineMode = value;
            }
        }
        /// <summary>
        /// Interactive mode for DM Commands
        /// </summary>
        public bool PackageInteractive { get; set; }
        /// <summary>
        /// Package file name Property list
        /// </summary>
        public PropertyList PropertyList
        {
            get
            {
                return _propertyList;
            }
        }
        /// <summary>
        /// Task of the package
        /// </summary>
        public PackageTask PackageTask { get; }
        #endregion
        /// <summary>
        /// An empty key selects the built-in package password. The defaults are three properties:
        /// DeviceManagement type, Execute execution type and non-interactive. Any failure,
        /// including a runspace failure that the inner block rethrows, ends in the outer catch.
        /// That catch logs the failure and falls back to the built-in password without rethrowing,
        /// so the instance can exist with PackageTask or _runSpace left null.
        /// </summary>
        public PackageEngine(string CredKey)
        {
            try
            {
                if (string.IsNullOrEmpty(CredKey))
                {
                    EngineEventLog.LogInfo("Using hardcoded package password.");
                    _key = "<package-password>";
                }
                else
                {
                    EngineEventLog.LogInfo("Password read from the Credential Manager.");
                    _key = CredKey;
                }
                _zip = new ZipFile(Encoding.UTF8);
                _propertyList = new PropertyList();
                _propertyList.AddProperty(new Property(cstrPackageType, "String", cstrPackageTypeDM));
                _propertyList.AddProperty(new Property(cstrExecutionType, "String", cstrExecutionTypeExecute, "", "", "", "", "", "", "", "", "", ""));
                _propertyList.AddProperty(new Property(cstrInteractive, "String", "False"));
                try
                {
                    // If creating the task or reading its runspace fails, the error is reported
                    // here and rethrown to the outer catch.
                    PackageTask = new PackageTask();
                    _runSpace = PackageTask.Runspace;
                }
                catch (Exception ex)
                {
                    ErrorHandler.HandleError(" Failed to Create RunSpace, " + ex.Message + " , Source: " + ex.Source + " , Trace: " + ex.StackTrace, _packageEngineMode);
                    throw;
                }
                // Throws when _runSpace is null; the outer catch then handles that throw.
                EngineEventLog.LogInfo(string.Format(CultureInfo.InvariantCulture, "Powershell Version: {0}", _runSpace.Version.ToString()));
                EngineEventLog.LogInfo("Created PackageEngine Successfully");
            }
            catch (Exception ex)
            {
                // Whatever key was chosen above is replaced by the built-in password on any
                // failure.
                _key = "<package-password>";
                EngineEventLog.LogError("PackageEngine::" + ex.ToString());
            }
        }
        #region Public Methods
        /// <summary>
        /// Creates a new package
        /// </summary>
        /// <returns>If success, returns True, otherwise False</returns>
        public bool New()
        {
            // Unsaved work on the current path is written first. Save's result is ignored, so a
            // failed save does not stop New from discarding the archive.
            if (_packageFilePathName != null && _packageFilePathName.Length > 0)
            {
                Save(_packageFilePathName);
            }
            _packageFilePathName = "";
            _zip = new ZipFile(Encoding.UTF8);
            _propertyList = new PropertyList();
            _propertyList.AddProperty(new Property(cstrPackageType, "String", cstrPackageTypeDM));
            _propertyList.AddProperty(new Property(cstrExecutionType, "String", cstrExecutionTypeExecute, "", "", "", "", "", "", "", "", "", ""));
            _propertyList.AddProperty(new Property(cstrInteractive, "String", "False"));
            // Only the property list is reset here; the PackageType, ExecutionType and
            // PackageInteractive properties keep their earlier values.
            PackageTask.TaskContent = "";
            // Marks the archive as held only in memory, so Save writes it straight into a temp zip
            // before encrypting.
            _bNewFormat = true;
            return true;
        }
        /// <summary>
        /// Closes the package file
        /// </summary>
        /// <returns>If success, returns True, otherwise False</returns>
        public bool Close()
        {
            // Leaves the engine with an empty archive and no path. The finally step removes the
            // decrypted temp file even if disposal throws. _decryptedFileName keeps its old value,
            // so later deletes check whether the file exists first.
            try
            {
                _packageFilePathName = "";
                _zip.Dispose();
                GC.ReRegisterForFinalize(_zip);
                _zip = new ZipFile(Encoding.UTF8);
                PackageTask.TaskContent = "";
                _bNewFormat = false;
                return true;
            }
            finally
            {
                if (!string.IsNullOrEmpty(_decryptedFileName))
                {
                    if (File.Exists(_decryptedFileName))
                    {
                        File.Delete(_decryptedFileName);
                    }
                }
            }

        }
        /// <summary>
        /// Opens a specified package file
        /// </summary>
        /// <param name="packageFilePathName">Package File Name</param>
        /// <returns>If success, returns True, otherwise returns False</returns>
        public bool Open(string packageFilePathName)
        {
            // The path is recorded before anything can fail, so after a failed open it still names
            // the file that was tried.
            _packageFilePathName = packageFilePathName;
            try
            {
                // A null key shows an error box and returns false without touching the current
                // archive.
                if (_key != null)
                {
                    if (_zip != null)
                    {
                        // The previous archive and its decrypted temp file are released before the
                        // new one is opened.
                        _zip.Dispose();
                    }
                    if (!string.IsNullOrEmpty(_decryptedFileName) && File.Exists(_decryptedFileName))
                    {
                        File.Delete(_decryptedFileName);
                    }
                    // A file that is already a zip is read directly, with the key as its AES-256
                    // password. Anything else is taken as an Encryptor-wrapped zip: it is
                    // decrypted to a temp file and read without a password. The flag set in each
                    // branch chooses Save's write path.
                    if (ZipFile.IsZipFile(_packageFilePathName))
                    {
                        _zip = new ZipFile(Encoding.UTF8);
                        _zip.Password = _key;
                        // Encryption is set so that entries Save writes back in place are AES-256
                        // with the same password.
                        _zip.Encryption = EncryptionAlgorithm.WinZipAes256;
                        _zip.Initialize(_packageFilePathName);
                        _bNewFormat = false;
                    }
                    else
                    {
                        _bNewFormat = true;
                        _zip = new ZipFile(Encoding.UTF8);
                        Encryptor e = new Encryptor(_key);
                        // Only the latest decrypted temp file is tracked. Opening again deletes
                        // the earlier file before the name is replaced.
                        _decryptedFileName = Path.GetTempFileName();
                        e.Decrypt(_packageFilePathName, _decryptedFileName);
                        // _zip reads entry data from this temp file, so it has to stay on disk
                        // until the archive is replaced or closed.
                        _zip.Initialize(_decryptedFileName);
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show("Failed to open Package file, password missmatch, Kindly repair or re-install the application.", "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                    return false;
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message + ", Source: " + ex.Source + ", Trace: " + ex.StackTrace;
                // Replace is case-sensitive, so only lowercase "zip" becomes "package":
                // "ZipException: bad zip" turns into "ZipException: bad package".
                message = message.Replace("zip", "package");
                ErrorHandler.HandleError("Failed to open package File, Error: " + message, _packageEngineMode);
                return false;
            }
            // Loading the task and then the properties decides the result, so an archive lacking
            // task.ps1 or PackageProperties.xml opens but returns false.
            return LoadTask();
        }

        /// <summary>
        /// Saves a specified package file 
        /// </summary>
        /// <param name="packageFilePathName">Package File Name</param>
        /// <returns>If success, returns True, otherwise returns False</returns>
        public bool Save(string packageFilePathName)
        {
            // Writes the property list and task script into _zip and produces a plain temp zip. It
            // then encrypts that zip with Encryptor into packageFilePathName and reopens the
            // result. Any exception is reported and returns false.
            MemoryStream ms = new System.IO.MemoryStream();
            try
            {
                _packageFilePathName = packageFilePathName;
                string strPropertyList = null;
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(PropertyList));
                using (XmlTextWriter xmlTextWriter = new XmlTextWriter(ms, System.Text.Encoding.UTF8))
                {
                    xmlSerializer.Serialize(xmlTextWriter, _propertyList);
                    strPropertyList = UTF8ByteArrayToString(((MemoryStream)xmlTextWriter.BaseStream).ToArray());
                    // The writer emits the UTF-8 byte-order mark and GetString keeps it as U+FEFF,
                    // so Substring(1) drops exactly that first character; a 100-character result
                    // becomes 99.
                    string validXml = strPropertyList.Substring(1, strPropertyList.Length - 1);
                    _zip.UpdateEntry(_packagePropertiesFileName, validXml, System.Text.Encoding.UTF8);
                    _zip.UpdateEntry(_taskFileName, PackageTask.TaskContent, System.Text.Encoding.UTF8);

                    string tempZipFile = "";

                    // A package opened as a plain AES zip has password-protected entries. Its
                    // archive is first saved back to the original file, extracted with the
                    // password into %TEMP%\DsTemp and rezipped without a password. The other
                    // branch already holds entries without a password.
                    if (!_bNewFormat)
                    {
                        // A leftover DsTemp folder is deleted first, so files from an earlier save
                        // cannot end up in the rebuilt archive.
                        string tempPath = System.IO.Path.GetTempPath() + "\\DsTemp";

                        if (Directory.Exists(tempPath))
                        {
                            Directory.Delete(tempPath, true);
                        }

                        Directory.CreateDirectory(tempPath);

                        // Name is the path _zip was read from. Save() without arguments rewrites
                        // that file in place, here the original package.
                        string existingZipFile = _zip.Name;
                        _zip.UseZip64WhenSaving = Zip64Option.AsNecessary;

                        _zip.Save();
                        // The archive has to be closed before the same file is opened again below
                        // for extraction.
                        _zip.Dispose();
                        _zip = null;

                        using (ZipFile existingZip = new ZipFile(Encoding.UTF8))
                        {
                            existingZip.Password = _key;
                            existingZip.Encryption = EncryptionAlgorithm.WinZipAes256;
                            existingZip.ExtractExistingFile = ExtractExistingFileAction.OverwriteSilently;
                            // This reader uses the same password, so the AES entries extract as
                            // plain files.
                            existingZip.Initialize(existingZipFile);
                            existingZip.ExtractAll(tempPath, ExtractExistingFileAction.OverwriteSilently);
                        }

                        tempZipFile = System.IO.Path.GetTempFileName();
                        _zip = new ZipFile(Encoding.UTF8);
                        // With no archive path, the extracted files land at the archive root under
                        // the names they had in the package.
                        _zip.AddDirectory(tempPath);
                        _zip.UseZip64WhenSaving = Zip64Option.AsNecessary;
                        _zip.Save(tempZipFile);

                        Directory.Delete(tempPath, true);
                    }
                    else
                    {
                        tempZipFile = System.IO.Path.GetTempFileName();
                        _zip.UseZip64WhenSaving = Zip64Option.AsNecessary;
                        _zip.Save(tempZipFile);
                    }
                    // The target is removed before encryption, retrying while another process
                    // holds it.
                    if (File.Exists(packageFilePathName))
                    {
                        DeleteFileWithRetry(packageFilePathName);
                    }
                    Encryptor e = new Encryptor(_key);
                    e.Encrypt(tempZipFile, packageFilePathName);
                    // Only the encrypted file remains; the plain temp zip is deleted.
                    File.Delete(tempZipFile);
                    // Reopening moves _zip onto the freshly written file, refreshes the task and
                    // properties and sets the format flag for the next save. Its own result is not
                    // checked, and Save still returns true.
                    Open(packageFilePathName);
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message + ", Source: " + ex.Source + ", Trace: " + ex.StackTrace;
                message = message.Replace("zip", "package");
                ErrorHandler.HandleError("Failed to save package File: " + _packageFilePathName + ", Error: " + message, _packageEngineMode);
                return false;
            }
            finally
            {
                if (ms != null)
                {
                    // The XmlTextWriter already closed ms when it was disposed; disposing a
                    // MemoryStream again has no further effect.
                    ms.Dispose();
                }
            }
            return true;
        }

        /// <summary>
        /// Makes up to three delete attempts. After each failure it logs through WMI which
        /// processes hold the file, and the third failure is reported in Silent mode. It does not
        /// rethrow, so callers continue even if the file is still present.
        /// </summary>
        private static void DeleteFileWithRetry(string packageFilePathName)
        {
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    File.Delete(packageFilePathName);
                    break;
                }
                catch (Exception ex)
                {
                    if (i == 2)
                    {
                        ErrorHandler.HandleError("Error Deleting File, Error: " + ex.Message, PackageEngineMode.Silent);
                    }
                    WhoHasThisFileOpen(packageFilePathName);
                }
                // Reached only after a failed attempt, because a successful delete breaks out
                // before the 100 ms pause.
                System.Threading.Thread.Sleep(100 * 1);
            }
        }

        /// <summary>
        /// Package task
        /// </summary>
        public string Task
        {
            get
            {
                return PackageTask.TaskContent;
            }
            // The script is written into the archive at once, so PackageEntries and a later Save
            // see it without reloading. On failure the error is reported, but TaskContent keeps
            // the new value.
            set
            {
                PackageTask.TaskContent = value;
                try
                {
                    _zip.UpdateEntry(_taskFileName, PackageTask.TaskContent, System.Text.Encoding.UTF8);
                }
                catch (Exception ex)
                {
                    string message = ex.Message + ", Source: " + ex.Source + ", Trace: " + ex.StackTrace;
                    message = message.Replace("zip", "package");
                    ErrorHandler.HandleError("Failed to update package File, Error: " + message, _packageEngineMode);
                }
            }
        }

        /// <summary>
        /// Add a file to the package
        /// </summary>
        /// <param name="files">collection of files</param>
        /// <returns>True if success, otherwise returns False</returns>
        public bool AddFiles(Collection<string> files)
        {
            try
            {
                _zip.AddFiles(files, false, "");
            }
            catch (Exception ex)
            {
                string message = ex.Message + ", Source: " + ex.Source + ", Trace: " + ex.StackTrace;
                message = message.Replace("zip", "package");
                ErrorHandler.HandleError("Failed to add files to package File, Error: " + message, _packageEngineMode);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Add a file to the package
        /// </summary>
        /// <param name="files">collection of files</param>
        /// <param name="preserveDirHierarchy">Preserve directory hierarchy</param>
        /// <param name="dirPathInArchive">Directory path in archive</param>
        /// <returns>True if success, otherwise returns False</returns>
        public bool AddFiles(Collection<string> files, bool preserveDirHierarchy, string dirPathInArchive)
        {
            try
            {
                // Both placement options are passed straight to the library, which derives each
                // entry's folder from them.
                _zip.AddFiles(files, preserveDirHierarchy, dirPathInArchive);
            }
            catch (Exception ex)
            {
                string message = ex.Message + ", Source: " + ex.Source + ", Trace: " + ex.StackTrace;
                message = message.Replace("zip", "package");
                ErrorHandler.HandleError("Failed to add files to package File, Error: " + message, _packageEngineMode);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Add a folder to the package
        /// </summary>
        /// <param name="folder">Folder name</param>
        /// <returns>True if success, otherwise returns False</returns>
        public bool AddFolder(string folder)
        {
            try
            {
                // The folder's contents go to the archive root; the overload below places them
                // under dirPathInArchive.
                _zip.AddDirectory(folder);
            }
            catch (Exception ex)
            {
                string message = ex.Message + ", Source: " + ex.Source + ", Trace: " + ex.StackTrace;
                message = message.Replace("zip", "package");
                ErrorHandler.HandleError("Failed to add folder to package File, Error: " + message, _packageEngineMode);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Add a folder to the package
        /// </summary>
        /// <param name="folder">Folder name</param>
        /// <returns>True if success, otherwise returns False</returns>
        public bool AddFolder(string folder, string dirPathInArchive)
        {
            try
            {
                _zip.AddDirectory(folder, dirPathInArchive);
            }
            catch (Exception ex)
            {
                string message = ex.Message + ", Source: " + ex.Source + ", Trace: " + ex.StackTrace;
                message = message.Replace("zip", "package");
                ErrorHandler.HandleError("Failed to add folder to package File, Error: " + message, _packageEngineMode);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Delete files from the package
        /// </summary>
        /// <param name="files">collection of files</param>
        /// <returns>True if success, otherwise returns False</returns>
        public bool DeleteFiles(Collection<string> files)
        {
            try
            {
                // Entries are matched by their exact archive names, the same names PackageEntries
                // lists.
                _zip.RemoveEntries(files);
            }
            catch (Exception ex)
            {
                string message = ex.Message + ", Source: " + ex.Source + ", Trace: " + ex.StackTrace;
                message = message.Replace("zip", "package");
                ErrorHandler.HandleError("Failed to remove entries from package File, Error: " + message, _packageEngineMode);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Delete folder from the package
        /// </summary>
        /// <param name="folder">Folder Name</param>
        /// <returns>True if success, otherwise returns False</returns>
        public bool DeleteFolder(string folder)
        {
            try
            {
                // Removes only the single entry with this exact name, so entries inside a folder
                // stay. RemovePackageItem instead removes by prefix.
                _zip.RemoveEntry(folder);
            }
            catch (Exception ex)
            {
                string message = ex.Message + ", Source: " + ex.Source + ", Trace: " + ex.StackTrace;
                message = message.Replace("zip", "package");
                ErrorHandler.HandleError("Failed to remove entry from package, Error: " + message, _packageEngineMode);
                return false;
            }
            return true;

        }
        /// <summary>
        /// Execute the package task
        /// </summary>
        /// <param name="invoker">Object invoking the task, e.g the calling form</param>
        /// <returns>True if success, otherwise returns False</returns>
        public bool StartTask(System.Windows.Threading.DispatcherObject invoker)
        {
            try
            {
                // Silent runs always start from a fresh runspace, so each run begins without
                // variables from an earlier one. In other modes the existing runspace and its
                // state are reused.
                if (_packageEngineMode == PackageEngineMode.Silent)
                {
                    try
                    {
                        PackageTask.ResetRunspace();
                        _runSpace = PackageTask.Runspace;
                    }
                    catch (Exception ex)
                    {
                        ErrorHandler.HandleError(" Failed to Create RunSpace, " + ex.Message + " , Source: " + ex.Source + " , Trace: " + ex.StackTrace, _packageEngineMode);
                        throw;
                    }
                }
                if (_runSpace != null)
                {
                    // The script receives the package path and key as single-quoted PowerShell
                    // strings. For example, the path C:\Pkgs\it's.pkg becomes
                    // [string]$NGDMPackageEditorPackage = 'C:\Pkgs\it''s.pkg'.
                    string variableDeclartion = "[string]$NGDMPackageEditorPackage = '";
                    variableDeclartion += EscapePowerShellLiteral(_packageFilePathName);
                    variableDeclartion += "' \r\n";
                    string tempkey = "$NGDMPackageKey = '" + EscapePowerShellLiteral(_key) + "' \r\n";
                    variableDeclartion += tempkey;

                    // The declarations run in the same runspace that PackageTask.Start uses, so
                    // the task script can read both variables.
                    RunspaceInvoke r = new RunspaceInvoke(_runSpace);

                    r.Invoke(variableDeclartion);

                    return PackageTask.Start(invoker);
                }
                else
                {
                    // A null runspace, for example after construction failed, yields false without
                    // running anything.
                    return false;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError("Error Starting package script, Error: " + ex.Message + ", Source: " + ex.Source + " , Trace: " + ex.StackTrace, _packageEngineMode);
                return false;
            }
        }

        /// <summary>
        /// PowerShell accepts the ASCII apostrophe and the curly single quotes U+2018 to U+201B as
        /// quote marks, and inside a single-quoted string a doubled quote stands for one. Each
        /// match is therefore doubled through $0$0: a'b becomes a''b. Null passes through and then
        /// concatenates as empty.
        /// </summary>
        private static string EscapePowerShellLiteral(string value)
        {
            return value == null ? null : Regex.Replace(value, "['\u2018\u2019\u201A\u201B]", "$0$0");
        }

        /// <summary>
        /// Stops the execution of the package task
        /// </summary>
        public bool StopTask()
        {
            try
            {
                // The result is always true; a failure to stop is only reported.
                PackageTask.Stop();
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError("Error stopping package script, Error: " + ex.Message + ", Source: " + ex.Source + " , Trace: " + ex.StackTrace, _packageEngineMode);
            }
            return true;
        }
        /// <summary>
        /// Making sure that the code compiles
        /// </summary>
        public int CurrentTaskLine
        {
            get
            {
                // Every read throws NotSupportedException, so callers must not use this property.
                throw new NotSupportedException();
            }
        }
        /// <summary>
        /// Making sure that the code compiles
        /// </summary>
        public bool SetBreakpoint(int line)
        {
            // Every call throws NotSupportedException; the engine has no breakpoint support.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Entries in the package
        /// </summary>
        public PackageItems PackageEntries
        {
            get
            {
                // Built fresh on each read from the archive's sorted entries. It leaves out
                // task.ps1 and PackageProperties.xml, so callers see only payload files and
                // folders; with no archive the result is empty.
                PackageItems packageEntries = new PackageItems();

                if (_zip != null)
                {
                    foreach (ZipEntry entry in _zip.EntriesSorted)
                    {
                        PackageEntry packageEntry = new PackageEntry();
                        if ((entry.FileName != _taskFileName) && (entry.FileName != _packagePropertiesFileName))
                        {
                            packageEntry.Name = entry.FileName;
                            packageEntry.IsDirectory = entry.IsDirectory;
                            packageEntries.EntryList.Add(packageEntry);
                            packageEntries.EntryMap.Add(entry.FileName, packageEntry);
                        }
                    }
                }
                return packageEntries;
            }
        }

        /// <summary>
        /// Package Properties
        /// </summary>
        public string PackageProperties
        {
            get
            {
                // Uses the same serialization as Save and returns the XML without its leading
                // byte-order mark.
                string strPackageProperties = "";
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(PropertyList));

                    using (XmlTextWriter xmlTextWriter = new XmlTextWriter(ms, System.Text.Encoding.UTF8))
                    {
                        xmlSerializer.Serialize(xmlTextWriter, _propertyList);
                        strPackageProperties = UTF8ByteArrayToString(((MemoryStream)xmlTextWriter.BaseStream).ToArray());
                        return strPackageProperties.Substring(1, strPackageProperties.Length - 1);
                    }
                }
            }

            set
            {
                // Replaces the property list from XML and applies the three known properties;
                // other property names are kept in the list but ignored here. An unknown value,
                // such as PackageType "Foo", throws KeyNotFoundException from the lookup. The
                // archive itself changes only on the next Save.
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(PropertyList));
                using (MemoryStream ms = new MemoryStream(StringToUTF8ByteArray(value)))
                {
                    _propertyList = new PropertyList();
                    _propertyList = (PropertyList)xmlSerializer.Deserialize(ms);
                    foreach (Property property in _propertyList.Properties)
                    {
                        switch (property.Name)
                        {
                            case cstrPackageType:
                                this.PackageType = _packageTypeDictionary[property.Value];
                                break;
                            case cstrExecutionType:
                                ExecutionType = _packageExecutionTypeDictionary[property.Value];
                                break;
                            case cstrInteractive:
                                PackageInteractive = _packageInteractiveDictionary[property.Value];
                                break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Get the PSObject for a variable retuned by GetVariable
        /// </summary>
        public PSObject GetVariable(string variable)
        {
            // Delegates to PackageTask, so the variable is read from the runspace the task uses.
            return PackageTask.GetVariable(variable);
        }
        /// <summary>
        /// Removes Files and Folders from the package
        /// </summary>
        /// <param name="packageItem">Package Item name</param>
        public void RemovePackageItem(string packageItem)
        {
            // Removes every entry whose name starts with packageItem, compared ordinally and
            // case-sensitively. "docs/" removes "docs/" and "docs/a.txt", while "doc" would also
            // remove "document.txt". Matches are collected first because removing entries while
            // enumerating the archive would change the collection during the loop.
            if (_zip != null)
            {
                List<ZipEntry> removeItems = new List<ZipEntry>();
                foreach (ZipEntry packageEntry in _zip)
                {
                    if (packageEntry.FileName.StartsWith(packageItem, StringComparison.Ordinal))
                    {
                        removeItems.Add(packageEntry);
                    }
                }
                foreach (var item in removeItems)
                {
                    _zip.RemoveEntry(item);
                }
            }
        }

        /// <summary>
        /// List of variable that to be monitored
        /// </summary>
        public Collection<PSObject> Variables
        {
            get
            {
                return PackageTask.Variables;
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Reads task.ps1 into PackageTask, then the properties. Any failure is reported and gives
        /// false, including a missing task entry or an unknown property value thrown by
        /// ExtractPropertyList.
        /// </summary>
        private bool LoadTask()
        {
            try
            {
                ZipEntry scriptEntry = _zip[_taskFileName];
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                {
                    scriptEntry.Extract(ms);
                    // The text passes through GetStringFromMemoryStream, so line endings become
                    // Environment.NewLine and a final newline is added.
                    PackageTask.TaskContent = GetStringFromMemoryStream(ms);
                }
                return ExtractPropertyList();
            }
            catch (Exception ex)
            {
                string message = ex.Message + ", Source: " + ex.Source + ", Trace: " + ex.StackTrace;
                message = message.Replace("zip", "package");
                ErrorHandler.HandleError("Failed to load task from package, Error: " + message, _packageEngineMode);
                return false;
            }
        }

        /// <summary>
        /// Returns false and keeps the earlier property list when the archive lacks
        /// PackageProperties.xml. Otherwise it replaces the list and applies the known properties;
        /// lookup failures propagate to LoadTask's catch.
        /// </summary>
        private bool ExtractPropertyList()
        {
            ZipEntry packagePropertyEntry = _zip[_packagePropertiesFileName];
            if (packagePropertyEntry != null)
            {
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                {
                    packagePropertyEntry.Extract(ms);
                    // The string comes from StreamReader, which drops a byte-order mark, and is
                    // re-encoded without one before the serializer reads it.
                    string xmlProperties = GetStringFromMemoryStream(ms);
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(PropertyList));
                    using (MemoryStream msIn = new MemoryStream(StringToUTF8ByteArray(xmlProperties)))
                    {
                        _propertyList = (PropertyList)xmlSerializer.Deserialize(msIn);
                    }
                }
                foreach (Property property in _propertyList.Properties)
                {
                    switch (property.Name)
                    {
                        case cstrPackageType:
                            this.PackageType = _packageTypeDictionary[property.Value];
                            break;
                        case cstrExecutionType:
                            ExecutionType = _packageExecutionTypeDictionary[property.Value];
                            break;
                        case cstrInteractive:
                            PackageInteractive = _packageInteractiveDictionary[property.Value];
                            break;
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns a string from a memory Stream
        /// </summary>
        /// <param name="memoryStream">Memory Stream</param>
        /// <returns>String</returns>
        public static string GetStringFromMemoryStream(MemoryStream memoryStream)
        {
            // Null or empty input gives null rather than an empty string. The stream is rewound
            // and read line by line, each line followed by Environment.NewLine, so bytes for
            // "a\nb" give "a\r\nb\r\n" on Windows. Disposing the reader also closes the caller's
            // stream.
            string answer = string.Empty;

            if (memoryStream == null || memoryStream.Length == 0)
            {
                return null;
            }

            memoryStream.Flush();
            // Rewinding matters because Extract leaves the position at the end of the written
            // data.
            memoryStream.Position = 0;

            using (StreamReader sr = new StreamReader(memoryStream))
            {
                while (!sr.EndOfStream)
                {
                    answer += sr.ReadLine() + Environment.NewLine;
                }
            }
            return answer;
        }
        /// <summary>
        /// Converts a string to a Memory Stream
        /// </summary>
        /// <param name="input">string to be converted</param>
        /// <returns>MemoryStream</returns>
        public static MemoryStream GetMemoryStreamFromString(string input)
        {
            // Null or empty input gives null. Otherwise the text is written with StreamWriter's
            // default encoding, UTF-8 without a byte-order mark.
            if (string.IsNullOrEmpty(input))
            {
                return null;
            }
            else
            {
                MemoryStream ms = new MemoryStream();
                using (StreamWriter streamWriter = new StreamWriter(ms))
                {
                    streamWriter.Write(input);
                    streamWriter.Flush();
                }
                return ms;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Returns the application name of the PackageEngine client
        /// </summary>
        public static string ApplicationName
        {
            // Only the file name of the running executable is returned, without its folder.
            get { return Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName); }
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Create a package for Install packages
        /// </summary>
        /// <param name="installFile">Installation file</param>
        /// <param name="packageFilePathName">Full path name of the package file</param>
        /// <param name="errorString">Returns an error string if it encounters a problem</param>
        /// <returns>True if success, false if it fails</returns>
        public static bool CreateInstallPackage(string installFile, string packageFilePathName, out string errorString)
        {
            // Non-interactive by default, which makes the task pass silent-install switches.
            return InternalCreateInstallPackage(installFile, packageFilePathName, false, out errorString);


        }

        /// <summary>
        /// Create a package for Install packages
        /// </summary>
        /// <param name="installFile">Installation file</param>
        /// <param name="packageFilePathName">Full path name of the package file</param>
        /// <param name="interactive">Interative mode</param>
        /// <param name="errorString">Returns an error string if it encounters a problem</param>
        /// <returns>True if success, false if it fails</returns>
        public static bool CreateInstallPackage(string installFile, string packageFilePathName, bool interactive, out string errorString)
        {
            return InternalCreateInstallPackage(installFile, packageFilePathName, interactive, out errorString);
        }

        /// <summary>
        /// Builds an Install package in one pass. It writes a property list typed Install, a
        /// two-line task that extracts the payload to ExecuteFolder and runs the installer from
        /// there, and the installer itself at the archive root. The zip goes to a temp file, is
        /// encrypted with the shared static key into packageFilePathName, and the temp file is
        /// removed. errorString carries text only for the argument checks.
        /// </summary>
        private static bool InternalCreateInstallPackage(string installFile, string packageFilePathName, bool interactive, out string errorString)
        {
            if (string.IsNullOrEmpty(installFile))
            {
                errorString = " SourceFiles is null or empty";
                EngineEventLog.LogError(errorString);
                return false;
            }
            if (string.IsNullOrEmpty(packageFilePathName))
            {
                errorString = " packageFilePathName is null or empty";
                EngineEventLog.LogError(errorString);
                return false;
            }
            MemoryStream ms = new System.IO.MemoryStream();
            try
            {
                using (ZipFile zip = new ZipFile(Encoding.UTF8))
                {
                    string taskFile = _taskFileName;
                    string taskContent = "";

                    PropertyList propertyList = new PropertyList();
                    propertyList.AddProperty(new Property(cstrPackageType, "String", cstrPackageTypeInstall));
                    propertyList.AddProperty(new Property(cstrExecutionType, "String", cstrExecutionTypeExecute, "", "", "", "", "", "", "", "", "", ""));
                    propertyList.AddProperty(new Property(cstrInteractive, "String", "False"));
                    string strPropertyList = null;
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(PropertyList));
                    using (XmlTextWriter xmlTextWriter = new XmlTextWriter(ms, System.Text.Encoding.UTF8))
                    {
                        xmlSerializer.Serialize(xmlTextWriter, propertyList);
                        strPropertyList = UTF8ByteArrayToString(((MemoryStream)xmlTextWriter.BaseStream).ToArray());
                        string validXml = strPropertyList.Substring(1, strPropertyList.Length - 1);
                        zip.UpdateEntry(_packagePropertiesFileName, validXml, System.Text.Encoding.UTF8);
                        FileInfo fileInfo = new FileInfo(installFile);
                        // Example for "setup.msi", not interactive: Extract-Package
                        // 'C:\RentadexDsClient\ExecuteFiles' and then Execute
                        // 'C:\RentadexDsClient\ExecuteFiles\setup.msi' $true '/q'.
                        string extractCommand = "Extract-Package '" + ExecuteFolder + "' \r\n";
                        string executeCommand = "Execute '";
                        executeCommand = executeCommand + ExecuteFolder + "\\";
                        executeCommand += fileInfo.Name;
                        // Interactive packages pass $false as Execute's second argument and silent
                        // ones pass $true.
                        if (interactive)
                        {
                            executeCommand += "' $false";
                        }
                        else
                        {
                            executeCommand += "' $true";
                        }
                        string extension = fileInfo.Extension;
                        extension = extension.ToUpper(CultureInfo.InvariantCulture);
                        //try to intelligently handle the regular parameters required with the install process
                        if (!interactive)
                        {
                            // Silent switches are added only for .MSI ("/q") and .JAR ("-i
                            // silent"). The extension is compared in upper case, so setup.msi also
                            // matches, and other types such as .EXE get no arguments.
                            if (extension == ".MSI")
                            {
                                executeCommand += " '/q' ";
                            }
                            else if (extension == ".JAR")
                            {
                                executeCommand += " '-i silent' ";
                            }
                        }
                        executeCommand += "\r\n";
                        taskContent = extractCommand + executeCommand;
                        zip.UpdateEntry(taskFile, taskContent, System.Text.Encoding.UTF8);
                    }
                    string[] arrSourceFiles = new string[] { installFile };
                    // The installer is added without its folder, so once extracted it sits at
                    // ExecuteFolder\name, where the Execute line looks for it.
                    zip.AddFiles(arrSourceFiles, false, "");
                    string tempZipFile = System.IO.Path.GetTempFileName();
                    zip.UseZip64WhenSaving = Zip64Option.AsNecessary;
                    zip.Save(tempZipFile);
                    if (File.Exists(packageFilePathName))
                    {
                        DeleteFileWithRetry(packageFilePathName);
                    }
                    // Uses the static key left by the most recent constructor, so an engine
                    // instance has to exist before this runs.
                    Encryptor e = new Encryptor(_key);
                    e.Encrypt(tempZipFile, packageFilePathName);
                    File.Delete(tempZipFile);
                }
            }
            catch (Exception ex)
            {
                // On an exception errorString stays empty and the details go only to the error
                // handler.
                ErrorHandler.HandleError("Error creating install package, Error: " + ex.Message + ", Source: " + ex.Source + " , Trace: " + ex.StackTrace, PackageEngineMode.Silent);
                errorString = "";
                return false;
            }
            finally
            {
                if (ms != null)
                {
                    ms.Dispose();
                }
            }
            errorString = "";
            return true;
        }

        /// <summary>
        /// Create a package for File packages
        /// </summary>
        /// <param name="sourceFiles">Source files for file package</param> 
        /// <param name="packageFilePathName">Full path name of the package file</param>
        /// <param name="errorString">Returns an error string if it encounters a problem</param>
        /// <returns>True if success, false if it fails</returns>
        public static bool CreateFilePackage(string[] sourceFiles, string packageFilePathName, out string errorString)
        {
            // Follows the same build path as the install package, but the package is typed Files.
            // Its task only extracts the payload to ExecuteFolder, and that task line has no
            // trailing newline. Source files are added flat at the archive root.
            if (sourceFiles == null)
            {
                errorString = " SourceFiles is null";
                EngineEventLog.LogError(errorString);
                return false;
            }
            if (!sourceFiles.Any())
            {
                errorString = " sourceFiles count must be > 0";
                EngineEventLog.LogError(errorString);
                return false;
            }
            if (string.IsNullOrEmpty(packageFilePathName))
            {
                errorString = " packageFilePathName is null or empty";
                EngineEventLog.LogError(errorString);
                return false;
            }
            MemoryStream ms = new System.IO.MemoryStream();
            try
            {
                using (ZipFile zip = new ZipFile(Encoding.UTF8))
                {
                    string taskFile = _taskFileName;
                    string taskContent = "";

                    PropertyList propertyList = new PropertyList();
                    propertyList.AddProperty(new Property(cstrPackageType, "String", cstrPackageTypeFiles));
                    propertyList.AddProperty(new Property(cstrExecutionType, "String", cstrExecutionTypeExecute, "", "", "", "", "", "", "", "", "", ""));
                    propertyList.AddProperty(new Property(cstrInteractive, "String", "False"));
                    string strPropertyList = null;
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(PropertyList));
                    using (XmlTextWriter xmlTextWriter = new XmlTextWriter(ms, System.Text.Encoding.UTF8))
                    {
                        xmlSerializer.Serialize(xmlTextWriter, propertyList);
                        strPropertyList = UTF8ByteArrayToString(((MemoryStream)xmlTextWriter.BaseStream).ToArray());
                        string validXml = strPropertyList.Substring(1, strPropertyList.Length - 1);
                        zip.UpdateEntry(_packagePropertiesFileName, validXml, System.Text.Encoding.UTF8);
                        taskContent = "Extract-Package '" + ExecuteFolder + "'";
                        zip.UpdateEntry(taskFile, taskContent, System.Text.Encoding.UTF8);
                    }
                    // Folders in the source paths are dropped, so c:\a\x.txt and c:\b\y.txt both
                    // land at the archive root.
                    zip.AddFiles(sourceFiles, false, "");
                    string tempZipFile = System.IO.Path.GetTempFileName();
                    zip.UseZip64WhenSaving = Zip64Option.AsNecessary;
                    zip.Save(tempZipFile);
                    if (File.Exists(packageFilePathName))
                    {
                        DeleteFileWithRetry(packageFilePathName);
                    }
                    Encryptor e = new Encryptor(_key);
                    e.Encrypt(tempZipFile, packageFilePathName);
                    File.Delete(tempZipFile);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError("Error creating File Package, Error: " + ex.Message + ", Source: " + ex.Source + " , Trace: " + ex.StackTrace, PackageEngineMode.Silent);
                errorString = "";
                return false;
            }
            finally
            {
                if (ms != null)
                {
                    ms.Dispose();
                }
            }
            errorString = "";
            return true;
        }
        /// <summary>
        /// Convert a byte array to a string, do not use Unicode, use UTF8
        /// </summary>
        /// <param name="characters">Byte array to convert to string</param>
        /// <returns>String</returns>
        public static string UTF8ByteArrayToString(byte[] characters)
        {
            // new UTF8Encoding() keeps a leading byte-order mark as U+FEFF, which is why callers
            // drop the first character of serialized XML.
            UTF8Encoding encoding = new UTF8Encoding();
            string constructedString = encoding.GetString(characters);
            return (constructedString);
        }

        /// <summary>
        /// Convert a string to a byte array, do not use unicode, use UTF8
        /// </summary>
        /// <param name="value">string to convert to byte array</param>
        /// <returns>Byte array</returns>
        public static byte[] StringToUTF8ByteArray(string value)
        {
            // The result carries no byte-order mark, and a null value throws
            // ArgumentNullException.
            UTF8Encoding encoding = new UTF8Encoding();
            byte[] returnByteArray = encoding.GetBytes(value);
            return returnByteArray;
        }
        #endregion
        #region Private Members
        /// <summary>
        /// Only the archive is released; with disposing false nothing is done.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _zip.Dispose();
            }
        }
        #endregion
        #region Static Methods and Members
        /// <summary>
        /// Disposes the package
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Pack a string
        /// </summary>
        /// <param name="input">the string to be packed</param>
        /// <returns>the packed byte array</returns>
        public static byte[] PackString(string input)
        {
            // Zlib-compresses the string through the Ionic library; UnpackString is the inverse.
            return ZlibStream.CompressString(input);
        }

        /// <summary>
        /// unpack the packed byte[]
        /// </summary>
        public static string UnpackString(byte[] packedBuffer)
        {
            return ZlibStream.UncompressString(packedBuffer);
        }

        /// <summary>
        /// Translate byte[] to string
        /// </summary>
        /// <param name="data">xml or policy file data</param>
        /// <returns>string value</returns>
        public static string DecodeByteArrayIntoString(byte[] data)
        {
            // Inverse of EncodeStringIntoByteArray: from each byte it subtracts 128 and then its
            // own index, and reads the results as ASCII. Bytes 193,194 give 65,65, which is "AA".
            // A result below zero wraps in the char arithmetic and Convert.ToByte throws; the
            // catch logs the exception chain and returns an empty string. Null or empty input also
            // returns an empty string.
            string xmlData = "";
            try
            {
                if (data.Length != 0)
                {
                    int count = 0;
                    byte[] bArray = new byte[data.Length];
                    foreach (byte bitem in data)
                    {
                        char cData = (char)bitem;
                        cData = (char)(cData - 128);
                        cData = (char)(cData - (Convert.ToChar(count)));
                        bArray[count++] = (Convert.ToByte(cData));
                    }//end foreach
                    xmlData = Encoding.ASCII.GetString(bArray);
                }
            }
            catch (Exception exc)
            {
                do
                {
                    EngineEventLog.LogError("LANTARIAPackage PackageEngine: " + exc.Message + Environment.NewLine + exc.StackTrace);
                    exc = exc.InnerException;
                } while (exc != null);
            }
            return xmlData;
        }

        /// <summary>
        /// translate a string into byte array
        /// </summary>
        /// <param name="value">plain text xml or policy file</param>
        /// <returns>byte array</returns>
        public static byte[] EncodeStringIntoByteArray(string value)
        {
            // Sets the high bit of each ASCII byte and adds its index: "A" (65) gives 193 at index
            // 0 and 194 at index 1. Encoding.ASCII first turns non-ASCII characters into "?". Once
            // a sum passes 255, such as "A" at index 63 giving 256, Convert.ToByte throws, the
            // catch logs it and the array returns with only the earlier bytes filled. Null input
            // returns null.
            byte[] bData = null;
            try
            {
                int count = 0;
                byte[] buf = Encoding.ASCII.GetBytes(value);
                bData = new byte[buf.Length];
                foreach (byte bitem in buf)
                {
                    char cData = (char)bitem;
                    cData = (char)(cData | (128));
                    cData = (char)(cData + (Convert.ToChar(count)));
                    bData[count++] = (Convert.ToByte(cData));
                }//end foreach
            }
            catch (Exception exc)
            {
                do
                {
                    EngineEventLog.LogError("LANTARIAPackage PackageEngine: " + exc.Message + Environment.NewLine + exc.StackTrace);
                    exc = exc.InnerException;
                } while (exc != null);
            }
            return bData;
        }


        /// <summary>
        /// Creates a self exctracing zip file and saves it to the specified file. Currently
        /// no password protection
        /// </summary>
        /// <param name="sourcePath">File or folder to be compressed</param>
        /// <param name="exeToGenerate">Self extracting file name</param>
        public static void CreateSelfExtractingPackage(string sourcePath, string exeToGenerate)
        {
            // A folder is stored under its own name, so C:\Data\Tools unpacks into a Tools folder,
            // while a single file goes to the root. The output is a Windows Forms self-extractor
            // with no password and no Encryptor pass, and errors are only reported.
            try
            {
                using (ZipFile zipFile = new ZipFile(Encoding.UTF8))
                {
                    if (Directory.Exists(sourcePath))
                    {
                        DirectoryInfo di = new DirectoryInfo(sourcePath);
                        zipFile.AddDirectory(sourcePath, di.Name);
                    }
                    else
                    {
                        string[] sourceFiles = { sourcePath };
                        zipFile.AddFiles(sourceFiles, false, "");
                    }
                    zipFile.SaveSelfExtractor(exeToGenerate, SelfExtractorFlavor.WinFormsApplication);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError("Error creating Self extracting package, Error: " + ex.Message + ", Source: " + ex.Source + " , Trace: " + ex.StackTrace, PackageEngineMode.Silent);
            }
        }

        /// <summary>
        ///  Extract the content of a package into the specified folder
        /// </summary>
        /// <param name="packageFileName">Path and name of the package file</param>
        /// <param name="targetFolder">Target folder</param>
        public static void ExtractPackage(string packageFileName, string targetFolder)
        {
            // Opens the package in the same two ways as Open and extracts every entry over
            // existing files. It then deletes the extracted task.ps1 and PackageProperties.xml, so
            // the target holds only the payload. Errors are reported in Silent mode and not
            // rethrown.
            try
            {
                if (ZipFile.IsZipFile(packageFileName))
                {
                    using (ZipFile zip = new ZipFile(Encoding.UTF8))
                    {
                        zip.Password = _key;
                        zip.Encryption = EncryptionAlgorithm.WinZipAes256;
                        zip.ExtractExistingFile = ExtractExistingFileAction.OverwriteSilently;
                        zip.Initialize(packageFileName);
                        zip.ExtractAll(targetFolder, ExtractExistingFileAction.OverwriteSilently);
                    }
                }
                else
                {
                    Encryptor e = new Encryptor(_key);
                    string decryptedFileName = Path.GetTempFileName();
                    e.Decrypt(packageFileName, decryptedFileName);
                    using (ZipFile zip = new ZipFile(Encoding.UTF8))
                    {
                        zip.ExtractExistingFile = ExtractExistingFileAction.OverwriteSilently;
                        zip.Initialize(decryptedFileName);
                        zip.ExtractAll(targetFolder, ExtractExistingFileAction.OverwriteSilently);
                    }
                    // The decrypted temp copy is removed once extraction has finished.
                    File.Delete(decryptedFileName);
                }


                // The names match _taskFileName and _packagePropertiesFileName, joined to the
                // target by hand with a backslash.
                string taskFileName = targetFolder + "\\task.ps1";
                string propertiesFileName = targetFolder + "\\PackageProperties.xml";
                if (File.Exists(taskFileName))
                {
                    File.Delete(taskFileName);
                }
                if (File.Exists(propertiesFileName))
                {
                    File.Delete(propertiesFileName);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError("Error Extracting Package, Error: " + ex.Message + ", Source: " + ex.Source + " , Trace: " + ex.StackTrace, PackageEngineMode.Silent);
            }
        }
        /// <summary>
        /// Logs the processes that WMI relates to the given file, as a diagnostic after a failed
        /// delete. It finds the CIM_DataFile by exact name and walks its associated Win32_Process
        /// objects. Any WMI error is reported and swallowed.
        /// </summary>
        private static void WhoHasThisFileOpen(string objectQry)
        {
            try
            {
                // WQL string literals treat backslash as an escape, so backslashes are doubled and
                // single quotes escaped: C:\Pkg\a'b.pkg becomes C:\\Pkg\\a\'b.pkg inside the
                // quotes.
                string escapedName = (objectQry ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
                using (ManagementObjectSearcher searcher =
                    new ManagementObjectSearcher(
                    new SelectQuery("select name from cim_datafile where name ='" + escapedName + "'")))
                {

                    foreach (ManagementObject obj in searcher.Get().OfType<ManagementObject>())
                    {
                        EngineEventLog.LogWarning(string.Format("File Name: {0} \nIs currently opened by:", obj.Properties["Name"].Value));

                        foreach (ManagementBaseObject related in obj.GetRelated("Win32_Process"))
                        {
                            // The related object's string form is its WMI path, which
                            // ShowProcessProperties opens again to read the process details.
                            ShowProcessProperties(related.ToString());
                            related.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError("WhoHasThisFileOpen Error: " + ex.Message, PackageEngineMode.Silent);
            }
        }

        /// <summary>
        /// Binds to the process by WMI path and loads it with Get. It then logs the process ID
        /// right-aligned in six characters, followed by the command line.
        /// </summary>
        private static void ShowProcessProperties(string objectClass)
        {
            try
            {
                using (ManagementObject managementObject = new ManagementObject(objectClass))
                {
                    managementObject.Get();

                    PropertyDataCollection objProperties = managementObject.Properties;
                    EngineEventLog.LogWarning(string.Format("ProcessID: {0,6} \tCommandLine: {1}", objProperties["ProcessID"].Value, objProperties["CommandLine"].Value));
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError("ShowProcessProperties Error: " + ex.Message, PackageEngineMode.Silent);
            }

        }

        /// <summary>
        ///  Extract the content of a package into the specified folder
        /// </summary>
        /// <param name="packageFileName">Path and name of the package file</param>
        /// <param name="entry">the entry to be extracted from the package file name</param>
        /// <param name="directoryPathInArchive">the directory from the archive</param>
        /// <param name="destDirectory">the destination directory</param>
        public static void CopyFromPackage(string packageFileName, string entry, string directoryPathInArchive, string destDirectory)
        {
            try
            {
                if (ZipFile.IsZipFile(packageFileName))
                {
                    using (ZipFile zip = new ZipFile(Encoding.UTF8))
                    {
                        zip.Password = _key;
                        zip.Encryption = EncryptionAlgorithm.WinZipAes256;
                        zip.ExtractExistingFile = ExtractExistingFileAction.OverwriteSilently;
                        zip.Initialize(packageFileName);
                        zip.ExtractSelectedEntries(entry, directoryPathInArchive, destDirectory, ExtractExistingFileAction.OverwriteSilently);
                    }
                }
                else
                {
                    Encryptor e = new Encryptor(_key);
                    string decryptedFileName = Path.GetTempFileName();
                    e.Decrypt(packageFileName, decryptedFileName);
                    using (ZipFile zip = new ZipFile(Encoding.UTF8))
                    {
                        zip.ExtractExistingFile = ExtractExistingFileAction.OverwriteSilently;
                        zip.Initialize(decryptedFileName);
                        zip.ExtractSelectedEntries(entry, directoryPathInArchive, destDirectory, ExtractExistingFileAction.OverwriteSilently);
                    }
                    File.Delete(decryptedFileName);
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError("Error Extracting Package, Error: " + ex.Message + ", Source: " + ex.Source + " , Trace: " + ex.StackTrace, PackageEngineMode.Silent);
            }
        }

        /// <summary>
        /// Stores the one handler that NotifyInventoryFileHandler calls.
        /// </summary>
        public static void SetInventoryFileHandler(InventoryFileNotifier.InventoryFileHandler filehandler)
        {
            _inventoryFileNotifier.inventoryFileHandler = filehandler;
        }
        /// <summary>
        /// Calls the handler synchronously on the caller's thread. The notifier field is only
        /// assigned at initialization, so the null check always passes. With no handler set, the
        /// delegate call throws NullReferenceException, which is caught and logged like any handler
        /// exception.
        /// </summary>
        public static void NotifyInventoryFileHandler(string fileName)
        {
            try
            {
                if (_inventoryFileNotifier != null)
                {
                    _inventoryFileNotifier.inventoryFileHandler(fileName);
                }
            }
            catch (Exception exc)
            {
                do
                {
                    EngineEventLog.LogError("LANTARIAPackage PackageEngine: " + exc.Message + Environment.NewLine + exc.StackTrace);
                    exc = exc.InnerException;
                } while (exc != null);
            }
        }

        /// <summary>
        /// Stores the one handler that NotifyCustomInventoryFileHandler calls.
        /// </summary>
        public static void SetCustomInventoryFileHandler(CustomInventoryFileNotifier.CustomInventoryFileHandler filehandler)
        {
            _customInventoryFileNotifier.customInventoryFileHandler = filehandler;
        }

        /// <summary>
        /// Same pattern as NotifyInventoryFileHandler: a synchronous call, with a missing or
        /// throwing handler only logged.
        /// </summary>
        public static void NotifyCustomInventoryFileHandler(string fileName)
        {
            try
            {
                if (_customInventoryFileNotifier != null)
                {
                    _customInventoryFileNotifier.customInventoryFileHandler(fileName);
                }
            }
            catch (Exception exc)
            {
                do
                {
                    EngineEventLog.LogError("LANTARIAPackage PackageEngine: " + exc.Message + Environment.NewLine + exc.StackTrace);
                    exc = exc.InnerException;
                } while (exc != null);
            }
        }

        /// <summary>
        /// Stores the one handler that NotifyLaunchProcessHandler calls.
        /// </summary>
        public static void SetLaunchProcessHandler(LaunchProcessNotifier.LaunchProcessHandler processhandler)
        {
            _launchProcessNotifier.launchProcessHandler = processhandler;
        }
        /// <summary>
        /// Forwards the process name and arguments unchanged; a missing or throwing handler is only
        /// logged.
        /// </summary>
        public static void NotifyLaunchProcessHandler(string processName, string args)
        {
            try
            {
                if (_launchProcessNotifier != null)
                {
                    _launchProcessNotifier.launchProcessHandler(processName, args);
                }
            }
            catch (Exception exc)
            {
                do
                {
                    EngineEventLog.LogError("LANTARIAPackage PackageEngine: " + exc.Message + Environment.NewLine + exc.StackTrace);
                    exc = exc.InnerException;
                } while (exc != null);
            }
        }
        /// <summary>
        /// Attempts to reclaim unused memory
        /// </summary>
        [System.Security.Permissions.EnvironmentPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Unrestricted = true)]
        public static void FlushMemory()
        {
            // Waits for pending finalizers without starting a collection. On NT platforms it then
            // passes -1 for both working-set limits, which asks Windows to trim the process
            // working set; trimmed pages return on demand.
            try
            {
                GC.WaitForPendingFinalizers();
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    SafeNativeMethods.SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, new IntPtr(-1), new IntPtr(-1));
                }
            }
            catch (Exception exc)
            {
                do
                {
                    EngineEventLog.LogError("LANTARIAPackage PackageEngine: " + exc.Message + Environment.NewLine + exc.StackTrace);
                    exc = exc.InnerException;
                } while (exc != null);
            }
        }

        /// <summary>
        /// Shows a message box in the active console session through WTSSendMessage and returns the
        /// response code. It returns 0 when no session is attached or a call throws. Lengths are in
        /// bytes, two per UTF-16 character, so the title "Install" gives 14. The final 1 makes the
        /// call wait up to secondsToWait for an answer, and type carries the message box style
        /// flags.
        /// </summary>
        public static uint MessageBoxToInteractiveUser(string messsage, uint secondsToWait, string title, uint type)
        {
            try
            {
                //get CurrentSessionId in which user is active now
                var CurrentSessionId = SafeNativeMethods.WTSGetActiveConsoleSessionId();

                //This return uint Max value incase of getting fail to retrieve active console user Id
                if (CurrentSessionId == uint.MaxValue)
                {
                    EngineEventLog.LogError("[Impersonation] Error, Failed to get active session Id");
                    return 0;
                }

                uint resultValue = 0;

                //send message to active current logged in user window screen
                SafeNativeMethods.WTSSendMessage(WTS_CURRENT_SERVER_HANDLE,
                                        CurrentSessionId, title, (uint)(title.Length * 2)
                                        , messsage, (uint)(messsage.Length * 2), type, secondsToWait, ref resultValue, 1);

                return resultValue;
            }
            catch (Exception ex)
            {
                EngineEventLog.LogError(ex.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Starts app in the interactive console user's session with that user's token. The window
        /// is shown on winsta0\default with the title Install, a new console and a fixed working
        /// folder. The method returns 1 when no console session or token is available and 0 once
        /// the process starts. Start failures become a Win32Exception, which is logged and
        /// rethrown; with wait true the call blocks until the process exits.
        /// </summary>
        public static int ExecuteProcess(string app, bool wait, string appArguments)
        {
            var CurrentSessionId = SafeNativeMethods.WTSGetActiveConsoleSessionId();

            IntPtr hUserToken = IntPtr.Zero;
            try
            {
                //This return uint Max value incase of getting fail to retrieve active console user Id
                if (CurrentSessionId == uint.MaxValue)
                {
                    EngineEventLog.LogError("[ExecuteProcess] Error, Failed to get active session Id");
                    return 1;
                }

                // WTSQueryUserToken needs the TCB privilege, normally held by LocalSystem; without
                // it no token is returned and the method returns 1.
                SafeNativeMethods.WTSQueryUserToken(CurrentSessionId, out hUserToken);

                if (hUserToken == IntPtr.Zero)
                {
                    EngineEventLog.LogError("[ExecuteProcess] Error, Failed to get User Token");
                    return 1;
                }

                var procInfo = new SafeNativeMethods.PROCESS_INFORMATION();
                var tokenIdentity = new SafeNativeMethods.SECURITY_ATTRIBUTES();
                // Win32 structures carry their own size, which Marshal.SizeOf supplies.
                tokenIdentity.Length = Marshal.SizeOf(tokenIdentity);


                IntPtr dupedTokenUser = IntPtr.Zero;
                if (!SafeNativeMethods.DuplicateTokenEx(
                    hUserToken,
                    (int)SafeNativeMethods.ACCESS_MASK.MAXIMUM_ALLOWED,
                    ref tokenIdentity,
                    (int)SafeNativeMethods.SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation,
                    (int)SafeNativeMethods.TOKEN_TYPE.TokenPrimary,
                    out dupedTokenUser))
                {
                    throw new System.ApplicationException("[ExecuteProcess] DuplicateTokenEx failed");
                }


                var startInfo = new SafeNativeMethods.STARTUPINFO();
                startInfo.cb = Marshal.SizeOf(startInfo);
                // winsta0\default is the interactive window station and desktop, so the window
                // appears on the user's screen.
                startInfo.lpDesktop = @"winsta0\default";
                startInfo.lpTitle = cstrPackageTypeInstall;
                startInfo.dwFlags = (int)SafeNativeMethods.STARTF.STARTF_USESHOWWINDOW | (int)SafeNativeMethods.STARTF.STARTF_USEPOSITION;
                startInfo.wShowWindow = (short)SafeNativeMethods.ShowWindowCommands.Show;

                // By Windows convention the command line repeats the program as its first token:
                // app C:\t\x.exe with arguments /s gives "C:\t\x.exe /s".
                var cmdline = app + " " + appArguments;
                EngineEventLog.LogInfo("[ExecuteProcess] cmdline: " + cmdline);


                if (!SafeNativeMethods.CreateProcessAsUser(
                    hUserToken,
                    app,
                    cmdline,
                    ref tokenIdentity,
                    ref tokenIdentity,
                    false,
                    (uint)SafeNativeMethods.ProcessCreationFlags.CREATE_NEW_CONSOLE,
                    IntPtr.Zero,
                    "C:\\RentadexDSClient\\Bin\\",
                    ref startInfo,
                    out procInfo))
                {
                    /* the below code will be triggered only if process failed to start */
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
                else
                {
                    EngineEventLog.LogInfo("[ExecuteProcess] Executed Process Successfully: " + cmdline);
                    if (wait)
                    {
                        try
                        {
                            // The wait goes by process ID. If the process has already ended,
                            // GetProcessById throws ArgumentException, which is treated as
                            // finished.
                            using (Process process = Process.GetProcessById(procInfo.dwProcessID))
                            {
                                process.WaitForExit();
                            }
                        }
                        catch (ArgumentException)
                        {
                            // The process has already exited.
                        }
                    }
                }

                return 0;
            }
            catch (Exception ex)
            {
                EngineEventLog.LogError("[ExecuteProcess] Error Executing process" + ex);
                throw;
            }
            finally
            {
                // The user token is closed on every path that obtained one, including the rethrow.
                if (hUserToken != IntPtr.Zero)
                {
                    SafeNativeMethods.CloseHandle(hUserToken);
                }
            }
        }

        #endregion

        #region Notifiers

        /// <summary>
        /// Holds the handler that NotifyInventoryFileHandler calls with a file name.
        /// </summary>
        public class InventoryFileNotifier
        {
            public InventoryFileHandler inventoryFileHandler { get; set; }

            public delegate void InventoryFileHandler(string fileName);
        }

        /// <summary>
        /// Holds the handler that NotifyCustomInventoryFileHandler calls with a file name.
        /// </summary>
        public class CustomInventoryFileNotifier
        {
            public CustomInventoryFileHandler customInventoryFileHandler { get; set; }

            public delegate void CustomInventoryFileHandler(string fileName);
        }

        /// <summary>
        /// Holds the handler that NotifyLaunchProcessHandler calls with a process name and its
        /// arguments.
        /// </summary>
        public class LaunchProcessNotifier
        {
            public LaunchProcessHandler launchProcessHandler { get; set; }

            public delegate void LaunchProcessHandler(string processName, string args);
        }

        #endregion
    }
}
