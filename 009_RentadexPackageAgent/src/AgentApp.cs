using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using Rentadex.PackageEngine;

namespace Rentadex.PackageAgent
{
    public class AgentApp : Application
    {
        public static Hashtable CommandLineArgs { get; } = new Hashtable();

        public AgentApp()
        {
            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionOccurred;
        }

        static void UnhandledExceptionOccurred(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = e.ExceptionObject as Exception;
            if (ex != null)
            {
                EngineEventLog.LogError("Error: " + ex.Message + ", Source: " + ex.Source);
            }
        }

        void ApplicationStartup(object sender, StartupEventArgs e)
        {
            int sec = 60;
            bool fIsEarliestInstance = false;
            while (sec > 0 && IsAnotherInstanceRunning())
            {
                Thread.Sleep(1000);
                sec--;
                if (AgentProcessEntries[0].Pid == Process.GetCurrentProcess().Id)
                {
                    fIsEarliestInstance = true;
                    break;
                }
            }

            if (!fIsEarliestInstance && IsAnotherInstanceRunning())
            {
                EngineEventLog.LogWarning("Rentadex Package Agent is already running, Only one instance is allowed.");
                System.Environment.Exit(0);
                return;
            }

            if (e.Args.Length == 0)
                return;

            foreach (string arg in e.Args)
            {
                Match match = Regex.Match(arg, "(?<argname>/\\w+):(?<argvalue>[\\w\\- ]+[\\w\\-._ ]+.?\\w*)");
                if (match.Success == false)
                {
                    throw new ArgumentException("The command line arguments are improperly formed. Use /argname:argvalue.");
                }
                else
                {
                    CommandLineArgs[match.Groups["argname"].Value] = match.Groups["argvalue"].Value;
                    EngineEventLog.LogInfo("CommandLineArgs - " + match.Groups["argname"].Value + " : " + match.Groups["argvalue"].Value);
                }
            }
        }

        bool IsAnotherInstanceRunning()
        {
            var thisProcess = Process.GetCurrentProcess();
            return Process.GetProcessesByName(thisProcess.ProcessName).Any(p => p.Id != thisProcess.Id);
        }

        public List<AgentProcessEntry> AgentProcessEntries
        {
            get
            {
                var agentProcessEntries = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName)
                    .Select(p => new AgentProcessEntry { Pid = p.Id, ProcessStartTime = p.StartTime })
                    .ToList();
                agentProcessEntries.Sort(CompareByDateTime);
                return agentProcessEntries;
            }
        }

        static int CompareByDateTime(AgentProcessEntry x, AgentProcessEntry y)
        {
            if (x.ProcessStartTime > y.ProcessStartTime)
                return 1;
            else if (x.ProcessStartTime == y.ProcessStartTime)
                return 0;
            else
                return -1;
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {

            this.Startup += ApplicationStartup;
            this.StartupUri = new System.Uri("AgentMainWindow.xaml", System.UriKind.Relative);
        }

        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public static void Main()
        {
            var app = new AgentApp();
            app.InitializeComponent();
            app.Run();
        }
    }

    public class AgentProcessEntry
    {
        public int Pid { get; set; }
        public DateTime ProcessStartTime { get; set; }
    }
}
