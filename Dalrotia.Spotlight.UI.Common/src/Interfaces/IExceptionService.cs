/*
 * Contract for handling an exception, optionally exiting with a given exit code, plus an
 * OnException event that carries an exception.
 */
using System;

namespace Dalrotia.Spotlight.UI.Common.Interfaces
{
    public interface IExceptionService
    {
        void HandleException(Exception exception);
        void HandleExceptionAndExit(Exception exception, int exitCode);

        event ExceptionHandler OnException;
    }


    public delegate void ExceptionHandler(Exception exception);
}
