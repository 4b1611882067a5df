/*
 * Carries a failure description: a text message, an exception, or both. Each constructor sets only
 * what it is given and leaves the other property null.
 */
using System;


namespace Syteto.SQLTester.Support.Comm
{
    public class HTTPFailure
    {
        public string Message { get; set; }
        public Exception Exception { get; set; } 
        public HTTPFailure(string message)
        {
            this.Message = message;
        }
        public HTTPFailure(Exception exception)
        {
            this.Exception = exception;
        }
        public HTTPFailure(Exception exception, string message)
        {
            this.Exception = exception;
            this.Message = message;
        }
    }
}
