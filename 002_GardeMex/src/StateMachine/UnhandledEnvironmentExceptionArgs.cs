using System;

namespace StateMachine
{
    /// <summary>
    /// An exception that a command threw inside an environment.
    /// </summary>
    public class UnhandledEnvironmentExceptionArgs : EventArgs
    {
        private Exception exception;

        internal UnhandledEnvironmentExceptionArgs(Exception exception)
        {
            this.exception = exception;
        }

        public Exception Exception
        {
            get { return exception; }
        }
    }
}
