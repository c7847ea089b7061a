/*
 * Declares the contract for a package engine that a caller uses to create, open, save or close a
 * package, add and delete its files and folders, and then start, stop and debug a task with
 * breakpoints and a current line. Variables and GetVariable expose PowerShell PSObject values, and
 * PropertyList and PackageProperties carry the package's settings.
 */
using System.Collections.ObjectModel;

namespace Rentadex.PackageEngine
{
    public interface IPackageEngine
    {
        PackageEngineMode PackageEngineMode { get; set; }
        PackageType PackageType { get; set; }
        PackageExecutionType ExecutionType { get;set; }
        bool PackageInteractive { get; set; }
        bool New();
        bool Close();
        bool Open(string packageFilePathName);
        bool Save(string packageFilePathName);
        string Task { get; set; }
        bool AddFiles(Collection<string> files); 
        bool AddFiles(Collection<string> files, bool preserveDirHierarchy, string dirPathInArchive);
        bool AddFolder(string folder);
        bool AddFolder(string folder, string dirPathInArchive);
        bool DeleteFiles(Collection<string> files);
        bool DeleteFolder(string folder);
        /// <summary>
        /// The invoker is a WPF DispatcherObject, which is bound to the thread that owns its
        /// Dispatcher.
        /// </summary>
        bool StartTask(System.Windows.Threading.DispatcherObject invoker);
        bool StopTask();
        int CurrentTaskLine { get; }
        bool SetBreakpoint(int line);
        PackageItems PackageEntries { get; }
        string PackageProperties { get; set; }
        System.Management.Automation.PSObject GetVariable(string variable);
        void RemovePackageItem(string packageItem);
        Collection<System.Management.Automation.PSObject> Variables { get; }
        PropertyList PropertyList { get; }
    }
}
