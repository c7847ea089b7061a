// Stand-in for the Task Scheduler 1.0 wrapper (namespace TaskScheduler) that 009 Rentadex.PackageAgent calls to
// schedule a package and to list the scheduled jobs. The wrapper is not served, and the served TaskScheduler
// package is another API. The Windows Task Scheduler keeps each task as a "<name>.job" file in its Tasks
// folder and runs it when a trigger fires; this stand-in keeps the tasks the same way, as text files under
// the common application data folder, and runs none of them (the scheduler service is not rebuilt).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace TaskScheduler
{
    public sealed class ScheduledTasks : IDisposable
    {
        internal static readonly string Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Tasks");

        internal static string JobFile(string name)
        {
            return Path.Combine(Folder, name.EndsWith(".job", StringComparison.OrdinalIgnoreCase) ? name : name + ".job");
        }

        /// <summary>The task file names, "&lt;name&gt;.job".</summary>
        public string[] GetTaskNames()
        {
            return Directory.Exists(Folder) ? Directory.GetFiles(Folder, "*.job").Select(Path.GetFileName).ToArray() : new string[0];
        }

        /// <summary>Null when no such task exists.</summary>
        public Task OpenTask(string name)
        {
            string file = JobFile(name);
            if (!File.Exists(file))
            {
                return null;
            }
            Task task = new Task(file);
            foreach (string line in File.ReadAllLines(file))
            {
                int split = line.IndexOf('=');
                string value = line.Substring(split + 1);
                switch (line.Substring(0, split))
                {
                    case "ApplicationName": task.ApplicationName = value; break;
                    case "Parameters": task.Parameters = value; break;
                    case "Flags": task.Flags = (TaskFlags)Enum.Parse(typeof(TaskFlags), value); break;
                    case "MaxRunTime": task.MaxRunTime = TimeSpan.Parse(value); break;
                    case "Priority": task.Priority = (ProcessPriorityClass)Enum.Parse(typeof(ProcessPriorityClass), value); break;
                }
            }
            return task;
        }

        /// <summary>Throws ArgumentException when a task of that name exists; the task is written on Save.</summary>
        public Task CreateTask(string name)
        {
            string file = JobFile(name);
            if (File.Exists(file))
            {
                throw new ArgumentException("A task named " + name + " already exists.", nameof(name));
            }
            return new Task(file);
        }

        public bool DeleteTask(string name)
        {
            string file = JobFile(name);
            if (!File.Exists(file))
            {
                return false;
            }
            File.Delete(file);
            return true;
        }

        public void Dispose()
        {
        }
    }

    public sealed class Task
    {
        private readonly string _file;

        private string _accountName;

        internal Task(string file)
        {
            _file = file;
        }

        public string ApplicationName { get; set; } = "";

        public string Parameters { get; set; } = "";

        public TimeSpan MaxRunTime { get; set; } = TimeSpan.FromHours(72);

        public ProcessPriorityClass Priority { get; set; } = ProcessPriorityClass.Normal;

        public TaskFlags Flags { get; set; }

        public List<Trigger> Triggers { get; } = new List<Trigger>();

        /// <summary>An empty account name with a null password runs the task as the local system account.</summary>
        public void SetAccountInformation(string accountName, string password)
        {
            _accountName = accountName;
        }

        public void Save()
        {
            Directory.CreateDirectory(ScheduledTasks.Folder);
            List<string> lines = new List<string>
            {
                "ApplicationName=" + ApplicationName,
                "Parameters=" + Parameters,
                "Flags=" + Flags,
                "MaxRunTime=" + MaxRunTime,
                "Priority=" + Priority,
                "AccountName=" + _accountName
            };
            lines.AddRange(Triggers.Select(t => "Trigger=" + t));
            File.WriteAllLines(_file, lines);
        }

        public void Close()
        {
        }
    }

    [Flags]
    public enum TaskFlags
    {
        DeleteWhenDone = 0x2
    }

    /// <summary>A mask of days, Sunday = 0x1 to Saturday = 0x40.</summary>
    [Flags]
    public enum DaysOfTheWeek : short
    {
        Sunday = 0x1
    }

    /// <summary>A mask of months, January = 0x1 to December = 0x800.</summary>
    [Flags]
    public enum MonthsOfTheYear : short
    {
        January = 0x1
    }

    /// <summary>When a task runs: from BeginDate to EndDate at StartHour:StartMinute, repeated every
    /// IntervalMinutes for DurationMinutes.</summary>
    public abstract class Trigger
    {
        public DateTime BeginDate { get; set; } = DateTime.Today;

        public DateTime EndDate { get; set; }

        public short StartHour { get; set; }

        public short StartMinute { get; set; }

        public int DurationMinutes { get; set; }

        public int IntervalMinutes { get; set; }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1:s} to {2:s} at {3}:{4:D2} every {5} min for {6} min",
                GetType().Name, BeginDate, EndDate, StartHour, StartMinute, IntervalMinutes, DurationMinutes);
        }
    }

    public sealed class DailyTrigger : Trigger
    {
        public DailyTrigger(short hour, short minutes)
        {
            StartHour = hour;
            StartMinute = minutes;
        }

        public short DaysInterval { get; set; } = 1;

        public override string ToString()
        {
            return base.ToString() + ", every " + DaysInterval + " days";
        }
    }

    public sealed class WeeklyTrigger : Trigger
    {
        public WeeklyTrigger(short hour, short minutes, DaysOfTheWeek daysOfTheWeek)
        {
            StartHour = hour;
            StartMinute = minutes;
            WeekDays = daysOfTheWeek;
        }

        public DaysOfTheWeek WeekDays { get; set; }

        public short WeeksInterval { get; set; } = 1;

        public override string ToString()
        {
            return base.ToString() + ", on " + WeekDays + " every " + WeeksInterval + " weeks";
        }
    }

    public sealed class MonthlyTrigger : Trigger
    {
        public MonthlyTrigger(short hour, short minutes, int[] daysOfMonth, MonthsOfTheYear months)
        {
            StartHour = hour;
            StartMinute = minutes;
            Days = daysOfMonth;
            Months = months;
        }

        public int[] Days { get; set; }

        public MonthsOfTheYear Months { get; set; }

        public override string ToString()
        {
            return base.ToString() + ", on days " + string.Join(",", Days) + " of " + Months;
        }
    }

    public sealed class RunOnceTrigger : Trigger
    {
        public RunOnceTrigger(DateTime runDateTime)
        {
            BeginDate = runDateTime;
            StartHour = (short)runDateTime.Hour;
            StartMinute = (short)runDateTime.Minute;
        }
    }

    public sealed class OnSystemStartTrigger : Trigger
    {
    }

    public sealed class OnLogonTrigger : Trigger
    {
    }

    public sealed class OnIdleTrigger : Trigger
    {
    }
}
