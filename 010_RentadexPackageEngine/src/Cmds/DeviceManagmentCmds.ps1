# Device-management helpers that PackageTask loads into every runspace. The tasks that the engine writes
# for install and file packages (PackageEngine.CreateInstallPackage, CreateFilePackage) call them, e.g.
#   Extract-Package 'C:\RentadexDsClient\ExecuteFiles'
#   Execute 'C:\RentadexDsClient\ExecuteFiles\setup.msi' $true '/q'
# $NGDMPackageEditorPackage, the package being run, is declared by PackageEngine.StartTask.

# Extracts the payload of the running package into Folder.
function Extract-Package([string]$Folder)
{
    [Rentadex.PackageEngine.PackageEngine]::ExtractPackage($NGDMPackageEditorPackage, $Folder)
}

# Starts FilePath (an .msi through msiexec) with Arguments. With Wait it waits for the process and keeps its
# exit code in $packageinstallstatus, which the agent reports for install packages (0 is success).
function Execute([string]$FilePath, [bool]$Wait = $true, [string]$Arguments = '')
{
    if ([System.IO.Path]::GetExtension($FilePath) -eq '.msi')
    {
        $Arguments = ('/i "{0}" {1}' -f $FilePath, $Arguments)
        $FilePath = 'msiexec.exe'
    }
    $start = @{ FilePath = $FilePath; PassThru = $true; Wait = $Wait }
    if ($Arguments) { $start.ArgumentList = $Arguments }
    $process = Start-Process @start
    if ($Wait) { $global:packageinstallstatus = $process.ExitCode }
}
