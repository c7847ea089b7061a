// Stand-in for PowerShell's runspaces (System.Management.Automation.Runspaces): see Automation.cs. A runspace
// here opens and closes and accepts scripts, but hosts no PowerShell engine: a script invoked synchronously
// (the helper scripts the engine loads, its variable declarations, Get-Variable) completes with no output and
// no effect, and a pipeline invoked asynchronously (a package task) ends Failed, its reason saying that no
// script ran.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation.Host;

namespace System.Management.Automation.Runspaces
{
    public enum RunspaceState
    {
        BeforeOpen,
        Opened,
        Closed
    }

    public sealed class RunspaceStateInfo
    {
        internal RunspaceStateInfo(RunspaceState state)
        {
            State = state;
        }

        public RunspaceState State { get; }
    }

    /// <summary>The stand-in keeps no session state, so no variable is ever found.</summary>
    public class SessionStateProxy
    {
        public object GetVariable(string name)
        {
            return null;
        }
    }

    public sealed class RunspaceConfiguration
    {
        public static RunspaceConfiguration Create()
        {
            return new RunspaceConfiguration();
        }
    }

    public static class RunspaceFactory
    {
        public static Runspace CreateRunspace(PSHost host)
        {
            return new Runspace();
        }

        public static Runspace CreateRunspace(RunspaceConfiguration runspaceConfiguration)
        {
            return new Runspace();
        }
    }

    public class Runspace : IDisposable
    {
        internal const string NoEngine = "No PowerShell engine is hosted here (stand-in): the script did not run.";

        internal Runspace()
        {
        }

        /// <summary>The version of the PowerShell API this stand-in follows (PowerShell Standard 5.1).</summary>
        public Version Version { get; } = new Version(5, 1);

        public RunspaceStateInfo RunspaceStateInfo { get; private set; } = new RunspaceStateInfo(RunspaceState.BeforeOpen);

        public SessionStateProxy SessionStateProxy { get; } = new SessionStateProxy();

        public void Open()
        {
            RunspaceStateInfo = new RunspaceStateInfo(RunspaceState.Opened);
        }

        public void CloseAsync()
        {
            RunspaceStateInfo = new RunspaceStateInfo(RunspaceState.Closed);
        }

        public Pipeline CreatePipeline()
        {
            return new Pipeline();
        }

        public Pipeline CreatePipeline(string command)
        {
            Pipeline pipeline = new Pipeline();
            pipeline.Commands.Add(command);
            return pipeline;
        }

        public void Dispose()
        {
            CloseAsync();
        }
    }

    public sealed class RunspaceInvoke : IDisposable
    {
        private readonly Runspace _runspace;

        public RunspaceInvoke(Runspace runspace)
        {
            _runspace = runspace;
        }

        public Collection<PSObject> Invoke(string script)
        {
            return _runspace.CreatePipeline(script).Invoke();
        }

        public void Dispose()
        {
        }
    }

    public sealed class Command
    {
        public Command(string command)
        {
        }

        public CommandParameterCollection Parameters { get; } = new CommandParameterCollection();
    }

    public sealed class CommandParameterCollection : Collection<KeyValuePair<string, object>>
    {
        public void Add(string name, object value)
        {
            Add(new KeyValuePair<string, object>(name, value));
        }
    }

    public sealed class CommandCollection : Collection<Command>
    {
        public void Add(string command)
        {
            Add(new Command(command));
        }
    }

    public enum PipelineState
    {
        NotStarted,
        Completed,
        Failed
    }

    public sealed class PipelineStateInfo
    {
        internal PipelineStateInfo(PipelineState state, Exception reason)
        {
            State = state;
            Reason = reason;
        }

        public PipelineState State { get; }

        public Exception Reason { get; }
    }

    /// <summary>Objects a pipeline wrote; DataReady is raised when data arrives or the pipeline ends.</summary>
    public sealed class PipelineReader<T>
    {
        private readonly Queue<T> _queue = new Queue<T>();

        public event EventHandler DataReady;

        public int Count
        {
            get { return _queue.Count; }
        }

        public bool EndOfPipeline { get; private set; }

        public T Read()
        {
            return _queue.Dequeue();
        }

        public Collection<T> ReadToEnd()
        {
            Collection<T> all = new Collection<T>();
            while (_queue.Count > 0)
            {
                all.Add(_queue.Dequeue());
            }
            return all;
        }

        internal void End()
        {
            EndOfPipeline = true;
            DataReady?.Invoke(this, EventArgs.Empty);
        }
    }

    public sealed class PipelineWriter
    {
        public bool IsOpen { get; private set; } = true;

        public void Close()
        {
            IsOpen = false;
        }
    }

    public sealed class Pipeline : IDisposable
    {
        internal Pipeline()
        {
        }

        public CommandCollection Commands { get; } = new CommandCollection();

        public PipelineWriter Input { get; } = new PipelineWriter();

        public PipelineReader<PSObject> Output { get; } = new PipelineReader<PSObject>();

        public PipelineReader<object> Error { get; } = new PipelineReader<object>();

        public PipelineStateInfo PipelineStateInfo { get; private set; } = new PipelineStateInfo(PipelineState.NotStarted, null);

        /// <summary>Runs nothing: the pipeline completes with no output.</summary>
        public Collection<PSObject> Invoke()
        {
            PipelineStateInfo = new PipelineStateInfo(PipelineState.Completed, null);
            return new Collection<PSObject>();
        }

        /// <summary>Runs nothing: the pipeline ends Failed, and its readers report the end.</summary>
        public void InvokeAsync()
        {
            PipelineStateInfo = new PipelineStateInfo(PipelineState.Failed, new NotSupportedException(Runspace.NoEngine));
            Error.End();
            Output.End();
        }

        /// <summary>Nothing runs in the background, so there is nothing to stop.</summary>
        public void Stop()
        {
        }

        public void Dispose()
        {
        }
    }
}
