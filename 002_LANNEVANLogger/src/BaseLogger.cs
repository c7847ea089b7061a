/*
 * Base for the loggers. It holds the NLog logger that subclasses assign and reads the LogErrorOnly
 * switch from app settings at construction. It also offers two text helpers: one turns an
 * exception into a source, message and stack trace block, and the other renders any object as
 * indented XML for a log entry.
 */
using System;
using System.Configuration;
using System.IO;
using System.Text;
using System.Xml;
using NLog;
using System.Xml.Serialization;

namespace LANNEVAN.Logger
{
    public class BaseLogger
    {
        public NLog.Logger Logger;
        public bool Async { get; set; }
        public bool LogErrorOnly { get; set; }

        public BaseLogger()
        {
            Async = true;
            // A missing or empty setting means false. Otherwise bool.Parse accepts only "true" or
            // "false", in any case, and any other text throws, so construction fails.
            LogErrorOnly = !string.IsNullOrEmpty(ConfigurationManager.AppSettings["LogErrorOnly"]) && bool.Parse(ConfigurationManager.AppSettings["LogErrorOnly"]);
        }

        protected static StringBuilder GetCallStack(Exception exception)
        {
            StringBuilder callStack = new StringBuilder();

            // A null exception yields an empty builder, so callers get an empty string rather than
            // null.
            if (exception != null)
            {
                callStack.Append(exception.Source);
                callStack.Append("\nException Message: ");
                callStack.Append(exception.Message);
                callStack.Append("\n\nStack Trace:\n");
                callStack.Append(exception.StackTrace);
            }
            return callStack;
        }

        protected static StringBuilder SeralizeObject<T>(T obj)
        {
            try
            {
                var logMessage = new StringBuilder();
                var writer = new XmlTextWriter(new StringWriter(logMessage));
                // Uses the runtime type, so a derived object serializes with its own members. Any
                // failure, including a null obj, is swallowed and null is returned.
                var serializer = new XmlSerializer(obj.GetType());
                writer.Formatting = Formatting.Indented;
                serializer.Serialize(writer, obj);
                return logMessage;
            }
            catch { }
            return null;
        }

    }
}
