/*
 * Routes everything a running script writes to the host into one callback. Plain writes pass the
 * text through unchanged, while debug, error, verbose and warning lines get a label prefix first.
 * Colors are ignored, progress records are dropped, and prompt or read-line requests throw
 * NotSupportedException, so scripts must run without user input. The owner must assign
 * OutputHandler before any write arrives, because each write method calls it directly.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Management.Automation.Host;
using System;
using System.Security;
using System.Windows;
using Ionic.Zip;
using System.Security.Permissions;
namespace Rentadex.PackageEngine
{
    internal class PackageEnginePSHostUserInterface : PSHostUserInterface
    {

        /// <summary>
        /// One raw UI object per instance, and RawUI returns that same object on every read.
        /// </summary>
        private PSHostRawUserInterface _rawui = new PackageEnginePSHostRawUserInterface();

        public delegate void HostOutputHandler(string data);

        public PackageEnginePSHostUserInterface()
        {
        }

        public HostOutputHandler OutputHandler
        {
            get;set;
        }

        /// <summary>
        /// Both color arguments are ignored; only the text reaches the callback.
        /// </summary>
        public override void Write(ConsoleColor foregroundColor, ConsoleColor backgroundColor, string value)
        {
            OutputHandler(value);
        }

        public override void Write(string value)
        {
            OutputHandler(value);
        }

        public override void WriteDebugLine(string message)
        {
            // A debug message "x" reaches the callback as "DEBUG: x"; the error, verbose and
            // warning methods below follow the same pattern with their own label.
            OutputHandler("DEBUG: " + message);
        }

        public override void WriteErrorLine(string value)
        {
            OutputHandler("ERROR: " + value);
        }

        /// <summary>
        /// Passes the text with no newline added, so the receiver cannot tell WriteLine from Write.
        /// </summary>
        public override void WriteLine(string value)
        {
            OutputHandler(value);
        }

        public override void WriteVerboseLine(string message)
        {
            OutputHandler("VERBOSE: " + message);
        }

        public override void WriteWarningLine(string message)
        {
            OutputHandler("WARNING: " + message);
        }

        public override void WriteProgress(long sourceId, ProgressRecord record)
        {
        }


        /// <summary>
        /// Any script that prompts for fields, choices, credentials or a line of input stops with
        /// NotSupportedException.
        /// </summary>
        public override Dictionary<string, PSObject> Prompt(string caption, string message, Collection<FieldDescription> descriptions)
        {
            throw new NotSupportedException();
        }

        public override int PromptForChoice(string caption, string message, Collection<ChoiceDescription> choices, int defaultChoice)
        {
            throw new NotSupportedException();
        }

        public override PSCredential PromptForCredential(string caption, string message, string userName, string targetName, PSCredentialTypes allowedCredentialTypes, PSCredentialUIOptions options)
        {
            throw new NotSupportedException();
        }

        public override PSCredential PromptForCredential(string caption, string message, string userName, string targetName)
        {
            throw new NotSupportedException();
        }

        public override PSHostRawUserInterface RawUI
        {
            get
            {
                return _rawui;
            }
        }

        public override string ReadLine()
        {
            throw new NotSupportedException();
        }

        public override SecureString ReadLineAsSecureString()
        {
            throw new NotSupportedException();
        }

    }
}
