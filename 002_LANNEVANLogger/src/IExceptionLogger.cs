/*
 * Contract for running code under an exception guard and for leveled logging of LogMessage
 * entries, with each writer returning the entry's id.
 */
using System;
using System.ServiceModel;

namespace LANNEVAN.Logger
{
    public interface IExceptionLogger
    {
        Guid WriteError(LogMessage message);

        Guid WriteWarning(LogMessage message);

        Guid WriteDebug(LogMessage message);

        Guid WriteInfo(LogMessage message);

        void Process(Action action);

        T Process<T>(Func<T> action);

        TResult Process<TResult>(Func<TResult> action, TResult defaultResult);
    }
}
