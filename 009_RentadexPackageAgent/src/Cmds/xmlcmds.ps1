# Event-log readers that the agent (AgentEventLog) loads into a runspace when it reports a package run: the
# entries that one process (the agent: EngineEventLog writes its process id as the event id) wrote to a log
# since a UTC time, oldest first, one line each, into OutputFile.

function Get-ProcessEventLog([string]$LogName, [int]$ProcessId, [string]$Since, [string]$OutputFile)
{
    $styles = [System.Globalization.DateTimeStyles]'AssumeUniversal, AdjustToUniversal'
    $after = [DateTime]::Parse($Since, [System.Globalization.CultureInfo]::InvariantCulture, $styles).ToLocalTime()
    Get-EventLog -LogName $LogName -After $after -ErrorAction SilentlyContinue |
        Where-Object { $_.InstanceId -eq $ProcessId } |
        Sort-Object Index |
        ForEach-Object { '{0} {1}: {2}' -f $_.TimeGenerated, $_.EntryType, $_.Message } |
        Set-Content -Path $OutputFile
}

# The agent's own log (LogName setting).
function Get-NodeEventLog([string]$LogName, [int]$ProcessId, [string]$Since, [string]$OutputFile)
{
    Get-ProcessEventLog $LogName $ProcessId $Since $OutputFile
}

# The log that package scripts write to (RentadexPackage).
function Get-PackageEventLog([string]$LogName, [int]$ProcessId, [string]$Since, [string]$OutputFile)
{
    Get-ProcessEventLog $LogName $ProcessId $Since $OutputFile
}
