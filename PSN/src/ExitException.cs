using System;

namespace PSN
{
    /// <summary>
    /// Thrown by exit and caught by the looping operators, which leave their loop.
    /// </summary>
    public class ExitException : Exception
    {
        public ExitException(string msg) : base(msg) { }
    }
}
