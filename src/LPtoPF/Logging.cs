using System;

namespace LPtoPF.Logging
{
    /// <summary>
    /// The run's log: each line goes to standard output, where Load Planning reads it.
    /// </summary>
    public static class Log
    {
        public static void Write(string message)
        {
            Console.WriteLine(message);
        }
    }
}
