/*
 * Runs caller code under an exception guard and writes leveled log entries through NLog, each one
 * the XML rendering of a LogMessage. The Process overloads catch failures and hand them to
 * WriteError, which records the whole exception chain. The other writers stamp a LogType, skip
 * writing when LogErrorOnly is set, and flush. Each writer returns the message's LogId.
 */
using System;
using System.ServiceModel;
using NLog;

namespace LANNEVAN.Logger
{
    public class EventLogger : BaseLogger, IExceptionLogger
    {
        public EventLogger()
        {
            // Reloads configuration into already created loggers, then takes one named after this
            // class, which every writer below uses.
            LogManager.ReconfigExistingLoggers();
            Logger = LogManager.GetCurrentClassLogger();
        }

        public void Process(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            try
            {
                action.Invoke();
            }
            catch (FaultException ex)
            {
                // Faults are logged and always rethrown, so they still propagate to the caller.
                WriteError(new LogMessage {SourceException = ex});
                throw;
            }
            catch (Exception ex)
            {
                var message = new LogMessage {SourceException = ex};
                // Other exceptions are logged and swallowed unless WriteError returns Guid.Empty.
                // The message here carries a fresh LogId from its constructor.
                if (WriteError(message) == Guid.Empty)
                    throw;
            }
            return;
        }

        public T Process<T>(Func<T> action)
        {
            // On a swallowed exception the result is default(T), e.g. 0 for int or null for a
            // class.
            return Process(action, default(T));
        }

        public T Process<T>(Func<T> action, T defaultResult)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            try
            {
                return action.Invoke();
            }
            catch (FaultException ex)
            {
                WriteError(new LogMessage {SourceException = ex});
                throw;
            }
            catch (Exception ex)
            {
                var message = new LogMessage {SourceException = ex};
                if (WriteError(message) == Guid.Empty)
                    throw;
            }
            return defaultResult;
        }

        public Guid WriteError(LogMessage message)
        {
            var result = Guid.Empty;
            if (message != null)
            {
                message.LogType = LogType.Error;
                message.CallStack = GetCallStack(message.SourceException).ToString();
                Logger.Error(SeralizeObject(message));
                //Flush to make sure all logs are written
                LogManager.Flush();
                result = message.LogId;
                // Walks the exception chain by reusing the same message. For an exception with two
                // nested inner ones, three entries are written that share one LogId, and
                // afterwards the caller's message points at the innermost exception.
                if (message.SourceException != null && message.SourceException.InnerException != null)
                {
                    message.SourceException = message.SourceException.InnerException;
                    WriteError(message);
                }
            }
            return result;
        }

        public Guid WriteWarning(LogMessage message)
        {
            message.LogType = LogType.Warning;
            // With LogErrorOnly set nothing is written, yet the flush still runs and the LogId is
            // still returned.
            if (!LogErrorOnly)
            {
                Logger.Warn(SeralizeObject(message));
            }
            LogManager.Flush();
            return message.LogId;
        }

        public Guid WriteDebug(LogMessage message)
        {
            // Debug entries are tagged Information, because LogType has no debug member.
            message.LogType = LogType.Information;
            if (!LogErrorOnly)
            {
                Logger.Debug(SeralizeObject(message));
            }
            LogManager.Flush();
            return message.LogId;
        }

        public Guid WriteInfo(LogMessage message)
        {
            message.LogType = LogType.Information;
            if (!LogErrorOnly)
            {
                Logger.Info(SeralizeObject(message));
            }
            LogManager.Flush();
            return message.LogId;
        }

        public Guid WriteFatal(LogMessage message)
        {
            // Written even when LogErrorOnly is set and tagged as Error. This writer is not part
            // of IExceptionLogger.
            message.LogType = LogType.Error;
            Logger.Fatal(SeralizeObject(message));
            LogManager.Flush();
            return message.LogId;
        }
    }
}
