/*
 * Defines the record that each log entry serializes to XML, plus its severity enum. Every
 * constructor stamps a new id, the UTC time, the calling method and class from the stack, the
 * logger assembly's file name and a network adapter's physical address. Callers fill the remaining
 * fields, and the writers set LogType before serializing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Xml.Serialization;

namespace LANNEVAN.Logger
{
    [Serializable]
    public enum LogType
    {
        Error = 1,

        Warning = 2,

        Information = 3,

        Success = 4
    }

    [Serializable]
    public class LogMessage
    {
        /// <summary>
        /// No constructor sets it, so it stays 0, which matches no LogType member, until a writer
        /// assigns it. As a public field it is still serialized.
        /// </summary>
        public LogType LogType;

        public LogMessage(string message)
        {
            Message = message;
            LogId = Guid.NewGuid();
            ErrorDate = DateTime.UtcNow;
            // Frame 0 is this constructor and frame 1 its caller, so a message built inside
            // EventLogger.Process records MethodName "Process" and ClassName "EventLogger".
            var mth = new StackTrace().GetFrame(1).GetMethod();
            MethodName = mth.Name;
            var cls = mth.DeclaringType;
            if (cls != null)
            {
                ClassName = cls.Name;
            }
            // GetExecutingAssembly is the assembly holding LogMessage, not the caller's, and only
            // its file name with extension is kept.
            ProjectName = Path.GetFileName(Assembly.GetExecutingAssembly().Location);
            Macaddress = GetMacAddress();
        }

        /// <summary>
        /// Same stamping as the message-only constructor, and also keeps the exception so
        /// WriteError can log its chain.
        /// </summary>
        public LogMessage(string message, Exception exception)
        {
            Message = message;
            SourceException = exception;
            LogId = Guid.NewGuid();
            ErrorDate = DateTime.UtcNow;
            var mth = new StackTrace().GetFrame(1).GetMethod();
            MethodName = mth.Name;
            var cls = mth.DeclaringType;
            if (cls != null)
            {
                ClassName = cls.Name;
            }
            ProjectName = Path.GetFileName(Assembly.GetExecutingAssembly().Location);
            Macaddress = GetMacAddress();
        }

        /// <summary>
        /// The object initializers in EventLogger.Process use this constructor, and XmlSerializer
        /// requires a parameterless one.
        /// </summary>
        public LogMessage()
        {
            LogId = Guid.NewGuid();
            ErrorDate = DateTime.UtcNow;
            var mth = new StackTrace().GetFrame(1).GetMethod();
            MethodName = mth.Name;
            var cls = mth.DeclaringType;
            if (cls != null)
            {
                ClassName = cls.Name;
            }
            ProjectName = Path.GetFileName(Assembly.GetExecutingAssembly().Location);
            Macaddress = GetMacAddress();
        }
        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the error code.
        /// </summary>
        /// <value>
        /// The error code.
        /// </value>
        public string ErrorCode { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the call stack.
        /// </summary>
        /// <value>
        /// The call stack.
        /// </value>
        public string CallStack { get; set; }

        /// <summary>
        /// Gets or sets the source exception.
        /// </summary>
        /// <value>
        /// The source exception.
        /// </value>
        [XmlIgnore]
        public Exception SourceException { get; set; }

        /// <summary>
        /// Gets or sets the log id.
        /// </summary>
        /// <value>
        /// The log id.
        /// </value>
        public Guid LogId { get; set; }

        public string MethodName { get; set; }

        public string ClassName { get; set; }

        public string ModuleName { get; set; }

        public string ProjectName { get; set; }

        public string DllName { get; set; }

        public string Comment { get; set; }

        public decimal? CreatedBy { get; set; }

        public DateTime ErrorDate { get; set; }

        public string Ipaddress { get; set; }

        public string Systemname { get; set; }

        public string Browsername { get; set; }

        public string Browserversion { get; set; }
        public string Os { get; set; }

        public string Macaddress { get; set; }

        /// <summary>
        /// Returns the first non-empty physical address in adapter order. It returns an empty
        /// string if there is none or if enumeration throws.
        /// </summary>
        private static string GetMacAddress()
        {
            try
            {
                //get the physical address of the first network interface
                var nics = NetworkInterface.GetAllNetworkInterfaces();
                var sMacAddress = string.Empty;
                // The Where test runs lazily as the loop pulls each adapter, so once sMacAddress
                // is set, later adapters are filtered out. An adapter whose address prints empty
                // lets the next one be tried.
                foreach (
                    var adapter in
                        nics.Where(adapter => (sMacAddress == string.Empty)).Select(
                            adapter => new {adapter, properties = adapter.GetIPProperties()}).Select(m => m.adapter))
                {
                    // PhysicalAddress.ToString gives uppercase hex digits with no separators, e.g.
                    // "00155D012A3B".
                    sMacAddress = adapter.GetPhysicalAddress().ToString();
                }
                return sMacAddress;
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
