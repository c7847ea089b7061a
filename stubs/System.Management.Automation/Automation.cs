// Stand-in for PowerShell's System.Management.Automation (the hosting API that 010 Rentadex.PackageEngine
// and 009 Rentadex.PackageAgent call). PowerShell is an engine that Mono cannot host, so this stand-in runs
// no script: it holds the types and members that the product's code names, and its runspaces (Runspaces.cs)
// accept scripts and produce nothing. The served PowerShellStandard.Library 5.1.1 holds reference bodies only
// and lacks Pipeline, PipelineReader<T>, RunspaceInvoke, RunspaceConfiguration, Runspace.CreatePipeline and
// RunspaceFactory.CreateRunspace(RunspaceConfiguration), so the stand-in is whole rather than a supplement.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Security;
using System.Management.Automation.Host;

namespace System.Management.Automation
{
    /// <summary>Wraps any object handed to or returned by a pipeline.</summary>
    public class PSObject
    {
        public PSObject(object obj)
        {
            ImmediateBaseObject = obj;
        }

        public object ImmediateBaseObject { get; }

        public static PSObject AsPSObject(object obj)
        {
            return obj as PSObject ?? new PSObject(obj);
        }

        public override string ToString()
        {
            return ImmediateBaseObject == null ? string.Empty : ImmediateBaseObject.ToString();
        }
    }

    public class PSVariable
    {
        public string Name { get; }

        public object Value { get; }
    }

    public class InvocationInfo
    {
        public int ScriptLineNumber { get; }

        public int OffsetInLine { get; }
    }

    public class ErrorRecord
    {
        public InvocationInfo InvocationInfo { get; } = new InvocationInfo();
    }

    public class RuntimeException : Exception
    {
        public ErrorRecord ErrorRecord { get; } = new ErrorRecord();
    }

    public class ScriptBlock
    {
    }

    /// <summary>Script compiling needs the engine, which this stand-in does not have.</summary>
    public class CommandInvocationIntrinsics
    {
        public ScriptBlock NewScriptBlock(string scriptText)
        {
            throw new NotSupportedException(Runspaces.Runspace.NoEngine);
        }
    }

    public class EngineIntrinsics
    {
        public CommandInvocationIntrinsics InvokeCommand { get; } = new CommandInvocationIntrinsics();
    }

    public sealed class PSCredential
    {
    }

    [Flags]
    public enum PSCredentialTypes
    {
    }

    [Flags]
    public enum PSCredentialUIOptions
    {
    }

    public class ProgressRecord
    {
    }
}

namespace System.Management.Automation.Host
{
    /// <summary>The host a runspace reports to; the product's PackageTask implements it.</summary>
    public abstract class PSHost
    {
        public abstract Guid InstanceId { get; }

        public abstract string Name { get; }

        public abstract Version Version { get; }

        public abstract CultureInfo CurrentCulture { get; }

        public abstract CultureInfo CurrentUICulture { get; }

        public virtual PSObject PrivateData
        {
            get { return null; }
        }

        public abstract PSHostUserInterface UI { get; }

        public abstract void EnterNestedPrompt();

        public abstract void ExitNestedPrompt();

        public abstract void NotifyBeginApplication();

        public abstract void NotifyEndApplication();

        public abstract void SetShouldExit(int exitCode);
    }

    public abstract class PSHostUserInterface
    {
        public abstract PSHostRawUserInterface RawUI { get; }

        public abstract void Write(string value);

        public abstract void Write(ConsoleColor foregroundColor, ConsoleColor backgroundColor, string value);

        public abstract void WriteLine(string value);

        public abstract void WriteDebugLine(string message);

        public abstract void WriteErrorLine(string value);

        public abstract void WriteVerboseLine(string message);

        public abstract void WriteWarningLine(string message);

        public abstract void WriteProgress(long sourceId, ProgressRecord record);

        public abstract string ReadLine();

        public abstract SecureString ReadLineAsSecureString();

        public abstract Dictionary<string, PSObject> Prompt(string caption, string message, Collection<FieldDescription> descriptions);

        public abstract int PromptForChoice(string caption, string message, Collection<ChoiceDescription> choices, int defaultChoice);

        public abstract PSCredential PromptForCredential(string caption, string message, string userName, string targetName);

        public abstract PSCredential PromptForCredential(string caption, string message, string userName, string targetName, PSCredentialTypes allowedCredentialTypes, PSCredentialUIOptions options);
    }

    public abstract class PSHostRawUserInterface
    {
        public abstract ConsoleColor BackgroundColor { get; set; }

        public abstract ConsoleColor ForegroundColor { get; set; }

        public abstract Size BufferSize { get; set; }

        public abstract Coordinates CursorPosition { get; set; }

        public abstract int CursorSize { get; set; }

        public abstract bool KeyAvailable { get; }

        public abstract Size MaxPhysicalWindowSize { get; }

        public abstract Size MaxWindowSize { get; }

        public abstract Coordinates WindowPosition { get; set; }

        public abstract Size WindowSize { get; set; }

        public abstract string WindowTitle { get; set; }

        public abstract void FlushInputBuffer();

        public abstract BufferCell[,] GetBufferContents(Rectangle rectangle);

        public abstract KeyInfo ReadKey(ReadKeyOptions options);

        public abstract void ScrollBufferContents(Rectangle source, Coordinates destination, Rectangle clip, BufferCell fill);

        public abstract void SetBufferContents(Rectangle rectangle, BufferCell fill);

        public abstract void SetBufferContents(Coordinates origin, BufferCell[,] contents);
    }

    public struct Size
    {
        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; set; }

        public int Height { get; set; }
    }

    public struct Coordinates
    {
        public Coordinates(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }

        public int Y { get; set; }
    }

    public struct BufferCell
    {
    }

    public struct Rectangle
    {
    }

    public struct KeyInfo
    {
    }

    [Flags]
    public enum ReadKeyOptions
    {
    }

    public class FieldDescription
    {
    }

    public class ChoiceDescription
    {
    }
}
